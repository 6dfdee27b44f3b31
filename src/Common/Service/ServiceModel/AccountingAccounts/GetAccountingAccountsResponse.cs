/*
 * The answer carrying the accounting accounts that matched the request's filter.
 */
using Common.Model;

namespace Common.Service.ServiceModel.AccountingAccounts
{
    public class GetAccountingAccountsResponse : ResponseBase
    {
        public AccountingAccountsModel[] AccountingAccounts { get; set; }
    }
}
