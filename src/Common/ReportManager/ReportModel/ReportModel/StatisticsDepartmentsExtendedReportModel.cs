using Common.Model.View;

namespace ReportManager.ReportModel.ReportModel
{
    /// <summary>
    /// A row of the report of the till sales statistic by department, in detail.
    /// </summary>
    public class StatisticsDepartmentsExtendedReportModel
    {
        public StatisticsDepartmentsExtendedReportModel(StatisticsDepartmentsExtended row)
        {
        }
    }
}
