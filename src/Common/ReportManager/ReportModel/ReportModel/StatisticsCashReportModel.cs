using Common.Model.View;

namespace ReportManager.ReportModel.ReportModel
{
    /// <summary>
    /// A row of the report of the till sales statistic by till.
    /// </summary>
    public class StatisticsCashReportModel
    {
        public StatisticsCashReportModel(StatisticsCash row)
        {
        }
    }
}
