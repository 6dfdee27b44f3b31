/*
 * Sends the payment type records to delete; the IReturn marker lets a typed ServiceStack client
 * get back DeletePaymentTypeResponse.
 */
using Common.Model;
using ServiceStack;

namespace Common.Service.ServiceModel.PaymentTypes
{
    /// <summary>
    /// Deletes the records given.
    /// </summary>
    public class DeletePaymentTypeRequest : IReturn<DeletePaymentTypeResponse>
    {
        public DeletePaymentTypeRequest(PaymentTypesModel[] paymentTypes)
        {
            // The array is stored as given, with no check for null or empty.
            PaymentTypes = paymentTypes;
        }

        public PaymentTypesModel[] PaymentTypes { get; set; }
    }
}
