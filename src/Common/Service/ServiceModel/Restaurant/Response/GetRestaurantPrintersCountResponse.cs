/*
 * Answer to GetRestaurantPrintersCountRequest, with the unpaged match total in Count.
 */
namespace Common.Service.ServiceModel.Restaurant.Response
{
    public class GetRestaurantPrintersCountResponse : ResponseBase
    {
        public int Count { get; set; }
    }
}
