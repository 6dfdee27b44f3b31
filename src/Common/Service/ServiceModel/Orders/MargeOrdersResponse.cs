using Common.Model;

namespace Common.Service.ServiceModel.Orders
{
    public class MargeOrdersResponse : ResponseBase
    {
        /// <summary>
        /// The merged order, not stored yet.
        /// </summary>
        public OrderModel OrderModel { get; set; }
    }
}
