/*
 * Answer to a ConfirmPaymentRequest; success shows only in the inherited Result flag.
 */
namespace Common.Service.ServiceModel.Payments
{
    public class ConfirmPaymentResponse : ResponseBase
    {
    }
}
