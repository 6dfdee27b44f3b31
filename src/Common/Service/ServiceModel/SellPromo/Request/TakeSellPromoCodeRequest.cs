using Common.Service.ServiceModel.SellPromo.Response;
using ServiceStack;

namespace Common.Service.ServiceModel.SellPromo.Request
{
    /// <summary>
    /// Takes the next promotion code of the promotions numeration.
    /// </summary>
    public class TakeSellPromoCodeRequest : IReturn<TakeSellPromoCodeResponse>
    {
    }
}
