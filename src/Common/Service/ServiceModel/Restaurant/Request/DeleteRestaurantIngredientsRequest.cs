/*
 * Wraps the ingredients to delete; the ServiceStack client reads the answer as
 * DeleteRestaurantIngredientsResponse.
 */
using Common.Model;
using Common.Service.ServiceModel.Restaurant.Response;
using ServiceStack;

namespace Common.Service.ServiceModel.Restaurant.Request
{
    /// <summary>
    /// Deletes the restaurant ingredients given.
    /// </summary>
    public class DeleteRestaurantIngredientsRequest : IReturn<DeleteRestaurantIngredientsResponse>
    {
        /// <summary>
        /// The caller's array is held by reference, not copied, and null or empty input passes
        /// unchecked.
        /// </summary>
        public DeleteRestaurantIngredientsRequest(RestaurantIngredientModel[] restaurantIngredients)
        {
            RestaurantIngredients = restaurantIngredients;
        }

        public RestaurantIngredientModel[] RestaurantIngredients { get; set; }
    }
}
