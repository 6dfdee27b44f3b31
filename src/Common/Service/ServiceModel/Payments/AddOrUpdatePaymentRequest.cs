using Common.Model;
using ServiceStack;

namespace Common.Service.ServiceModel.Payments
{
    /// <summary>
    /// Stores the payment with its lines: a new one when its ID is 0, otherwise the one with its ID.
    /// </summary>
    public class AddOrUpdatePaymentRequest : IReturn<AddOrUpdatePaymentResponse>
    {
        public AddOrUpdatePaymentRequest(PaymentsModel paymentsModel)
        {
            PaymentsModel = paymentsModel;
        }

        public PaymentsModel PaymentsModel { get; set; }
    }
}
