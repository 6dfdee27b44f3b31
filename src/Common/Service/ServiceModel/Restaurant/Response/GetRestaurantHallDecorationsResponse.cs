/*
 * Returns the hall decorations found, one RestaurantHallDecorationModel each, in an array.
 */
using Common.Model;

namespace Common.Service.ServiceModel.Restaurant.Response
{
    public class GetRestaurantHallDecorationsResponse : ResponseBase
    {
        public RestaurantHallDecorationModel[] RestaurantHallDecorations { get; set; }
    }
}
