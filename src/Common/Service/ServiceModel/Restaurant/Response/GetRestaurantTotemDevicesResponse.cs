/*
 * Answer to GetRestaurantTotemDevicesRequest, holding the matching totem devices, paged as its
 * filter says.
 */
using Common.Model;

namespace Common.Service.ServiceModel.Restaurant.Response
{
    public class GetRestaurantTotemDevicesResponse : ResponseBase
    {
        public RestaurantTotemDeviceModel[] RestaurantTotemDevices { get; set; }
    }
}
