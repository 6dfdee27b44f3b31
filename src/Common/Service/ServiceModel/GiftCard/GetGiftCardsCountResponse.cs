/*
 * Carries how many gift cards match the filter, with paging left out.
 */
namespace Common.Service.ServiceModel.GiftCard
{
    public class GetGiftCardsCountResponse : ResponseBase
    {
        public int Count { get; set; }
    }
}
