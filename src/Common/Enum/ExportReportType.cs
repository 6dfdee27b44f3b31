namespace Common.Enum
{
    /// <summary>
    /// The report a scheduled execution sends by e-mail or writes to a folder; None for a job
    /// that runs a file.
    /// </summary>
    public enum ExportReportType
    {
        None,
        AdvancedReport,
        CustomersReport,
        SuppliersReport,
        SuppliersReportExtended,
        ItemsReport,
        VatReport,
        CashIncomeLossReport
    }
}
