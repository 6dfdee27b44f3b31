/*
 * Carries the matching gift cards, one page of them when the filter sets one.
 */
using Common.Model;

namespace Common.Service.ServiceModel.GiftCard
{
    public class GetGiftCardsResponse : ResponseBase
    {
        public GiftCardsModel[] GiftCards { get; set; }
    }
}
