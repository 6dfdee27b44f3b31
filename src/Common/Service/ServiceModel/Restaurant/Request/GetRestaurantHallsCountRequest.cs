using Common.Model.Filter;
using Common.Service.ServiceModel.Restaurant.Response;
using ServiceStack;

namespace Common.Service.ServiceModel.Restaurant.Request
{
    /// <summary>
    /// Asks how many restaurant halls match the filter.
    /// </summary>
    public class GetRestaurantHallsCountRequest : IReturn<GetRestaurantHallsCountResponse>
    {
        public GetRestaurantHallsCountRequest(RestaurantHallsFilter filter)
        {
            Filter = filter;
        }

        public RestaurantHallsFilter Filter { get; set; }
    }
}
