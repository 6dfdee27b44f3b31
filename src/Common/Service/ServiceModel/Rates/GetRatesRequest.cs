using Common.Model.Filter;
using ServiceStack;

namespace Common.Service.ServiceModel.Rates
{
    /// <summary>
    /// Asks for the rates that match the filter, one page of them when the filter carries one.
    /// </summary>
    public class GetRatesRequest : IReturn<GetRatesResponse>
    {
        public GetRatesRequest(RatesFilter filter)
        {
            Filter = filter;
        }

        public RatesFilter Filter { get; set; }
    }
}
