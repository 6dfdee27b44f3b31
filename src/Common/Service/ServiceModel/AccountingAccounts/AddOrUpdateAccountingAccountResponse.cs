using Common.Model;

namespace Common.Service.ServiceModel.AccountingAccounts
{
    public class AddOrUpdateAccountingAccountResponse : ResponseBase
    {
        /// <summary>
        /// The record as stored, with its ID.
        /// </summary>
        public AccountingAccountsModel AccountingAccount { get; set; }
    }
}
