/*
 * The answer carrying the accounting ledger entries that matched the request's filter.
 */
using Common.Model;

namespace Common.Service.ServiceModel.AccountingLeadgerEntry
{
    public class GetAccountingLeadgerEntriesResponse : ResponseBase
    {
        public AccountingLeadgerEntryModel[] AccountingLeadgerEntries { get; set; }
    }
}
