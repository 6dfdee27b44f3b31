namespace StandardHelper.Models.Statistics
{
    /// <summary>
    /// A row of an advanced statistic of purchases.
    /// </summary>
    public class AdvancedStatisticsBuyModel : AdvancedStatisticsModel
    {
    }
}
