/*
 * Answer to a GetPaymentsRequest; Payments defaults to null until the server fills it.
 */
using Common.Model;

namespace Common.Service.ServiceModel.Payments
{
    public class GetPaymentsResponse : ResponseBase
    {
        public PaymentsModel[] Payments { get; set; }
    }
}
