/*
 * Answer to GetCustomersRequest: the matching customers, a single page when the filter is paged.
 */
using Common.Model;

namespace Common.Service.ServiceModel.Customers
{
    public class GetCustomersResponse : ResponseBase
    {
        public CustomerModel[] Customers { get; set; }
    }
}
