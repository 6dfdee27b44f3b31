/*
 * Wraps the halls to delete; the answer is read as DeleteRestaurantHallsResponse.
 */
using Common.Model;
using Common.Service.ServiceModel.Restaurant.Response;
using ServiceStack;

namespace Common.Service.ServiceModel.Restaurant.Request
{
    /// <summary>
    /// Deletes the restaurant halls given.
    /// </summary>
    public class DeleteRestaurantHallsRequest : IReturn<DeleteRestaurantHallsResponse>
    {
        /// <summary>
        /// The array is held by reference, and a null or empty one is stored without any check.
        /// </summary>
        public DeleteRestaurantHallsRequest(RestaurantHallModel[] restaurantHalls)
        {
            RestaurantHalls = restaurantHalls;
        }

        public RestaurantHallModel[] RestaurantHalls { get; set; }
    }
}
