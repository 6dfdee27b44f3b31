using Common.Model.Filter;
using Common.Service.ServiceModel.Restaurant.Response;
using ServiceStack;

namespace Common.Service.ServiceModel.Restaurant.Request
{
    /// <summary>
    /// Asks for the restaurant tables that match the filter, one page of them when the filter carries one.
    /// </summary>
    public class GetRestaurantTablesRequest : IReturn<GetRestaurantTablesResponse>
    {
        public GetRestaurantTablesRequest(RestaurantTablesFilter filter)
        {
            Filter = filter;
        }

        public RestaurantTablesFilter Filter { get; set; }
    }
}
