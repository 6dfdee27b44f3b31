using Common.Model.Filter;
using Common.Service.ServiceModel.Restaurant.Response;
using ServiceStack;

namespace Common.Service.ServiceModel.Restaurant.Request
{
    /// <summary>
    /// Asks how many waiter devices match the filter (its page is not applied).
    /// </summary>
    public class GetRestaurantWaiterDevicesCountRequest : IReturn<GetRestaurantWaiterDevicesCountResponse>
    {
        public GetRestaurantWaiterDevicesCountRequest(RestaurantWaiterDevicesFilter filter)
        {
            Filter = filter;
        }

        public RestaurantWaiterDevicesFilter Filter { get; set; }
    }
}
