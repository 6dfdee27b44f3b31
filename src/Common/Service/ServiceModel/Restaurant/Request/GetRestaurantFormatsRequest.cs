using Common.Model.Filter;
using Common.Service.ServiceModel.Restaurant.Response;
using ServiceStack;

namespace Common.Service.ServiceModel.Restaurant.Request
{
    /// <summary>
    /// Asks for the restaurant formats that match the filter, one page of them when the filter carries one.
    /// </summary>
    public class GetRestaurantFormatsRequest : IReturn<GetRestaurantFormatsResponse>
    {
        public GetRestaurantFormatsRequest(RestaurantFormatsFilter filter)
        {
            Filter = filter;
        }

        public RestaurantFormatsFilter Filter { get; set; }
    }
}
