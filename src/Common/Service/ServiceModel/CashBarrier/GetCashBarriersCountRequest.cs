using Common.Model.Filter;
using ServiceStack;

namespace Common.Service.ServiceModel.CashBarrier
{
    /// <summary>
    /// Asks how many tills match the filter (its page is not applied).
    /// </summary>
    public class GetCashBarriersCountRequest : IReturn<GetCashBarriersCountResponse>
    {
        public GetCashBarriersCountRequest(CashBarrierFilter filter)
        {
            Filter = filter;
        }

        public CashBarrierFilter Filter { get; set; }
    }
}
