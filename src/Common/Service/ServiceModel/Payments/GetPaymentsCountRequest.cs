using Common.Model.Filter;
using ServiceStack;

namespace Common.Service.ServiceModel.Payments
{
    /// <summary>
    /// Asks how many payments match the filter (its page is not applied).
    /// </summary>
    public class GetPaymentsCountRequest : IReturn<GetPaymentsCountResponse>
    {
        public GetPaymentsCountRequest(PaymentsFilter filter)
        {
            Filter = filter;
        }

        public PaymentsFilter Filter { get; set; }
    }
}
