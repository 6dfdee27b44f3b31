using Common.Model;
using Common.Model.Filter;
using Common.Service.ServiceModel.Customers;
using System;

namespace Client.Services
{
    public partial class Service
    {
        #region Customers

        /// <summary>
        /// The customers that match the filter (one page of them when the filter carries one); an
        /// empty array when the call fails.
        /// </summary>
        public CustomerModel[] GetCustomers(CustomersFilter filter)
        {
            return post(new GetCustomersRequest(filter))?.Customers ?? Array.Empty<CustomerModel>();
        }

        /// <summary>
        /// How many customers match the filter; 0 when the call fails.
        /// </summary>
        public int GetCustomersCount(CustomersFilter filter)
        {
            return post(new GetCustomersCountRequest(filter))?.Count ?? 0;
        }

        /// <summary>
        /// True when the server deleted them.
        /// </summary>
        public bool DeleteCustomers(CustomerModel[] customers)
        {
            return post(new DeleteCustomersRequest(customers)) != null;
        }

        /// <summary>
        /// Stores the record and returns it as stored, or null when the save failed.
        /// </summary>
        public CustomerModel AddOrUpdateCustomer(CustomerModel customer)
        {
            return post(new AddOrUpdateCustomerRequest(customer))?.Customer;
        }

        #endregion Customers
    }
}
