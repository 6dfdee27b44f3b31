using Common.Model.Filter;
using ServiceStack;

namespace Common.Service.ServiceModel.Customers
{
    /// <summary>
    /// Asks how many customers match the filter (its page is not applied).
    /// </summary>
    public class GetCustomersCountRequest : IReturn<GetCustomersCountResponse>
    {
        public GetCustomersCountRequest(CustomersFilter filter)
        {
            Filter = filter;
        }

        public CustomersFilter Filter { get; set; }
    }
}
