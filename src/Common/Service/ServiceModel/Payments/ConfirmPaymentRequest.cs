/*
 * Wraps one payment; the typed ServiceStack client reads the answer as ConfirmPaymentResponse.
 */
using Common.Model;
using ServiceStack;

namespace Common.Service.ServiceModel.Payments
{
    /// <summary>
    /// Stores and confirms the payment.
    /// </summary>
    public class ConfirmPaymentRequest : IReturn<ConfirmPaymentResponse>
    {
        /// <summary>
        /// A null model is stored without any check.
        /// </summary>
        public ConfirmPaymentRequest(PaymentsModel paymentsModel)
        {
            PaymentsModel = paymentsModel;
        }

        public PaymentsModel PaymentsModel { get; set; }
    }
}
