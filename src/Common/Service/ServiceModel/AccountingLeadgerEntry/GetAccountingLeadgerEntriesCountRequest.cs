using Common.Model.Filter;
using ServiceStack;

namespace Common.Service.ServiceModel.AccountingLeadgerEntry
{
    /// <summary>
    /// Asks how many accounting ledger entries match the filter (its page is not applied).
    /// </summary>
    public class GetAccountingLeadgerEntriesCountRequest : IReturn<GetAccountingLeadgerEntriesCountResponse>
    {
        public GetAccountingLeadgerEntriesCountRequest(AccountingLeadgerEntryFilter filter)
        {
            Filter = filter;
        }

        public AccountingLeadgerEntryFilter Filter { get; set; }
    }
}
