using Common.Model.Filter;
using ServiceStack;

namespace Common.Service.ServiceModel.PaymentTypes
{
    /// <summary>
    /// Asks for the records that match the filter (one page of them when the filter carries one).
    /// </summary>
    public class GetPaymentTypesRequest : IReturn<GetPaymentTypesResponse>
    {
        public GetPaymentTypesRequest(PaymentTypeFilter filter)
        {
            Filter = filter;
        }

        public PaymentTypeFilter Filter { get; set; }
    }
}
