using Common.Model;

namespace Common.Service.ServiceModel.Restaurant.Response
{
    public class AddOrUpdateRestaurantIngredientResponse : ResponseBase
    {
        /// <summary>
        /// The record as stored, with its ID.
        /// </summary>
        public RestaurantIngredientModel RestaurantIngredient { get; set; }
    }
}
