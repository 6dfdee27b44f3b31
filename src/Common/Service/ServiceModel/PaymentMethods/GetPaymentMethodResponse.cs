/*
 * Carries the payment method asked for by ID in GetPaymentMethodRequest.
 */
using Common.Model;

namespace Common.Service.ServiceModel.PaymentMethods
{
    public class GetPaymentMethodResponse : ResponseBase
    {
        public PaymentMethodsModel PayemMethod { get; set; }
    }
}
