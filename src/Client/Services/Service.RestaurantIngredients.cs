using System.Linq;
using Common.Model;
using Common.Model.Filter;
using Common.Service.ServiceModel.Restaurant.Request;
using Common.Service.ServiceModel.Restaurant.Response;

namespace Client.Services
{
    public partial class Service
    {
        #region RestaurantIngredients

        /// <summary>
        /// The restaurant ingredients that match the filter (one page of them when the filter carries one);
        /// empty when the call fails.
        /// </summary>
        public RestaurantIngredientModel[] GetRestaurantIngredients(RestaurantIngredientsFilter filter)
        {
            return post(new GetRestaurantIngredientsRequest(filter))?.RestaurantIngredients ?? new RestaurantIngredientModel[0];
        }

        /// <summary>
        /// How many restaurant ingredients match the filter; 0 when the call fails.
        /// </summary>
        public int GetRestaurantIngredientsCount(RestaurantIngredientsFilter filter)
        {
            return post(new GetRestaurantIngredientsCountRequest(filter))?.Count ?? 0;
        }

        /// <summary>
        /// The record with this key, or null when there is none or the call fails.
        /// </summary>
        public RestaurantIngredientModel GetRestaurantIngredient(long id)
        {
            return GetRestaurantIngredients(new RestaurantIngredientsFilter { ID = id }).FirstOrDefault();
        }

        /// <summary>
        /// True when the server deleted them.
        /// </summary>
        public bool DeleteRestaurantIngredients(RestaurantIngredientModel[] restaurantIngredients)
        {
            return post(new DeleteRestaurantIngredientsRequest(restaurantIngredients)) != null;
        }

        /// <summary>
        /// Stores the record and returns it as stored, or null when the save failed.
        /// </summary>
        public RestaurantIngredientModel AddOrUpdateRestaurantIngredient(RestaurantIngredientModel restaurantIngredient)
        {
            return post(new AddOrUpdateRestaurantIngredientRequest(restaurantIngredient))?.RestaurantIngredient;
        }

        #endregion RestaurantIngredients
    }
}
