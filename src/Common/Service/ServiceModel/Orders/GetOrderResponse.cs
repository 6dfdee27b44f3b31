/*
 * Carries the order asked for by ID, together with its lines.
 */
using Common.Model;

namespace Common.Service.ServiceModel.Orders
{
    public class GetOrderResponse : ResponseBase
    {
        public OrderModel OrderModel { get; set; }
    }
}
