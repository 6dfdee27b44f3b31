/*
 * Carries in Count, as an int, how many restaurant formats were counted.
 */
namespace Common.Service.ServiceModel.Restaurant.Response
{
    public class GetRestaurantFormatsCountResponse : ResponseBase
    {
        public int Count { get; set; }
    }
}
