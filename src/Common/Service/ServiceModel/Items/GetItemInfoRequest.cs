using ServiceStack;

namespace Common.Service.ServiceModel.Items
{
    /// <summary>
    /// Asks for the item's history: its price changes and what was bought and sold of it.
    /// </summary>
    public class GetItemInfoRequest : IReturn<GetItemInfoResponse>
    {
        public GetItemInfoRequest(long itemId)
        {
            ItemId = itemId;
        }

        public long ItemId { get; set; }
    }
}
