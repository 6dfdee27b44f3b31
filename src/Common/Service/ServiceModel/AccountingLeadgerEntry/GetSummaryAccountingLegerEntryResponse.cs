namespace Common.Service.ServiceModel.AccountingLeadgerEntry
{
    public class GetSummaryAccountingLegerEntryResponse : ResponseBase
    {
        /// <summary>
        /// How many entries match.
        /// </summary>
        public int TotalAccountingLeadgerEntry { get; set; }

        /// <summary>
        /// The sum of their values.
        /// </summary>
        public double Total { get; set; }
    }
}
