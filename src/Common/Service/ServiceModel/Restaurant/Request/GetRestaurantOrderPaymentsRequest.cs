using Common.Model.Filter;
using Common.Service.ServiceModel.Restaurant.Response;
using ServiceStack;

namespace Common.Service.ServiceModel.Restaurant.Request
{
    /// <summary>
    /// Asks for the collected shares of a restaurant order.
    /// </summary>
    public class GetRestaurantOrderPaymentsRequest : IReturn<GetRestaurantOrderPaymentsResponse>
    {
        public GetRestaurantOrderPaymentsRequest(RestaurantOrderPaymentsFilter filter)
        {
            Filter = filter;
        }

        public RestaurantOrderPaymentsFilter Filter { get; set; }
    }
}
