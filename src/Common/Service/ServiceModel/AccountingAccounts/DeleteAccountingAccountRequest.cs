/*
 * A request that asks the server to delete an accounting account; it is answered by
 * DeleteAccountingAccountResponse.
 */
using Common.Model;
using ServiceStack;

namespace Common.Service.ServiceModel.AccountingAccounts
{
    /// <summary>
    /// Deletes the accounting account given.
    /// </summary>
    public class DeleteAccountingAccountRequest : IReturn<DeleteAccountingAccountResponse>
    {
        /// <summary>
        /// The whole account model is sent, not just its ID.
        /// </summary>
        public DeleteAccountingAccountRequest(AccountingAccountsModel accountingAccount)
        {
            AccountingAccount = accountingAccount;
        }

        public AccountingAccountsModel AccountingAccount { get; set; }
    }
}
