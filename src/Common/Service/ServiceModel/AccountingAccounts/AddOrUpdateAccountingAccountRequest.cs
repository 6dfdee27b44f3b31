using Common.Model;
using ServiceStack;

namespace Common.Service.ServiceModel.AccountingAccounts
{
    /// <summary>
    /// Stores the accounting account: a new one when its ID is 0, otherwise the one with its ID.
    /// </summary>
    public class AddOrUpdateAccountingAccountRequest : IReturn<AddOrUpdateAccountingAccountResponse>
    {
        public AddOrUpdateAccountingAccountRequest(AccountingAccountsModel accountingAccount)
        {
            AccountingAccount = accountingAccount;
        }

        public AccountingAccountsModel AccountingAccount { get; set; }
    }
}
