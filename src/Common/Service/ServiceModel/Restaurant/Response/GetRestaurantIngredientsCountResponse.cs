/*
 * Carries in Count, as an int, how many restaurant ingredients were counted.
 */
namespace Common.Service.ServiceModel.Restaurant.Response
{
    public class GetRestaurantIngredientsCountResponse : ResponseBase
    {
        public int Count { get; set; }
    }
}
