using Common.Model.Filter;
using Common.Service.ServiceModel.Restaurant.Response;
using ServiceStack;

namespace Common.Service.ServiceModel.Restaurant.Request
{
    /// <summary>
    /// Asks how many restaurant ingredients match the filter (its page is not applied).
    /// </summary>
    public class GetRestaurantIngredientsCountRequest : IReturn<GetRestaurantIngredientsCountResponse>
    {
        public GetRestaurantIngredientsCountRequest(RestaurantIngredientsFilter filter)
        {
            Filter = filter;
        }

        public RestaurantIngredientsFilter Filter { get; set; }
    }
}
