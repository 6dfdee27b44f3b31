using Common.Model.Filter;
using ServiceStack;

namespace Common.Service.ServiceModel.Orders
{
    /// <summary>
    /// Asks for the orders that match the filter, one page of them when the filter carries one.
    /// </summary>
    public class GetOrdersRequest : IReturn<GetOrdersResponse>
    {
        public GetOrdersRequest(OrdersFilter filter)
        {
            Filter = filter;
        }

        public OrdersFilter Filter { get; set; }
    }
}
