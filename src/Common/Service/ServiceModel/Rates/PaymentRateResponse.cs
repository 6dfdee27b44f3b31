/*
 * Answer to a PaymentRateRequest, carrying only the inherited Result flag.
 */
namespace Common.Service.ServiceModel.Rates
{
    public class PaymentRateResponse : ResponseBase
    {
    }
}
