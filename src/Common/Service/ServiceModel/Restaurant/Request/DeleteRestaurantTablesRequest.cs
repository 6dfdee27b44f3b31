/*
 * Wraps the tables to delete; the answer is read as DeleteRestaurantTablesResponse.
 */
using Common.Model;
using Common.Service.ServiceModel.Restaurant.Response;
using ServiceStack;

namespace Common.Service.ServiceModel.Restaurant.Request
{
    /// <summary>
    /// Deletes the restaurant tables given.
    /// </summary>
    public class DeleteRestaurantTablesRequest : IReturn<DeleteRestaurantTablesResponse>
    {
        /// <summary>
        /// The array is held by reference, and a null or empty one is stored without any check.
        /// </summary>
        public DeleteRestaurantTablesRequest(RestaurantTableModel[] restaurantTables)
        {
            RestaurantTables = restaurantTables;
        }

        public RestaurantTableModel[] RestaurantTables { get; set; }
    }
}
