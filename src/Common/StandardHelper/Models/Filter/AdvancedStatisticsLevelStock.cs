namespace StandardHelper.Models.Filter
{
    /// <summary>
    /// Which stock levels an advanced statistic reports.
    /// </summary>
    public enum AdvancedStatisticsLevelStock
    {
        All,
        Total
    }
}
