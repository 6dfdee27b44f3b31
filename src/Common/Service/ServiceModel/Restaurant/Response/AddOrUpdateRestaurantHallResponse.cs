using Common.Model;

namespace Common.Service.ServiceModel.Restaurant.Response
{
    public class AddOrUpdateRestaurantHallResponse : ResponseBase
    {
        /// <summary>
        /// The record as stored, with its ID.
        /// </summary>
        public RestaurantHallModel RestaurantHall { get; set; }
    }
}
