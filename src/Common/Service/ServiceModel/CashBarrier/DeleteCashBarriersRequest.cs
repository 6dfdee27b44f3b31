/*
 * Request for deleting tills; ServiceStack's IReturn ties it to DeleteCashBarriersResponse, so a
 * typed client gets that reply type.
 */
using Common.Model;
using ServiceStack;

namespace Common.Service.ServiceModel.CashBarrier
{
    /// <summary>
    /// Deletes the tills given.
    /// </summary>
    public class DeleteCashBarriersRequest : IReturn<DeleteCashBarriersResponse>
    {
        public DeleteCashBarriersRequest(CashBarrierModel[] cashBarrierModels)
        {
            CashBarrierModels = cashBarrierModels;
        }

        /// <summary>
        /// Whole till models are sent here, not just their IDs.
        /// </summary>
        public CashBarrierModel[] CashBarrierModels { get; set; }
    }
}
