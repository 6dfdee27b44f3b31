using Client.Services;
using Common.Model;
using Common.Model.Filter;
using VisualApplicationFramework;

namespace Client.ObjectProviders
{
    /// <summary>
    /// The customers that match the page's filter.
    /// </summary>
    public class CustomersProvider : ServiceProvider<CustomerModel, CustomersFilter>
    {
        public CustomersProvider(Service service, GetFilter getFilter) : base(getFilter, service.GetCustomersCount, service.GetCustomers)
        {
        }
    }
}
