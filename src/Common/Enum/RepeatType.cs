namespace Common.Enum
{
    /// <summary>
    /// How often a scheduled execution runs: every day, on a day of the week (SpecificWeekDay) or on a day of the month (SpecificDay).
    /// </summary>
    public enum RepeatType
    {
        Daily,
        Weekly,
        Monthly
    }
}
