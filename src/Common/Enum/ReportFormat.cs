namespace Common.Enum
{
    /// <summary>
    /// The file format a scheduled report is written in.
    /// </summary>
    public enum ReportFormat
    {
        Pdf,
        Excel
    }
}
