using Common.Model.Filter;
using ServiceStack;

namespace Common.Service.ServiceModel.Events
{
    /// <summary>
    /// The events after the filter's last ID, with the counters of the home page's monitor.
    /// </summary>
    public class GetEventsRequest : IReturn<GetEventsResponse>
    {
        public GetEventsRequest(EventsFilter filter)
        {
            Filter = filter;
        }

        public EventsFilter Filter { get; set; }
    }
}
