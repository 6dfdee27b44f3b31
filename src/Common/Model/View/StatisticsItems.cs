namespace Common.Model.View
{
    /// <summary>
    /// A row of the till sales statistic by item, as the server returns it.
    /// </summary>
    public class StatisticsItems : StatisticsModel
    {
    }
}
