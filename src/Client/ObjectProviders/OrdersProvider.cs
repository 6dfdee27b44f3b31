using Client.Services;
using Common.Model;
using Common.Model.Filter;
using VisualApplicationFramework;

namespace Client.ObjectProviders
{
    /// <summary>
    /// The orders that match the page's filter.
    /// </summary>
    public class OrdersProvider : ServiceProvider<OrderModel, OrdersFilter>
    {
        public OrdersProvider(Service service, GetFilter getFilter) : base(getFilter, service.GetOrdersCount, service.GetOrders)
        {
        }
    }
}
