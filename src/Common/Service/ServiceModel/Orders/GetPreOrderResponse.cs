/*
 * Answer to GetPreOrderRequest: the proposed order lines, plus ResponseBase's Result flag.
 */
using Common.Model;

namespace Common.Service.ServiceModel.Orders
{
    public class GetPreOrderResponse : ResponseBase
    {
        /// <summary>
        /// The lines proposed.
        /// </summary>
        public OrderLineItemModel[] PreOrderLineModels { get; set; }
    }
}
