namespace StandardHelper.Enum
{
    /// <summary>
    /// How a date column's filter compares: the cell lies between the two dates picked (either
    /// may be empty), or falls on the first one.
    /// </summary>
    public enum FilterDateTimeType
    {
        Between = 0,
        Equal,
    }
}
