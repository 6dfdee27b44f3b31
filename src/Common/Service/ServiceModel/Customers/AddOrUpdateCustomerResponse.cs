using Common.Model;

namespace Common.Service.ServiceModel.Customers
{
    public class AddOrUpdateCustomerResponse : ResponseBase
    {
        /// <summary>
        /// The record as stored, with its ID.
        /// </summary>
        public CustomerModel Customer { get; set; }
    }
}
