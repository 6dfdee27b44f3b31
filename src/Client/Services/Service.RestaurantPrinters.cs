using System.Linq;
using Common.Model;
using Common.Model.Filter;
using Common.Service.ServiceModel.Restaurant.Request;
using Common.Service.ServiceModel.Restaurant.Response;

namespace Client.Services
{
    public partial class Service
    {
        #region RestaurantPrinters

        /// <summary>
        /// The restaurant printers that match the filter (one page of them when the filter carries one);
        /// empty when the call fails.
        /// </summary>
        public RestaurantPrinterModel[] GetRestaurantPrinters(RestaurantPrintersFilter filter)
        {
            return post(new GetRestaurantPrintersRequest(filter))?.RestaurantPrinters ?? new RestaurantPrinterModel[0];
        }

        /// <summary>
        /// How many restaurant printers match the filter; 0 when the call fails.
        /// </summary>
        public int GetRestaurantPrintersCount(RestaurantPrintersFilter filter)
        {
            return post(new GetRestaurantPrintersCountRequest(filter))?.Count ?? 0;
        }

        /// <summary>
        /// The record with this key, or null when there is none or the call fails.
        /// </summary>
        public RestaurantPrinterModel GetRestaurantPrinter(long id)
        {
            return GetRestaurantPrinters(new RestaurantPrintersFilter(null, id)).FirstOrDefault();
        }

        /// <summary>
        /// True when the server deleted them.
        /// </summary>
        public bool DeleteRestaurantPrinters(RestaurantPrinterModel[] restaurantPrinters)
        {
            return post(new DeleteRestaurantPrintersRequest(restaurantPrinters)) != null;
        }

        /// <summary>
        /// Stores the record and returns it as stored, or null when the save failed.
        /// </summary>
        public RestaurantPrinterModel AddOrUpdateRestaurantPrinter(RestaurantPrinterModel restaurantPrinter)
        {
            return post(new AddOrUpdateRestaurantPrinterRequest(restaurantPrinter))?.RestaurantPrinter;
        }

        #endregion RestaurantPrinters
    }
}
