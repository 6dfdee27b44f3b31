/*
 * Carries in Count, as an int, how many restaurant halls were counted.
 */
namespace Common.Service.ServiceModel.Restaurant.Response
{
    public class GetRestaurantHallsCountResponse : ResponseBase
    {
        public int Count { get; set; }
    }
}
