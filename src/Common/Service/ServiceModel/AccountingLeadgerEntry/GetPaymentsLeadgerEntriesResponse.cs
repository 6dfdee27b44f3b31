/*
 * The answer carrying the payment ledger entries that matched the request's filter.
 */
using Common.Model;

namespace Common.Service.ServiceModel.AccountingLeadgerEntry
{
    public class GetPaymentsLeadgerEntriesResponse : ResponseBase
    {
        public PaymentsLeadgerEntryModel[] PaymentsLeadgerEntries { get; set; }
    }
}
