namespace Common.Enum
{
    /// <summary>
    /// The report a scheduled execution sends by e-mail or writes to a folder.
    /// </summary>
    public enum ExportReportType
    {
        AdvancedReport,
        CustomersReport,
        SuppliersReport,
        SuppliersReportExtended,
        ItemsReport,
        VatReport,
        CashIncomeLossReport
    }
}
