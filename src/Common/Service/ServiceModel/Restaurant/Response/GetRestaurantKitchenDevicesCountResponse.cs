/*
 * Carries in Count, as an int, how many kitchen devices were counted.
 */
namespace Common.Service.ServiceModel.Restaurant.Response
{
    public class GetRestaurantKitchenDevicesCountResponse : ResponseBase
    {
        public int Count { get; set; }
    }
}
