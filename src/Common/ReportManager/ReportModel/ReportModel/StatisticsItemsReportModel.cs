using Common.Model.View;

namespace ReportManager.ReportModel.ReportModel
{
    /// <summary>
    /// A row of the report of the till sales statistic by item.
    /// </summary>
    public class StatisticsItemsReportModel
    {
        public StatisticsItemsReportModel(StatisticsItems row)
        {
        }
    }
}
