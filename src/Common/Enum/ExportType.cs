namespace Common.Enum
{
    /// <summary>
    /// Where an export goes: a spreadsheet, a text file or a report. ReportManager is the other
    /// name of Report.
    /// </summary>
    public enum ExportType
    {
        Excel = 0,
        Report = 1,
        ReportManager = Report,
        CSV = 2,
    }
}
