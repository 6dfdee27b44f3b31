using Common.Model.Filter;
using ServiceStack;

namespace Common.Service.ServiceModel.AccountingLeadgerEntry
{
    /// <summary>
    /// Asks for the totals of the payment ledger entries that match the filter.
    /// </summary>
    public class GetSummaryPaymentsLegerEntryRequest : IReturn<GetSummaryPaymentsLegerEntryResponse>
    {
        public GetSummaryPaymentsLegerEntryRequest(PaymentsLeadgerEntryFilter filter)
        {
            Filter = filter;
        }

        public PaymentsLeadgerEntryFilter Filter { get; set; }
    }
}
