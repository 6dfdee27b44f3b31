using Common.Model;

namespace Common.Service.ServiceModel.SellPromo.Response
{
    public class GetSellPromosResponse : ResponseBase
    {
        public SellPromoModel[] SellPromoModels { get; set; }
    }
}
