/*
 * Answer to AddOrUpdateCashBarrierRequest, which carries a till model back to the caller.
 */
using Common.Model;

namespace Common.Service.ServiceModel.CashBarrier
{
    public class AddOrUpdateCashBarrierResponse : ResponseBase
    {
        public CashBarrierModel CashBarrierModel { get; set; }
    }
}
