using Client.Services;
using Common.Model;
using Common.Model.Filter;
using VisualApplicationFramework;

namespace Client.ObjectProviders
{
    /// <summary>
    /// The accounting accounts that match the page's filter (the account pickers of the server
    /// configuration).
    /// </summary>
    public class AccountingAccountsProvider : ServiceProvider<AccountingAccountsModel, AccountingAccountFilter>
    {
        public AccountingAccountsProvider(Service service, GetFilter getFilter) : base(getFilter, service.GetAccountingAccountsCount, service.GetAccountingAccounts)
        {
        }
    }
}
