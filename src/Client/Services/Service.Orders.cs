using Common.Model;
using Common.Model.Filter;
using Common.Service.ServiceModel.Orders;
using System;

namespace Client.Services
{
    public partial class Service
    {
        #region Orders

        /// <summary>
        /// The orders that match the filter (one page of them when the filter carries one); an
        /// empty array when the call fails.
        /// </summary>
        public OrderModel[] GetOrders(OrdersFilter filter)
        {
            return post(new GetOrdersRequest(filter))?.Orders ?? Array.Empty<OrderModel>();
        }

        /// <summary>
        /// How many orders match the filter; 0 when the call fails.
        /// </summary>
        public int GetOrdersCount(OrdersFilter filter)
        {
            return post(new GetOrdersCountRequest(filter))?.Count ?? 0;
        }

        /// <summary>
        /// Deletes the orders; an answer whose Result is false when the call fails.
        /// </summary>
        public DeleteOrdersResponse DeleteOrders(OrderModel[] orders)
        {
            return post(new DeleteOrdersRequest(orders)) ?? new DeleteOrdersResponse();
        }

        /// <summary>
        /// The order with its lines; an answer whose Result is false (and no order) when the call
        /// fails.
        /// </summary>
        public GetOrderResponse GetOrder(long id)
        {
            return post(new GetOrderRequest(id)) ?? new GetOrderResponse();
        }

        /// <summary>
        /// The order merged from the given ones, not stored yet; an answer whose Result is false
        /// when the call fails.
        /// </summary>
        public MargeOrdersResponse MargeOrders(long[] orderIds)
        {
            return post(new MargeOrdersRequest(orderIds)) ?? new MargeOrdersResponse();
        }

        /// <summary>
        /// Stores the order; the answer carries it as stored, or null when the call fails.
        /// </summary>
        public AddOrUpdateOrderResponse AddOrUpdateOrders(OrderModel order)
        {
            return post(new AddOrUpdateOrderRequest(order));
        }

        /// <summary>
        /// The next order code, or null when the call fails.
        /// </summary>
        public string GetOrderCode()
        {
            return post(new GetOrderCodeRequest())?.OrderCode;
        }

        /// <summary>
        /// The lines proposed for an order to the supplier for the warehouse; an answer whose
        /// Result is false when the call fails.
        /// </summary>
        public GetPreOrderResponse GetPreOrder(long supplierId, long warehouseId, bool loadPromo, bool loadMrp, long? departmentId)
        {
            return post(new GetPreOrderRequest(supplierId, warehouseId, loadPromo, loadMrp, departmentId)) ?? new GetPreOrderResponse();
        }

        #endregion Orders
    }
}
