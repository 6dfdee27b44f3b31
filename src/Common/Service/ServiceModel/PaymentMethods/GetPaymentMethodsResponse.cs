/*
 * Carries the payment method records the filter matched, one page when it carries one.
 */
using Common.Model;

namespace Common.Service.ServiceModel.PaymentMethods
{
    public class GetPaymentMethodsResponse : ResponseBase
    {
        public PaymentMethodsModel[] PaymentMethods { get; set; }
    }
}
