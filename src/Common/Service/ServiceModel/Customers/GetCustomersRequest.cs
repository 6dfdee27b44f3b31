using Common.Model.Filter;
using ServiceStack;

namespace Common.Service.ServiceModel.Customers
{
    /// <summary>
    /// Asks for the customers that match the filter, one page of them when the filter carries one.
    /// </summary>
    public class GetCustomersRequest : IReturn<GetCustomersResponse>
    {
        public GetCustomersRequest(CustomersFilter filter)
        {
            Filter = filter;
        }

        public CustomersFilter Filter { get; set; }
    }
}
