using Common.Model;
using Common.Service.ServiceModel.Restaurant.Response;
using ServiceStack;

namespace Common.Service.ServiceModel.Restaurant.Request
{
    /// <summary>
    /// Sends the lines of a restaurant order that were added, changed or deleted (a deleted line
    /// comes with the RowDeleted status) since the order was read.
    /// </summary>
    public class SyncRestaurantOrderLinesRequest : IReturn<SyncRestaurantOrderLinesResponse>
    {
        public SyncRestaurantOrderLinesRequest(long orderId, int? covers, DocumentLinesModel[] changes, string username)
        {
            OrderId = orderId;
            Covers = covers;
            Changes = changes;
            Username = username;
        }

        public long OrderId { get; set; }

        /// <summary>
        /// Null leaves the order's covers as they are.
        /// </summary>
        public int? Covers { get; set; }

        public DocumentLinesModel[] Changes { get; set; }

        public string Username { get; set; }

        /// <summary>
        /// True when the lines are split to collect a share of the bill.
        /// </summary>
        public bool ForPayment { get; set; }
    }
}
