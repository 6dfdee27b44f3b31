namespace StandardHelper.Models.Statistics
{
    /// <summary>
    /// A row of an advanced statistic of sales.
    /// </summary>
    public class AdvancedStatisticsSellModel : AdvancedStatisticsModel
    {
    }
}
