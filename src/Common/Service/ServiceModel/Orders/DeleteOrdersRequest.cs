/*
 * Sends the orders to delete; the IReturn marker lets a typed ServiceStack client get back
 * DeleteOrdersResponse.
 */
using Common.Model;
using ServiceStack;

namespace Common.Service.ServiceModel.Orders
{
    /// <summary>
    /// Deletes the orders given.
    /// </summary>
    public class DeleteOrdersRequest : IReturn<DeleteOrdersResponse>
    {
        public DeleteOrdersRequest(OrderModel[] orders)
        {
            Orders = orders;
        }

        public OrderModel[] Orders { get; set; }
    }
}
