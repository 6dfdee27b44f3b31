using Common.Model.View;

namespace ReportManager.ReportModel.ReportModel
{
    /// <summary>
    /// A row of the report of the till sales statistic by item of the supplier, in detail.
    /// </summary>
    public class StatisticsSuppliersExtendedReportModel
    {
        public StatisticsSuppliersExtendedReportModel(StatisticsSuppliersExtended row)
        {
        }
    }
}
