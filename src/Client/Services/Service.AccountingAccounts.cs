using Common.Model;
using Common.Model.Filter;
using Common.Service.ServiceModel.AccountingAccounts;
using System;

namespace Client.Services
{
    public partial class Service
    {
        #region AccountingAccounts

        /// <summary>
        /// The accounting accounts that match the filter; an empty array when the call fails.
        /// </summary>
        public AccountingAccountsModel[] GetAccountingAccounts(AccountingAccountFilter filter)
        {
            return post(new GetAccountingAccountsRequest(filter))?.AccountingAccounts ?? Array.Empty<AccountingAccountsModel>();
        }

        /// <summary>
        /// How many accounting accounts match the filter; 0 when the call fails.
        /// </summary>
        public int GetAccountingAccountsCount(AccountingAccountFilter filter)
        {
            return post(new GetAccountingAccountsCountRequest(filter))?.Count ?? 0;
        }

        /// <summary>
        /// Stores the accounting account and returns it as stored, or null when the save failed.
        /// </summary>
        public AccountingAccountsModel AddOrUpdate(AccountingAccountsModel accountingAccount)
        {
            return post(new AddOrUpdateAccountingAccountRequest(accountingAccount))?.AccountingAccount;
        }

        /// <summary>
        /// True when the server deleted the accounting account.
        /// </summary>
        public bool DeleteModel(AccountingAccountsModel accountingAccount)
        {
            return post(new DeleteAccountingAccountRequest(accountingAccount)) != null;
        }

        #endregion AccountingAccounts
    }
}
