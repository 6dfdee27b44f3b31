using Common.Model.Filter;
using Common.Service.ServiceModel.Restaurant.Response;
using ServiceStack;

namespace Common.Service.ServiceModel.Restaurant.Request
{
    /// <summary>
    /// Asks for the totem devices that match the filter, one page of them when the filter carries one.
    /// </summary>
    public class GetRestaurantTotemDevicesRequest : IReturn<GetRestaurantTotemDevicesResponse>
    {
        public GetRestaurantTotemDevicesRequest(RestaurantTotemDevicesFilter filter)
        {
            Filter = filter;
        }

        public RestaurantTotemDevicesFilter Filter { get; set; }
    }
}
