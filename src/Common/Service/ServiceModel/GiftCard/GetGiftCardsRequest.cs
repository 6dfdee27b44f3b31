using Common.Model.Filter;
using ServiceStack;

namespace Common.Service.ServiceModel.GiftCard
{
    /// <summary>
    /// Asks for the gift cards that match the filter (one page of them when the filter carries one).
    /// </summary>
    public class GetGiftCardsRequest : IReturn<GetGiftCardsResponse>
    {
        public GetGiftCardsRequest(GiftCardsFilter filter)
        {
            Filter = filter;
        }

        public GiftCardsFilter Filter { get; set; }
    }
}
