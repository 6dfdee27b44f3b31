/*
 * Carries how many payment method records matched the filter, its page ignored.
 */
namespace Common.Service.ServiceModel.PaymentMethods
{
    public class GetPaymentMethodsCountResponse : ResponseBase
    {
        public int Count { get; set; }
    }
}
