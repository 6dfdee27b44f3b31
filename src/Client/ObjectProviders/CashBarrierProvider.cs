/*
 * Feeds a grid with tills, counted and fetched a page at a time through the Service.
 */
using Client.Services;
using Common.Model;
using Common.Model.Filter;
using VisualApplicationFramework;

namespace Client.ObjectProviders
{
    /// <summary>
    /// The tills that match the page's filter.
    /// </summary>
    public class CashBarrierProvider : ServiceProvider<CashBarrierModel, CashBarrierFilter>
    {
        /// <summary>
        /// Rows come from the response's CashBarrierModels, or null if there is no response.
        /// </summary>
        public CashBarrierProvider(Service service, GetFilter getFilter) : base(getFilter, service.GetCashBarriersCount, filter => service.GetCashBarriers(filter)?.CashBarrierModels)
        {
        }
    }
}
