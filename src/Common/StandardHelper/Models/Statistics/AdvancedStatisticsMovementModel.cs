namespace StandardHelper.Models.Statistics
{
    /// <summary>
    /// A row of an advanced statistic of stock movements.
    /// </summary>
    public class AdvancedStatisticsMovementModel : AdvancedStatisticsModel
    {
    }
}
