/*
 * Answer to GetScheduledExecutionsRequest, holding the matching executions, paged as its filter
 * says.
 */
using Common.Model;

namespace Common.Service.ServiceModel.ScheduledExecutions
{
    public class GetScheduledExecutionsResponse : ResponseBase
    {
        public ScheduledExecutionModel[] ScheduledExecutions { get; set; }
    }
}
