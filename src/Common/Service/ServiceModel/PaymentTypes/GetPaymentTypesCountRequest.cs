using Common.Model.Filter;
using ServiceStack;

namespace Common.Service.ServiceModel.PaymentTypes
{
    /// <summary>
    /// Asks how many records match the filter (its page is not applied).
    /// </summary>
    public class GetPaymentTypesCountRequest : IReturn<GetPaymentTypesCountResponse>
    {
        public GetPaymentTypesCountRequest(PaymentTypeFilter filter)
        {
            Filter = filter;
        }

        public PaymentTypeFilter Filter { get; set; }
    }
}
