/*
 * Answer to a GetPaymentTypesRequest; PaymentTypes defaults to null until the server fills it.
 */
using Common.Model;

namespace Common.Service.ServiceModel.PaymentTypes
{
    public class GetPaymentTypesResponse : ResponseBase
    {
        public PaymentTypesModel[] PaymentTypes { get; set; }
    }
}
