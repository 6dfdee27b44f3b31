/*
 * The answer to the payment ledger entry count request, holding the matching total.
 */
namespace Common.Service.ServiceModel.AccountingLeadgerEntry
{
    public class GetPaymentsLeadgerEntriesCountResponse : ResponseBase
    {
        public int Count { get; set; }
    }
}
