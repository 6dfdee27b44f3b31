namespace Common.Model.View
{
    /// <summary>
    /// A row of the till sales statistic by till, as the server returns it.
    /// </summary>
    public class StatisticsCash : StatisticsModel
    {
    }
}
