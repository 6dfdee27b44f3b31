/*
 * Answer to GetRestaurantPrintersRequest, holding the matching printers, paged as its filter says.
 */
using Common.Model;

namespace Common.Service.ServiceModel.Restaurant.Response
{
    public class GetRestaurantPrintersResponse : ResponseBase
    {
        public RestaurantPrinterModel[] RestaurantPrinters { get; set; }
    }
}
