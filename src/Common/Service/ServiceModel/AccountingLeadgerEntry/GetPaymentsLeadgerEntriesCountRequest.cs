using Common.Model.Filter;
using ServiceStack;

namespace Common.Service.ServiceModel.AccountingLeadgerEntry
{
    /// <summary>
    /// Asks how many payment ledger entries match the filter (its page is not applied).
    /// </summary>
    public class GetPaymentsLeadgerEntriesCountRequest : IReturn<GetPaymentsLeadgerEntriesCountResponse>
    {
        public GetPaymentsLeadgerEntriesCountRequest(PaymentsLeadgerEntryFilter filter)
        {
            Filter = filter;
        }

        public PaymentsLeadgerEntryFilter Filter { get; set; }
    }
}
