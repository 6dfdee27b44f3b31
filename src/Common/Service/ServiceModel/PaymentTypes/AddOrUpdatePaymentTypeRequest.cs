using Common.Model;
using ServiceStack;

namespace Common.Service.ServiceModel.PaymentTypes
{
    /// <summary>
    /// Stores the record: a new one when its ID is 0, otherwise the one with its ID.
    /// </summary>
    public class AddOrUpdatePaymentTypeRequest : IReturn<AddOrUpdatePaymentTypeResponse>
    {
        public AddOrUpdatePaymentTypeRequest(PaymentTypesModel paymentTypeModel)
        {
            PaymentTypeModel = paymentTypeModel;
        }

        public PaymentTypesModel PaymentTypeModel { get; set; }
    }
}
