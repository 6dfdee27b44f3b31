/*
 * Returns the restaurant halls found, one RestaurantHallModel each, in an array.
 */
using Common.Model;

namespace Common.Service.ServiceModel.Restaurant.Response
{
    public class GetRestaurantHallsResponse : ResponseBase
    {
        public RestaurantHallModel[] RestaurantHalls { get; set; }
    }
}
