using Common.Model.View;

namespace ReportManager.ReportModel.ReportModel
{
    /// <summary>
    /// A row of the report of the till sales statistic by VAT rate.
    /// </summary>
    public class StatisticsVatReportModel
    {
        public StatisticsVatReportModel(StatisticsVat row)
        {
        }
    }
}
