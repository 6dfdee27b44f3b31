using Common.Model;
using ServiceStack;

namespace Common.Service.ServiceModel.Customers
{
    /// <summary>
    /// Stores the customer: a new one when its ID is 0, otherwise the one with its ID.
    /// </summary>
    public class AddOrUpdateCustomerRequest : IReturn<AddOrUpdateCustomerResponse>
    {
        public AddOrUpdateCustomerRequest(CustomerModel customer)
        {
            Customer = customer;
        }

        public CustomerModel Customer { get; set; }
    }
}
