using Common.Service.ServiceModel.Restaurant.Response;
using ServiceStack;

namespace Common.Service.ServiceModel.Restaurant.Request
{
    /// <summary>
    /// Opens the table's order for the covers given, or returns the order already open on it.
    /// </summary>
    public class OpenRestaurantTableOrderRequest : IReturn<OpenRestaurantTableOrderResponse>
    {
        public OpenRestaurantTableOrderRequest(long tableId, int? covers, string username)
        {
            TableId = tableId;
            Covers = covers;
            Username = username;
        }

        public long TableId { get; set; }

        public int? Covers { get; set; }

        public string Username { get; set; }
    }
}
