using Common.Model;
using Common.Service.ServiceModel.Restaurant.Response;
using ServiceStack;

namespace Common.Service.ServiceModel.Restaurant.Request
{
    /// <summary>
    /// Stores the record: a new one when its ID is 0, otherwise the one with its ID.
    /// </summary>
    public class AddOrUpdateRestaurantPrinterRequest : IReturn<AddOrUpdateRestaurantPrinterResponse>
    {
        public AddOrUpdateRestaurantPrinterRequest(RestaurantPrinterModel restaurantPrinter)
        {
            RestaurantPrinter = restaurantPrinter;
        }

        public RestaurantPrinterModel RestaurantPrinter { get; set; }
    }
}
