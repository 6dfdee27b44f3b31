using Common.Model.Filter;
using Common.Service.ServiceModel.Restaurant.Response;
using ServiceStack;

namespace Common.Service.ServiceModel.Restaurant.Request
{
    /// <summary>
    /// Asks for the table devices that match the filter, one page of them when the filter carries one.
    /// </summary>
    public class GetRestaurantTableDevicesRequest : IReturn<GetRestaurantTableDevicesResponse>
    {
        public GetRestaurantTableDevicesRequest(RestaurantTableDevicesFilter filter)
        {
            Filter = filter;
        }

        public RestaurantTableDevicesFilter Filter { get; set; }
    }
}
