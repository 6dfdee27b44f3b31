using Common.Model;

namespace Common.Service.ServiceModel.Payments
{
    public class AddOrUpdatePaymentResponse : ResponseBase
    {
        /// <summary>
        /// The payment as stored, with its IDs.
        /// </summary>
        public PaymentsModel PaymentsModel { get; set; }
    }
}
