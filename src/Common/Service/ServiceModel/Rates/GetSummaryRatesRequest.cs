using Common.Model.Filter;
using ServiceStack;

namespace Common.Service.ServiceModel.Rates
{
    /// <summary>
    /// Asks for the totals of the rates that match the filter.
    /// </summary>
    public class GetSummaryRatesRequest : IReturn<GetSummaryRatesResponse>
    {
        public GetSummaryRatesRequest(RatesFilter filter)
        {
            Filter = filter;
        }

        public RatesFilter Filter { get; set; }
    }
}
