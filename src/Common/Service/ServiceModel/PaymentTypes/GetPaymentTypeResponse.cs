/*
 * Carries the payment type asked for by ID in GetPaymentTypeRequest.
 */
using Common.Model;

namespace Common.Service.ServiceModel.PaymentTypes
{
    public class GetPaymentTypeResponse : ResponseBase
    {
        public PaymentTypesModel PaymentTypesModel { get; set; }
    }
}
