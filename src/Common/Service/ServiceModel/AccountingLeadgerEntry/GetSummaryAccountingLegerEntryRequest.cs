using Common.Model.Filter;
using ServiceStack;

namespace Common.Service.ServiceModel.AccountingLeadgerEntry
{
    /// <summary>
    /// Asks for the totals of the accounting ledger entries that match the filter.
    /// </summary>
    public class GetSummaryAccountingLegerEntryRequest : IReturn<GetSummaryAccountingLegerEntryResponse>
    {
        public GetSummaryAccountingLegerEntryRequest(AccountingLeadgerEntryFilter filter)
        {
            Filter = filter;
        }

        public AccountingLeadgerEntryFilter Filter { get; set; }
    }
}
