using Common.Model;
using ServiceStack;

namespace Common.Service.ServiceModel.GiftCard
{
    /// <summary>
    /// Stores the gift card: a new one when its ID is 0, otherwise the one with its ID.
    /// </summary>
    public class AddOrUpdateGiftCardRequest : IReturn<AddOrUpdateGiftCardResponse>
    {
        public AddOrUpdateGiftCardRequest(GiftCardsModel giftCardsModel)
        {
            GiftCardsModel = giftCardsModel;
        }

        public GiftCardsModel GiftCardsModel { get; set; }
    }
}
