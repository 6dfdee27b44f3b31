using Common.Model.Filter;
using ServiceStack;

namespace Common.Service.ServiceModel.CashBarrier
{
    /// <summary>
    /// Asks for the cash barriers (the tills) that match the filter.
    /// </summary>
    public class GetCashBarriersRequest : IReturn<GetCashBarriersResponse>
    {
        public GetCashBarriersRequest(CashBarrierFilter filter)
        {
            Filter = filter;
        }

        public CashBarrierFilter Filter { get; set; }
    }
}
