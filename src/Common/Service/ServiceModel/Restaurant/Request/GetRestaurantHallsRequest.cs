using Common.Model.Filter;
using Common.Service.ServiceModel.Restaurant.Response;
using ServiceStack;

namespace Common.Service.ServiceModel.Restaurant.Request
{
    /// <summary>
    /// Asks for the restaurant halls that match the filter, one page of them when the filter carries one.
    /// </summary>
    public class GetRestaurantHallsRequest : IReturn<GetRestaurantHallsResponse>
    {
        public GetRestaurantHallsRequest(RestaurantHallsFilter filter)
        {
            Filter = filter;
        }

        public RestaurantHallsFilter Filter { get; set; }
    }
}
