/*
 * Sends the payment method records to delete; the IReturn marker lets a typed ServiceStack client
 * get back DeletePaymentMethodsResponse.
 */
using Common.Model;
using ServiceStack;

namespace Common.Service.ServiceModel.PaymentMethods
{
    /// <summary>
    /// Deletes the records given.
    /// </summary>
    public class DeletePaymentMethodsRequest : IReturn<DeletePaymentMethodsResponse>
    {
        public DeletePaymentMethodsRequest(PaymentMethodsModel[] paymentMethods)
        {
            // The array is stored as given, with no check for null or empty.
            PaymentMethods = paymentMethods;
        }

        public PaymentMethodsModel[] PaymentMethods { get; set; }
    }
}
