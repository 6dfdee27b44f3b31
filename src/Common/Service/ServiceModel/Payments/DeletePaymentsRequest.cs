/*
 * Wraps the payments to delete; the ServiceStack client reads the answer as
 * DeletePaymentsResponse.
 */
using Common.Model;
using ServiceStack;

namespace Common.Service.ServiceModel.Payments
{
    /// <summary>
    /// Deletes the payments given.
    /// </summary>
    public class DeletePaymentsRequest : IReturn<DeletePaymentsResponse>
    {
        /// <summary>
        /// The array reference is kept, not copied, and a null array passes unchecked.
        /// </summary>
        public DeletePaymentsRequest(PaymentsModel[] payments)
        {
            Payments = payments;
        }

        public PaymentsModel[] Payments { get; set; }
    }
}
