/*
 * Answer to GetSellPromosRequest, whose IReturn names this type, and it holds the matching
 * promotions.
 */
using Common.Model;

namespace Common.Service.ServiceModel.SellPromo.Response
{
    public class GetSellPromoResponse : ResponseBase
    {
        public SellPromoModel[] SellPromoModels { get; set; }
    }
}
