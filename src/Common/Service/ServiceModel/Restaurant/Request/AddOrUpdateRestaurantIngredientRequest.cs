using Common.Model;
using Common.Service.ServiceModel.Restaurant.Response;
using ServiceStack;

namespace Common.Service.ServiceModel.Restaurant.Request
{
    /// <summary>
    /// Stores the record: a new one when its ID is 0, otherwise the one with its ID.
    /// </summary>
    public class AddOrUpdateRestaurantIngredientRequest : IReturn<AddOrUpdateRestaurantIngredientResponse>
    {
        public AddOrUpdateRestaurantIngredientRequest(RestaurantIngredientModel restaurantIngredient)
        {
            RestaurantIngredient = restaurantIngredient;
        }

        public RestaurantIngredientModel RestaurantIngredient { get; set; }
    }
}
