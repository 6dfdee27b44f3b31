using Common.Model;
using ServiceStack;

namespace Common.Service.ServiceModel.PaymentMethods
{
    /// <summary>
    /// Stores the record: a new one when its ID is 0, otherwise the one with its ID.
    /// </summary>
    public class AddOrUpdatePaymentMethodRequest : IReturn<AddOrUpdatePaymentMethodResponse>
    {
        public AddOrUpdatePaymentMethodRequest(PaymentMethodsModel paymentMethodModel)
        {
            PaymentMethodModel = paymentMethodModel;
        }

        public PaymentMethodsModel PaymentMethodModel { get; set; }
    }
}
