using Common.Model;
using ServiceStack;

namespace Common.Service.ServiceModel.Orders
{
    /// <summary>
    /// Stores the order with its lines: a new one when its ID is 0, otherwise the one with its ID.
    /// </summary>
    public class AddOrUpdateOrderRequest : IReturn<AddOrUpdateOrderResponse>
    {
        public AddOrUpdateOrderRequest(OrderModel orderModel)
        {
            OrderModel = orderModel;
        }

        public OrderModel OrderModel { get; set; }
    }
}
