using ServiceStack;

namespace Common.Service.ServiceModel.PriceTable
{
    /// <summary>
    /// Stores the sell price of the item (in the price table of the server's sell price group),
    /// under the user's name.
    /// </summary>
    public class AddOrUpdatePriceTableRequest : IReturn<AddOrUpdatePriceTableResponse>
    {
        public AddOrUpdatePriceTableRequest(long itemId, double price, string user)
        {
            ItemId = itemId;
            Price = price;
            User = user;
        }

        public long ItemId { get; set; }

        public double Price { get; set; }

        public string User { get; set; }
    }
}
