using Common.Model;

namespace Common.Service.ServiceModel.SellPromo.Response
{
    public class AddOrUpdateSellPromoResponse : ResponseBase
    {
        /// <summary>
        /// The promotion as stored, with its IDs.
        /// </summary>
        public SellPromoModel SellPromoModel { get; set; }
    }
}
