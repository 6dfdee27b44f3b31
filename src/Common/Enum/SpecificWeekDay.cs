namespace Common.Enum
{
    /// <summary>
    /// The day of the week a weekly scheduled execution runs on.
    /// </summary>
    public enum SpecificWeekDay
    {
        Monday,
        Tuesday,
        Wednesday,
        Thursday,
        Friday,
        Saturday,
        Sunday
    }
}
