using Common.Model.Filter;
using Common.Service.ServiceModel.CashBarrier;

namespace Client.Services
{
    public partial class Service
    {
        #region CashBarriers

        /// <summary>
        /// The server's answer with the cash barriers that match the filter, or null when the call
        /// fails.
        /// </summary>
        public GetCashBarriersResponse GetCashBarriers(CashBarrierFilter filter)
        {
            return post(new GetCashBarriersRequest(filter));
        }

        #endregion CashBarriers
    }
}
