using Common.Model.Filter;
using Common.Service.ServiceModel.Restaurant.Response;
using ServiceStack;

namespace Common.Service.ServiceModel.Restaurant.Request
{
    /// <summary>
    /// Asks for the restaurant ingredients that match the filter, one page of them when the filter carries one.
    /// </summary>
    public class GetRestaurantIngredientsRequest : IReturn<GetRestaurantIngredientsResponse>
    {
        public GetRestaurantIngredientsRequest(RestaurantIngredientsFilter filter)
        {
            Filter = filter;
        }

        public RestaurantIngredientsFilter Filter { get; set; }
    }
}
