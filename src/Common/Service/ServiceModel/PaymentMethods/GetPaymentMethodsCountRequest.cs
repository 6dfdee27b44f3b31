using Common.Model.Filter;
using ServiceStack;

namespace Common.Service.ServiceModel.PaymentMethods
{
    /// <summary>
    /// Asks how many records match the filter (its page is not applied).
    /// </summary>
    public class GetPaymentMethodsCountRequest : IReturn<GetPaymentMethodsCountResponse>
    {
        public GetPaymentMethodsCountRequest(PaymentMethodsFilter filter)
        {
            Filter = filter;
        }

        public PaymentMethodsFilter Filter { get; set; }
    }
}
