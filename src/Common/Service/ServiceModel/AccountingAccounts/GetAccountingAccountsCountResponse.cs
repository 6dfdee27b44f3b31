/*
 * The answer to the accounting account count request, holding the matching total.
 */
namespace Common.Service.ServiceModel.AccountingAccounts
{
    public class GetAccountingAccountsCountResponse : ResponseBase
    {
        public int Count { get; set; }
    }
}
