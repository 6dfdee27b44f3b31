using Common.Model;
using ServiceStack;

namespace Common.Service.ServiceModel.CashBarrier
{
    /// <summary>
    /// Stores the till: a new one when its ID is 0, otherwise the one with its ID.
    /// </summary>
    public class AddOrUpdateCashBarrierRequest : IReturn<AddOrUpdateCashBarrierResponse>
    {
        public AddOrUpdateCashBarrierRequest(CashBarrierModel cashBarrierModel)
        {
            CashBarrierModel = cashBarrierModel;
        }

        public CashBarrierModel CashBarrierModel { get; set; }
    }
}
