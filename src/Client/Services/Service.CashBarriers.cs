using Common.Model;
using Common.Model.Filter;
using Common.Service.ServiceModel.CashBarrier;

namespace Client.Services
{
    public partial class Service
    {
        #region CashBarriers

        /// <summary>
        /// The server's answer with the cash barriers that match the filter; when the call fails,
        /// an answer with Result false and no cash barriers (the tills page reads the list without
        /// testing the answer).
        /// </summary>
        public GetCashBarriersResponse GetCashBarriers(CashBarrierFilter filter)
        {
            return post(new GetCashBarriersRequest(filter)) ?? new GetCashBarriersResponse();
        }

        /// <summary>
        /// How many tills match the filter; 0 when the call fails.
        /// </summary>
        public int GetCashBarriersCount(CashBarrierFilter filter)
        {
            return post(new GetCashBarriersCountRequest(filter))?.Count ?? 0;
        }

        /// <summary>
        /// The server's answer; its Result is false when the tills were not deleted.
        /// </summary>
        public DeleteCashBarriersResponse DeleteCashBarriers(CashBarrierModel[] cashBarriers)
        {
            return post(new DeleteCashBarriersRequest(cashBarriers)) ?? new DeleteCashBarriersResponse();
        }

        /// <summary>
        /// The server's answer with the till as stored; its Result is false when the save failed.
        /// </summary>
        public AddOrUpdateCashBarrierResponse AddOrUpdateCashBarrier(CashBarrierModel cashBarrier)
        {
            return post(new AddOrUpdateCashBarrierRequest(cashBarrier)) ?? new AddOrUpdateCashBarrierResponse();
        }

        #endregion CashBarriers
    }
}
