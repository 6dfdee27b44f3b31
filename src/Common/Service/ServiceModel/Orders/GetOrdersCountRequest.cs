using Common.Model.Filter;
using ServiceStack;

namespace Common.Service.ServiceModel.Orders
{
    /// <summary>
    /// Asks how many orders match the filter (its page is not applied).
    /// </summary>
    public class GetOrdersCountRequest : IReturn<GetOrdersCountResponse>
    {
        public GetOrdersCountRequest(OrdersFilter filter)
        {
            Filter = filter;
        }

        public OrdersFilter Filter { get; set; }
    }
}
