using Common.Model.Filter;
using Common.Service.ServiceModel.Restaurant.Response;
using ServiceStack;

namespace Common.Service.ServiceModel.Restaurant.Request
{
    /// <summary>
    /// Asks for the hall decorations that match the filter, one page of them when the filter carries one.
    /// </summary>
    public class GetRestaurantHallDecorationsRequest : IReturn<GetRestaurantHallDecorationsResponse>
    {
        public GetRestaurantHallDecorationsRequest(RestaurantHallDecorationsFilter filter)
        {
            Filter = filter;
        }

        public RestaurantHallDecorationsFilter Filter { get; set; }
    }
}
