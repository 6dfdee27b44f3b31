using Common.Model.Filter;
using ServiceStack;

namespace Common.Service.ServiceModel.AccountingAccounts
{
    /// <summary>
    /// Asks for the accounting accounts that match the filter, each with its sub-accounts.
    /// </summary>
    public class GetAccountingAccountsRequest : IReturn<GetAccountingAccountsResponse>
    {
        public GetAccountingAccountsRequest(AccountingAccountFilter filter)
        {
            Filter = filter;
        }

        public AccountingAccountFilter Filter { get; set; }
    }
}
