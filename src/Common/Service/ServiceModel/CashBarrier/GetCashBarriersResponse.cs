/*
 * Answer to GetCashBarriersRequest: the tills that match the filter.
 */
using Common.Model;

namespace Common.Service.ServiceModel.CashBarrier
{
    public class GetCashBarriersResponse : ResponseBase
    {
        public CashBarrierModel[] CashBarrierModels { get; set; }
    }
}
