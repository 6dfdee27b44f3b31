/*
 * Wraps the printers to delete; the answer is read as DeleteRestaurantPrintersResponse.
 */
using Common.Model;
using Common.Service.ServiceModel.Restaurant.Response;
using ServiceStack;

namespace Common.Service.ServiceModel.Restaurant.Request
{
    /// <summary>
    /// Deletes the restaurant printers given.
    /// </summary>
    public class DeleteRestaurantPrintersRequest : IReturn<DeleteRestaurantPrintersResponse>
    {
        /// <summary>
        /// The array is held by reference and not checked, so a null or empty array is stored as
        /// is.
        /// </summary>
        public DeleteRestaurantPrintersRequest(RestaurantPrinterModel[] restaurantPrinters)
        {
            RestaurantPrinters = restaurantPrinters;
        }

        public RestaurantPrinterModel[] RestaurantPrinters { get; set; }
    }
}
