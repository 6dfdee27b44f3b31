/*
 * Answer to GetRestaurantTableDevicesCountRequest, with the unpaged match total in Count.
 */
namespace Common.Service.ServiceModel.Restaurant.Response
{
    public class GetRestaurantTableDevicesCountResponse : ResponseBase
    {
        public int Count { get; set; }
    }
}
