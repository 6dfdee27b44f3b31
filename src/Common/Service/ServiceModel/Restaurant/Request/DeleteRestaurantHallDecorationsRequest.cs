/*
 * Wraps the hall decorations to delete; the ServiceStack client reads the answer as
 * DeleteRestaurantHallDecorationsResponse.
 */
using Common.Model;
using Common.Service.ServiceModel.Restaurant.Response;
using ServiceStack;

namespace Common.Service.ServiceModel.Restaurant.Request
{
    /// <summary>
    /// Deletes the hall decorations given.
    /// </summary>
    public class DeleteRestaurantHallDecorationsRequest : IReturn<DeleteRestaurantHallDecorationsResponse>
    {
        /// <summary>
        /// Only the array reference is stored, so edits to the caller's array before sending still
        /// reach the request.
        /// </summary>
        public DeleteRestaurantHallDecorationsRequest(RestaurantHallDecorationModel[] restaurantHallDecorations)
        {
            RestaurantHallDecorations = restaurantHallDecorations;
        }

        public RestaurantHallDecorationModel[] RestaurantHallDecorations { get; set; }
    }
}
