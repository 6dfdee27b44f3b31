/*
 * Request for deleting customers; ServiceStack's IReturn types its reply as
 * DeleteCustomersResponse.
 */
using Common.Model;
using ServiceStack;

namespace Common.Service.ServiceModel.Customers
{
    /// <summary>
    /// Deletes the customers given.
    /// </summary>
    public class DeleteCustomersRequest : IReturn<DeleteCustomersResponse>
    {
        public DeleteCustomersRequest(CustomerModel[] customers)
        {
            Customers = customers;
        }

        /// <summary>
        /// Whole customer models are sent here, not just their IDs.
        /// </summary>
        public CustomerModel[] Customers { get; set; }
    }
}
