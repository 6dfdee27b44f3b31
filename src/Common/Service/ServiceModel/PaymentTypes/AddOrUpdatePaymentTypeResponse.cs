/*
 * Carries the payment type record back from an add or update request.
 */
using Common.Model;

namespace Common.Service.ServiceModel.PaymentTypes
{
    public class AddOrUpdatePaymentTypeResponse : ResponseBase
    {
        public PaymentTypesModel PaymentTypeModel { get; set; }
    }
}
