using Common.Model.Filter;
using ServiceStack;

namespace Common.Service.ServiceModel.AccountingAccounts
{
    /// <summary>
    /// Asks how many accounting accounts match the filter (its page is not applied).
    /// </summary>
    public class GetAccountingAccountsCountRequest : IReturn<GetAccountingAccountsCountResponse>
    {
        public GetAccountingAccountsCountRequest(AccountingAccountFilter filter)
        {
            Filter = filter;
        }

        public AccountingAccountFilter Filter { get; set; }
    }
}
