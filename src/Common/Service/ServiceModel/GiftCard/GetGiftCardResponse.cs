/*
 * Carries the one requested gift card in the singular GiftCardModel property.
 */
using Common.Model;

namespace Common.Service.ServiceModel.GiftCard
{
    public class GetGiftCardResponse : ResponseBase
    {
        public GiftCardsModel GiftCardModel { get; set; }
    }
}
