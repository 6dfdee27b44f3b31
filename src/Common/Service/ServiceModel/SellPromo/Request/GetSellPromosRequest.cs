using Common.Model.Filter;
using Common.Service.ServiceModel.SellPromo.Response;
using ServiceStack;

namespace Common.Service.ServiceModel.SellPromo.Request
{
    /// <summary>
    /// Asks for the promotions that match the filter, one page of them when the filter carries one.
    /// </summary>
    public class GetSellPromosRequest : IReturn<GetSellPromoResponse>
    {
        public GetSellPromosRequest(SellPromoFilter filter)
        {
            Filter = filter;
        }

        public SellPromoFilter Filter { get; set; }
    }
}
