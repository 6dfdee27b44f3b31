using Common.Model.Filter;
using ServiceStack;

namespace Common.Service.ServiceModel.AccountingLeadgerEntry
{
    /// <summary>
    /// Asks for the payment ledger entries that match the filter, one page of them when the filter carries one.
    /// </summary>
    public class GetPaymentsLeadgerEntriesRequest : IReturn<GetPaymentsLeadgerEntriesResponse>
    {
        public GetPaymentsLeadgerEntriesRequest(PaymentsLeadgerEntryFilter filter)
        {
            Filter = filter;
        }

        public PaymentsLeadgerEntryFilter Filter { get; set; }
    }
}
