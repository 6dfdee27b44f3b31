using Common.Model.Filter;
using Common.Service.ServiceModel.Restaurant.Response;
using ServiceStack;

namespace Common.Service.ServiceModel.Restaurant.Request
{
    /// <summary>
    /// Asks for the waiter devices that match the filter, one page of them when the filter carries one.
    /// </summary>
    public class GetRestaurantWaiterDevicesRequest : IReturn<GetRestaurantWaiterDevicesResponse>
    {
        public GetRestaurantWaiterDevicesRequest(RestaurantWaiterDevicesFilter filter)
        {
            Filter = filter;
        }

        public RestaurantWaiterDevicesFilter Filter { get; set; }
    }
}
