/*
 * Returns the gift card as the server stored it, as a GiftCardsModel.
 */
using Common.Model;

namespace Common.Service.ServiceModel.GiftCard
{
    public class AddOrUpdateGiftCardResponse : ResponseBase
    {
        public GiftCardsModel GiftCardsModel { get; set; }
    }
}
