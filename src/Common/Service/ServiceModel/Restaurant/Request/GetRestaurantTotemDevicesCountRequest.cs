using Common.Model.Filter;
using Common.Service.ServiceModel.Restaurant.Response;
using ServiceStack;

namespace Common.Service.ServiceModel.Restaurant.Request
{
    /// <summary>
    /// Asks how many totem devices match the filter (its page is not applied).
    /// </summary>
    public class GetRestaurantTotemDevicesCountRequest : IReturn<GetRestaurantTotemDevicesCountResponse>
    {
        public GetRestaurantTotemDevicesCountRequest(RestaurantTotemDevicesFilter filter)
        {
            Filter = filter;
        }

        public RestaurantTotemDevicesFilter Filter { get; set; }
    }
}
