/*
 * Answers a delete with nothing of its own; only the ResponseBase members come back.
 */
namespace Common.Service.ServiceModel.PaymentTypes
{
    public class DeletePaymentTypeResponse : ResponseBase
    {
    }
}
