/*
 * Answer to GetRestaurantWaiterDevicesCountRequest, with the unpaged match total in Count.
 */
namespace Common.Service.ServiceModel.Restaurant.Response
{
    public class GetRestaurantWaiterDevicesCountResponse : ResponseBase
    {
        public int Count { get; set; }
    }
}
