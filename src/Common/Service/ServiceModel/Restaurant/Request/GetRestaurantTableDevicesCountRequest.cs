using Common.Model.Filter;
using Common.Service.ServiceModel.Restaurant.Response;
using ServiceStack;

namespace Common.Service.ServiceModel.Restaurant.Request
{
    /// <summary>
    /// Asks how many table devices match the filter (its page is not applied).
    /// </summary>
    public class GetRestaurantTableDevicesCountRequest : IReturn<GetRestaurantTableDevicesCountResponse>
    {
        public GetRestaurantTableDevicesCountRequest(RestaurantTableDevicesFilter filter)
        {
            Filter = filter;
        }

        public RestaurantTableDevicesFilter Filter { get; set; }
    }
}
