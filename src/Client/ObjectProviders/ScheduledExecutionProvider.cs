using Client.Services;
using Common.Model;
using Common.Model.Filter;
using VisualApplicationFramework;

namespace Client.ObjectProviders
{
    /// <summary>
    /// The scheduled executions that match the page's filter.
    /// </summary>
    public class ScheduledExecutionProvider : ServiceProvider<ScheduledExecutionModel, ScheduledExecutionFilter>
    {
        public ScheduledExecutionProvider(Service service, GetFilter getFilter) : base(getFilter, service.GetScheduledExecutionsCount, service.GetScheduledExecutions)
        {
        }
    }
}
