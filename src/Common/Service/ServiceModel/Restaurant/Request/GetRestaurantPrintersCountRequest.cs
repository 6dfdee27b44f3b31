using Common.Model.Filter;
using Common.Service.ServiceModel.Restaurant.Response;
using ServiceStack;

namespace Common.Service.ServiceModel.Restaurant.Request
{
    /// <summary>
    /// Asks how many restaurant printers match the filter (its page is not applied).
    /// </summary>
    public class GetRestaurantPrintersCountRequest : IReturn<GetRestaurantPrintersCountResponse>
    {
        public GetRestaurantPrintersCountRequest(RestaurantPrintersFilter filter)
        {
            Filter = filter;
        }

        public RestaurantPrintersFilter Filter { get; set; }
    }
}
