/*
 * Carries a scheduled-execution filter to the server and is answered with a
 * GetScheduledExecutionsCountResponse; GetScheduledExecutionsRequest takes the same filter type.
 */
using Common.Model.Filter;
using ServiceStack;

namespace Common.Service.ServiceModel.ScheduledExecutions
{
    /// <summary>
    /// How many scheduled executions match the filter.
    /// </summary>
    public class GetScheduledExecutionsCountRequest : IReturn<GetScheduledExecutionsCountResponse>
    {
        public GetScheduledExecutionsCountRequest(ScheduledExecutionFilter filter)
        {
            Filter = filter;
        }

        /// <summary>
        /// The constructor stores the filter exactly as passed, with no null check.
        /// </summary>
        public ScheduledExecutionFilter Filter { get; set; }
    }
}
