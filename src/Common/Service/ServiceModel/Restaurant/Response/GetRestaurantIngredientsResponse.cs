/*
 * Returns the restaurant ingredients found, one RestaurantIngredientModel each, in an array.
 */
using Common.Model;

namespace Common.Service.ServiceModel.Restaurant.Response
{
    public class GetRestaurantIngredientsResponse : ResponseBase
    {
        public RestaurantIngredientModel[] RestaurantIngredients { get; set; }
    }
}
