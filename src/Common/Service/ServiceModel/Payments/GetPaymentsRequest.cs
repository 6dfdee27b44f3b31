using Common.Model.Filter;
using ServiceStack;

namespace Common.Service.ServiceModel.Payments
{
    /// <summary>
    /// Asks for the payments that match the filter, one page of them when the filter carries one.
    /// </summary>
    public class GetPaymentsRequest : IReturn<GetPaymentsResponse>
    {
        public GetPaymentsRequest(PaymentsFilter filter)
        {
            Filter = filter;
        }

        public PaymentsFilter Filter { get; set; }
    }
}
