namespace StandardHelper.Enum
{
    /// <summary>
    /// The period the charts add their values up by; the upper-case names are the same periods.
    /// </summary>
    public enum AggregationType
    {
        Day = 0,
        DAY = Day,

        Month = 1,
        MONTH = Month,

        Year = 2,
        YEAR = Year,
    }
}
