using ServiceStack;

namespace Common.Service.ServiceModel.Orders
{
    /// <summary>
    /// Merges the orders with the given IDs into one new order, which the server returns unsaved.
    /// </summary>
    public class MargeOrdersRequest : IReturn<MargeOrdersResponse>
    {
        public MargeOrdersRequest(long[] orderIds)
        {
            OrderIds = orderIds;
        }

        public long[] OrderIds { get; set; }
    }
}
