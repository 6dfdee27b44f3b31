using Common.Model.Filter;
using Common.Service.ServiceModel.PaymentMethod;
using ServiceStack;

namespace Common.Service.ServiceModel.Payments
{
    /// <summary>
    /// Asks for the totals of the payments that match the filter.
    /// </summary>
    public class GetSummaryPaymentsRequest : IReturn<GetSummaryPaymentsResponse>
    {
        public GetSummaryPaymentsRequest(PaymentsFilter filter)
        {
            Filter = filter;
        }

        public PaymentsFilter Filter { get; set; }
    }
}
