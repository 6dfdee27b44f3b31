using Common.Model.Filter;
using ServiceStack;

namespace Common.Service.ServiceModel.Balances
{
    /// <summary>
    /// Asks for the records that match the filter (one page of them when the filter carries one).
    /// </summary>
    public class GetBalancesRequest : IReturn<GetBalancesResponse>
    {
        public GetBalancesRequest(BalancesFilter filter)
        {
            Filter = filter;
        }

        public BalancesFilter Filter { get; set; }
    }
}
