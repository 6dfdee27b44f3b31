namespace StandardHelper.Models.Filter
{
    /// <summary>
    /// What an advanced statistic adds up: sales, purchases or stock movements.
    /// </summary>
    public enum AdvancedStatisticsType
    {
        Sell,
        Buy,
        Movement
    }
}
