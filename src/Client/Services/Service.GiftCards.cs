using Common.Model;
using Common.Model.Filter;
using Common.Service.ServiceModel.GiftCard;

namespace Client.Services
{
    public partial class Service
    {
        #region GiftCards

        /// <summary>
        /// The gift cards that match the filter, or null when the call fails.
        /// </summary>
        public GiftCardsModel[] GetGiftCards(GiftCardsFilter filter)
        {
            return post(new GetGiftCardsRequest(filter))?.GiftCards;
        }

        /// <summary>
        /// How many gift cards match the filter; 0 when the call fails.
        /// </summary>
        public int GetGiftCardsCount(GiftCardsFilter filter)
        {
            return post(new GetGiftCardsCountRequest(filter))?.Count ?? 0;
        }

        /// <summary>
        /// The server's answer with the gift card of the ID, or null when the call fails.
        /// </summary>
        public GetGiftCardResponse GetGiftCard(long id)
        {
            return post(new GetGiftCardRequest(id));
        }

        /// <summary>
        /// The server's answer; its Result is false when the gift cards were not deleted.
        /// </summary>
        public DeleteGiftCardsResponse DeleteGiftCards(GiftCardsModel[] giftCards)
        {
            return post(new DeleteGiftCardsRequest(giftCards)) ?? new DeleteGiftCardsResponse();
        }

        /// <summary>
        /// The server's answer with the gift card as stored; its Result is false when the save failed.
        /// </summary>
        public AddOrUpdateGiftCardResponse AddOrUpdateGiftCard(GiftCardsModel giftCardsModel)
        {
            return post(new AddOrUpdateGiftCardRequest(giftCardsModel)) ?? new AddOrUpdateGiftCardResponse();
        }

        #endregion GiftCards
    }
}
