using Common.Model.Filter;
using ServiceStack;

namespace Common.Service.ServiceModel.AccountingLeadgerEntry
{
    /// <summary>
    /// Asks for the accounting ledger entries that match the filter, one page of them when the filter carries one.
    /// </summary>
    public class GetAccountingLeadgerEntriesRequest : IReturn<GetAccountingLeadgerEntriesResponse>
    {
        public GetAccountingLeadgerEntriesRequest(AccountingLeadgerEntryFilter filter)
        {
            Filter = filter;
        }

        public AccountingLeadgerEntryFilter Filter { get; set; }
    }
}
