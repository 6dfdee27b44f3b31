using Common.Model;

namespace Common.Service.ServiceModel.Restaurant.Response
{
    public class AddOrUpdateRestaurantHallDecorationResponse : ResponseBase
    {
        /// <summary>
        /// The record as stored, with its ID.
        /// </summary>
        public RestaurantHallDecorationModel RestaurantHallDecoration { get; set; }
    }
}
