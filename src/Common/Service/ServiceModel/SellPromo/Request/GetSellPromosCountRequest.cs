using Common.Model.Filter;
using Common.Service.ServiceModel.SellPromo.Response;
using ServiceStack;

namespace Common.Service.ServiceModel.SellPromo.Request
{
    /// <summary>
    /// Asks how many promotions match the filter (its page is not applied).
    /// </summary>
    public class GetSellPromosCountRequest : IReturn<GetSellPromosCountResponse>
    {
        public GetSellPromosCountRequest(SellPromoFilter filter)
        {
            Filter = filter;
        }

        public SellPromoFilter Filter { get; set; }
    }
}
