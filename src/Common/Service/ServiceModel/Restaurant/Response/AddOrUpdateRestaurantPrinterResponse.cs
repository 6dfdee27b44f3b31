using Common.Model;

namespace Common.Service.ServiceModel.Restaurant.Response
{
    public class AddOrUpdateRestaurantPrinterResponse : ResponseBase
    {
        /// <summary>
        /// The record as stored, with its ID.
        /// </summary>
        public RestaurantPrinterModel RestaurantPrinter { get; set; }
    }
}
