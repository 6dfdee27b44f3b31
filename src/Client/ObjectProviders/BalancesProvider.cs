using Client.Services;
using Common.Model;
using Common.Model.Filter;
using VisualApplicationFramework;

namespace Client.ObjectProviders
{
    /// <summary>
    /// The scales that match the page's filter.
    /// </summary>
    public class BalancesProvider : ServiceProvider<BalanceModel, BalancesFilter>
    {
        public BalancesProvider(Service service, GetFilter getFilter) : base(getFilter, service.GetBalancesCount, service.GetBalances)
        {
        }
    }
}
