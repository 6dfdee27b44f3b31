using Common.Model;
using Common.Service.ServiceModel.Restaurant.Response;
using ServiceStack;

namespace Common.Service.ServiceModel.Restaurant.Request
{
    /// <summary>
    /// Stores the record: a new one when its ID is 0, otherwise the one with its ID.
    /// </summary>
    public class AddOrUpdateRestaurantHallRequest : IReturn<AddOrUpdateRestaurantHallResponse>
    {
        public AddOrUpdateRestaurantHallRequest(RestaurantHallModel restaurantHall)
        {
            RestaurantHall = restaurantHall;
        }

        public RestaurantHallModel RestaurantHall { get; set; }
    }
}
