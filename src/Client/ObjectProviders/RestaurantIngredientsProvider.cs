/*
 * Feeds a grid with restaurant ingredients, counted and fetched a page at a time through the
 * Service.
 */
using Client.Services;
using Common.Model;
using Common.Model.Filter;
using VisualApplicationFramework;

namespace Client.ObjectProviders
{
    /// <summary>
    /// The restaurant ingredients that match the page's filter.
    /// </summary>
    public class RestaurantIngredientsProvider : ServiceProvider<RestaurantIngredientModel, RestaurantIngredientsFilter>
    {
        /// <summary>
        /// The Service methods pass straight in, since they already return the count and the row
        /// array.
        /// </summary>
        public RestaurantIngredientsProvider(Service service, GetFilter getFilter) : base(getFilter, service.GetRestaurantIngredientsCount, service.GetRestaurantIngredients)
        {
        }
    }
}
