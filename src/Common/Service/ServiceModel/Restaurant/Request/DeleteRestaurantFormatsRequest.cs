/*
 * Wraps the formats to delete; the ServiceStack client reads the answer as
 * DeleteRestaurantFormatsResponse.
 */
using Common.Model;
using Common.Service.ServiceModel.Restaurant.Response;
using ServiceStack;

namespace Common.Service.ServiceModel.Restaurant.Request
{
    /// <summary>
    /// Deletes the restaurant formats given.
    /// </summary>
    public class DeleteRestaurantFormatsRequest : IReturn<DeleteRestaurantFormatsResponse>
    {
        /// <summary>
        /// The array reference is kept as given, and a null or empty array is not rejected here.
        /// </summary>
        public DeleteRestaurantFormatsRequest(RestaurantFormatModel[] restaurantFormats)
        {
            RestaurantFormats = restaurantFormats;
        }

        public RestaurantFormatModel[] RestaurantFormats { get; set; }
    }
}
