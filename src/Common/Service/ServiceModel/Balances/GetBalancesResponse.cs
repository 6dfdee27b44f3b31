/*
 * Answer to GetBalancesRequest: the matching records, a single page when the filter is paged.
 */
using Common.Model;

namespace Common.Service.ServiceModel.Balances
{
    public class GetBalancesResponse : ResponseBase
    {
        public BalanceModel[] Balances { get; set; }
    }
}
