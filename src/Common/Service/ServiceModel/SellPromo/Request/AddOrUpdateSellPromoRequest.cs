using Common.Model;
using Common.Service.ServiceModel.SellPromo.Response;
using ServiceStack;

namespace Common.Service.ServiceModel.SellPromo.Request
{
    /// <summary>
    /// Stores the promotion with its lines: a new one when its ID is 0, otherwise the one with its ID.
    /// </summary>
    public class AddOrUpdateSellPromoRequest : IReturn<AddOrUpdateSellPromoResponse>
    {
        public AddOrUpdateSellPromoRequest(SellPromoModel sellPromoModel)
        {
            SellPromoModel = sellPromoModel;
        }

        public SellPromoModel SellPromoModel { get; set; }
    }
}
