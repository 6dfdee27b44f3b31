/*
 * Answer to GetRestaurantTotemDevicesCountRequest, with the unpaged match total in Count.
 */
namespace Common.Service.ServiceModel.Restaurant.Response
{
    public class GetRestaurantTotemDevicesCountResponse : ResponseBase
    {
        public int Count { get; set; }
    }
}
