using Client.Services;
using Common.Model;
using Common.Model.Filter;
using VisualApplicationFramework;

namespace Client.ObjectProviders
{
    /// <summary>
    /// The ticket types that match the page's filter.
    /// </summary>
    public class TicketsTypeProvider : ServiceProvider<TicketsTypeModel, TicketsTypeFilter>
    {
        public TicketsTypeProvider(Service service, GetFilter getFilter) : base(getFilter, service.GetTicketsTypesCount, service.GetTicketsTypes)
        {
        }
    }
}
