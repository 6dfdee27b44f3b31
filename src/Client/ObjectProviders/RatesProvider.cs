using Client.Services;
using Common.Model;
using Common.Model.Filter;
using VisualApplicationFramework;

namespace Client.ObjectProviders
{
    /// <summary>
    /// The rates that match the page's filter.
    /// </summary>
    public class RatesProvider : ServiceProvider<RatesModel, RatesFilter>
    {
        public RatesProvider(Service service, GetFilter getFilter) : base(getFilter, service.GetRatesCount, service.GetRates)
        {
        }
    }
}
