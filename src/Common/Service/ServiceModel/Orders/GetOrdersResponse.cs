/*
 * Carries the orders the filter matched, one page when it carries one.
 */
using Common.Model;

namespace Common.Service.ServiceModel.Orders
{
    public class GetOrdersResponse : ResponseBase
    {
        public OrderModel[] Orders { get; set; }
    }
}
