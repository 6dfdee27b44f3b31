using Common.Model.View;

namespace ReportManager.ReportModel.ReportModel
{
    /// <summary>
    /// A row of the report of the till sales statistic by department.
    /// </summary>
    public class StatisticsDepartmentsReportModel
    {
        public StatisticsDepartmentsReportModel(StatisticsDepartments row)
        {
        }
    }
}
