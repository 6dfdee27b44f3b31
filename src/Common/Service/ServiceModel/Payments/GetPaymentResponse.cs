/*
 * Answer to a GetPaymentRequest; PaymentsModel defaults to null, so check Result before using it.
 */
using Common.Model;

namespace Common.Service.ServiceModel.Payments
{
    public class GetPaymentResponse : ResponseBase
    {
        public PaymentsModel PaymentsModel { get; set; }
    }
}
