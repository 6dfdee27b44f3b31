using Common.Model.Filter;
using Common.Service.ServiceModel.Restaurant.Response;
using ServiceStack;

namespace Common.Service.ServiceModel.Restaurant.Request
{
    /// <summary>
    /// Asks how many restaurant formats match the filter (its page is not applied).
    /// </summary>
    public class GetRestaurantFormatsCountRequest : IReturn<GetRestaurantFormatsCountResponse>
    {
        public GetRestaurantFormatsCountRequest(RestaurantFormatsFilter filter)
        {
            Filter = filter;
        }

        public RestaurantFormatsFilter Filter { get; set; }
    }
}
