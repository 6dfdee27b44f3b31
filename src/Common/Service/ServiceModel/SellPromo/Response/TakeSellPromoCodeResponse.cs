namespace Common.Service.ServiceModel.SellPromo.Response
{
    public class TakeSellPromoCodeResponse : ResponseBase
    {
        /// <summary>
        /// The code taken.
        /// </summary>
        public string SellPromoCode { get; set; }
    }
}
