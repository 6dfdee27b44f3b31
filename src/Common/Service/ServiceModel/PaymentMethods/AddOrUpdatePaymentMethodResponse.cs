/*
 * Carries the payment method record back from an add or update request.
 */
using Common.Model;

namespace Common.Service.ServiceModel.PaymentMethods
{
    public class AddOrUpdatePaymentMethodResponse : ResponseBase
    {
        public PaymentMethodsModel PaymentMethodModel { get; set; }
    }
}
