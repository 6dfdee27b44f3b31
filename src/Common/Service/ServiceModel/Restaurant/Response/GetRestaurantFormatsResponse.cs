/*
 * Returns the restaurant formats found, one RestaurantFormatModel each, in an array.
 */
using Common.Model;

namespace Common.Service.ServiceModel.Restaurant.Response
{
    public class GetRestaurantFormatsResponse : ResponseBase
    {
        public RestaurantFormatModel[] RestaurantFormats { get; set; }
    }
}
