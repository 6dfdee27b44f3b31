using Common.Model;
using Common.Service.ServiceModel.Restaurant.Response;
using ServiceStack;

namespace Common.Service.ServiceModel.Restaurant.Request
{
    /// <summary>
    /// Stores the record: a new one when its ID is 0, otherwise the one with its ID.
    /// </summary>
    public class AddOrUpdateRestaurantTableRequest : IReturn<AddOrUpdateRestaurantTableResponse>
    {
        public AddOrUpdateRestaurantTableRequest(RestaurantTableModel restaurantTable)
        {
            RestaurantTable = restaurantTable;
        }

        public RestaurantTableModel RestaurantTable { get; set; }
    }
}
