using ServiceStack;

namespace Common.Service.ServiceModel.Orders
{
    /// <summary>
    /// Asks for the order with the given ID, with its lines.
    /// </summary>
    public class GetOrderRequest : IReturn<GetOrderResponse>
    {
        public GetOrderRequest(long iD)
        {
            ID = iD;
        }

        public long ID { get; set; }
    }
}
