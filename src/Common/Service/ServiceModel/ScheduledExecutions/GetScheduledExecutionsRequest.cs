using Common.Model.Filter;
using ServiceStack;

namespace Common.Service.ServiceModel.ScheduledExecutions
{
    /// <summary>
    /// The scheduled executions that match the filter (one page of them when the filter carries one).
    /// </summary>
    public class GetScheduledExecutionsRequest : IReturn<GetScheduledExecutionsResponse>
    {
        public GetScheduledExecutionsRequest(ScheduledExecutionFilter filter)
        {
            Filter = filter;
        }

        public ScheduledExecutionFilter Filter { get; set; }
    }
}
