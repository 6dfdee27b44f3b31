using Common.Service.ServiceModel.Restaurant.Response;
using ServiceStack;

namespace Common.Service.ServiceModel.Restaurant.Request
{
    /// <summary>
    /// Closes the restaurant order, with the uncollected rest given as a discount.
    /// </summary>
    public class CloseRestaurantOrderRequest : IReturn<CloseRestaurantOrderResponse>
    {
        public CloseRestaurantOrderRequest(long orderId, double discount, string username)
        {
            OrderId = orderId;
            Discount = discount;
            Username = username;
        }

        public long OrderId { get; set; }

        public double Discount { get; set; }

        public string Username { get; set; }
    }
}
