namespace Common.Model.View
{
    /// <summary>
    /// A row of the till sales statistic by department, as the server returns it.
    /// </summary>
    public class StatisticsDepartments : StatisticsModel
    {
    }
}
