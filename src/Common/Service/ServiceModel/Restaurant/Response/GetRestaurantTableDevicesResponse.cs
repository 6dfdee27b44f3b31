/*
 * Answer to GetRestaurantTableDevicesRequest, holding the matching table devices, paged as its
 * filter says.
 */
using Common.Model;

namespace Common.Service.ServiceModel.Restaurant.Response
{
    public class GetRestaurantTableDevicesResponse : ResponseBase
    {
        public RestaurantTableDeviceModel[] RestaurantTableDevices { get; set; }
    }
}
