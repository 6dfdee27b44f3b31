using Common.Model;
using Common.Model.Filter;
using Common.Service.ServiceModel.PaymentMethod;
using Common.Service.ServiceModel.Payments;
using System;

namespace Client.Services
{
    public partial class Service
    {
        #region Payments

        /// <summary>
        /// The payments that match the filter (one page of them when the filter carries one); an
        /// empty array when the call fails.
        /// </summary>
        public PaymentsModel[] GetPayments(PaymentsFilter filter)
        {
            return post(new GetPaymentsRequest(filter))?.Payments ?? Array.Empty<PaymentsModel>();
        }

        /// <summary>
        /// How many payments match the filter; 0 when the call fails.
        /// </summary>
        public int GetPaymentsCount(PaymentsFilter filter)
        {
            return post(new GetPaymentsCountRequest(filter))?.Count ?? 0;
        }

        /// <summary>
        /// True when the server deleted them.
        /// </summary>
        public bool DeletePayments(params PaymentsModel[] payments)
        {
            return post(new DeletePaymentsRequest(payments)) != null;
        }

        /// <summary>
        /// The payment with its lines; an answer whose Result is false (and no payment) when the
        /// call fails.
        /// </summary>
        public GetPaymentResponse GetPayment(long id)
        {
            return post(new GetPaymentRequest(id)) ?? new GetPaymentResponse();
        }

        /// <summary>
        /// Stores the payment; the answer carries it as stored, or null when the call fails.
        /// </summary>
        public AddOrUpdatePaymentResponse AddOrUpdatePayment(PaymentsModel payment)
        {
            return post(new AddOrUpdatePaymentRequest(payment));
        }

        /// <summary>
        /// Stores and confirms the payment; an answer whose Result is false when the call fails.
        /// </summary>
        public ConfirmPaymentResponse ConfirmPayment(PaymentsModel payment)
        {
            return post(new ConfirmPaymentRequest(payment)) ?? new ConfirmPaymentResponse();
        }

        /// <summary>
        /// The totals of the payments that match the filter; an answer whose Result is false when
        /// the call fails.
        /// </summary>
        public GetSummaryPaymentsResponse GetSummaryPayments(PaymentsFilter filter)
        {
            return post(new GetSummaryPaymentsRequest(filter)) ?? new GetSummaryPaymentsResponse();
        }

        #endregion Payments
    }
}
