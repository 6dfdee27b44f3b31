using Client.Services;
using Common.Model;
using Common.Model.Filter;
using VisualApplicationFramework;

namespace Client.ObjectProviders
{
    /// <summary>
    /// The slave servers that match the page's filter.
    /// </summary>
    public class ServerSlaveProvider : ServiceProvider<ServerSlaveModel, ServerSlaveFilter>
    {
        public ServerSlaveProvider(Service service, GetFilter getFilter) : base(getFilter, service.GetServerSlavesCount, service.GetServerSlaves)
        {
        }
    }
}
