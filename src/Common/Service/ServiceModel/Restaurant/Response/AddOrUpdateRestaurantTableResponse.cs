using Common.Model;

namespace Common.Service.ServiceModel.Restaurant.Response
{
    public class AddOrUpdateRestaurantTableResponse : ResponseBase
    {
        /// <summary>
        /// The record as stored, with its ID.
        /// </summary>
        public RestaurantTableModel RestaurantTable { get; set; }
    }
}
