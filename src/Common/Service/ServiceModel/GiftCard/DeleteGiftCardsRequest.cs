/*
 * Sends whole GiftCardsModel objects, not just IDs, to be deleted.
 */
using Common.Model;
using ServiceStack;

namespace Common.Service.ServiceModel.GiftCard
{
    /// <summary>
    /// Deletes the gift cards given.
    /// </summary>
    public class DeleteGiftCardsRequest : IReturn<DeleteGiftCardsResponse>
    {
        public DeleteGiftCardsRequest(GiftCardsModel[] giftCards)
        {
            // Keeps the array as passed, with no null or empty check.
            GiftCards = giftCards;
        }

        public GiftCardsModel[] GiftCards { get; set; }
    }
}
