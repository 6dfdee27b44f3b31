using Common.Model.Filter;
using ServiceStack;

namespace Common.Service.ServiceModel.PaymentMethods
{
    /// <summary>
    /// Asks for the records that match the filter (one page of them when the filter carries one).
    /// </summary>
    public class GetPaymentMethodsRequest : IReturn<GetPaymentMethodsResponse>
    {
        public GetPaymentMethodsRequest(PaymentMethodsFilter filter)
        {
            Filter = filter;
        }

        public PaymentMethodsFilter Filter { get; set; }
    }
}
