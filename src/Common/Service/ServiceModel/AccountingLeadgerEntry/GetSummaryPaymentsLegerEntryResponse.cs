namespace Common.Service.ServiceModel.AccountingLeadgerEntry
{
    public class GetSummaryPaymentsLegerEntryResponse : ResponseBase
    {
        /// <summary>
        /// How many entries match.
        /// </summary>
        public int TotalPayments { get; set; }

        /// <summary>
        /// The sum of their values.
        /// </summary>
        public double Total { get; set; }
    }
}
