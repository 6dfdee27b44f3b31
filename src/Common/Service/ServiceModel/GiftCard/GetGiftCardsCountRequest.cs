using Common.Model.Filter;
using ServiceStack;

namespace Common.Service.ServiceModel.GiftCard
{
    /// <summary>
    /// Asks how many gift cards match the filter (its page is not applied).
    /// </summary>
    public class GetGiftCardsCountRequest : IReturn<GetGiftCardsCountResponse>
    {
        public GetGiftCardsCountRequest(GiftCardsFilter filter)
        {
            Filter = filter;
        }

        public GiftCardsFilter Filter { get; set; }
    }
}
