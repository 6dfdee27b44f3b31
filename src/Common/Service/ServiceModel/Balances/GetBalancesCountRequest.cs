using Common.Model.Filter;
using ServiceStack;

namespace Common.Service.ServiceModel.Balances
{
    /// <summary>
    /// Asks how many records match the filter (its page is not applied).
    /// </summary>
    public class GetBalancesCountRequest : IReturn<GetBalancesCountResponse>
    {
        public GetBalancesCountRequest(BalancesFilter filter)
        {
            Filter = filter;
        }

        public BalancesFilter Filter { get; set; }
    }
}
