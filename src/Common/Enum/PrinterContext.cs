namespace Common.Enum
{
    /// <summary>
    /// What a restaurant printer prints.
    /// </summary>
    public enum PrinterContext
    {
        Line,
    }
}
