using ServiceStack;

namespace Common.Service.ServiceModel.GiftCard
{
    /// <summary>
    /// Asks for the gift card with the ID, with its transactions.
    /// </summary>
    public class GetGiftCardRequest : IReturn<GetGiftCardResponse>
    {
        public GetGiftCardRequest(long iD)
        {
            ID = iD;
        }

        public long ID { get; set; }
    }
}
