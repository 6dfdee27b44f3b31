namespace Common.Enum
{
    /// <summary>
    /// The reports of a till sale document: CashFlow gives the takings of each till by way of
    /// payment.
    /// </summary>
    public enum CashBarrierReportType
    {
        CashFlow = 0,
    }
}
