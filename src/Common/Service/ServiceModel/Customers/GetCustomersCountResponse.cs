/*
 * Answer to GetCustomersCountRequest; Count is the number of customers matching the filter.
 */
namespace Common.Service.ServiceModel.Customers
{
    public class GetCustomersCountResponse : ResponseBase
    {
        public int Count { get; set; }
    }
}
