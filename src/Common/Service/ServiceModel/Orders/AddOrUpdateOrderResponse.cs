using Common.Model;

namespace Common.Service.ServiceModel.Orders
{
    public class AddOrUpdateOrderResponse : ResponseBase
    {
        /// <summary>
        /// The order as stored, with its IDs.
        /// </summary>
        public OrderModel OrderModel { get; set; }
    }
}
