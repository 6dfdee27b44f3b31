/*
 * The answer to the accounting ledger entry count request, holding the matching total.
 */
namespace Common.Service.ServiceModel.AccountingLeadgerEntry
{
    public class GetAccountingLeadgerEntriesCountResponse : ResponseBase
    {
        public int Count { get; set; }
    }
}
