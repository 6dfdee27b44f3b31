namespace StandardHelper.Models.Filter
{
    /// <summary>
    /// How an advanced statistic splits its period in time.
    /// </summary>
    public enum AdvancedStatisticsTemporaryGrouping
    {
        NoGrouping,
        Day,
        Month,
        Year,
        YearlyGrouping
    }
}
