namespace Common.Model.View
{
    /// <summary>
    /// A row of the till sales statistic by department, in detail, as the server returns it.
    /// </summary>
    public class StatisticsDepartmentsExtended : StatisticsModel
    {
    }
}
