using Common.Model.Filter;
using Common.Service.ServiceModel.Restaurant.Response;
using ServiceStack;

namespace Common.Service.ServiceModel.Restaurant.Request
{
    /// <summary>
    /// Asks for the restaurant printers that match the filter, one page of them when the filter carries one.
    /// </summary>
    public class GetRestaurantPrintersRequest : IReturn<GetRestaurantPrintersResponse>
    {
        public GetRestaurantPrintersRequest(RestaurantPrintersFilter filter)
        {
            Filter = filter;
        }

        public RestaurantPrintersFilter Filter { get; set; }
    }
}
