using Common.Model.Filter;
using ServiceStack;

namespace Common.Service.ServiceModel.Rates
{
    /// <summary>
    /// Asks how many rates match the filter (its page is not applied).
    /// </summary>
    public class GetRatesCountRequest : IReturn<GetRatesCountResponse>
    {
        public GetRatesCountRequest(RatesFilter filter)
        {
            Filter = filter;
        }

        public RatesFilter Filter { get; set; }
    }
}
