/*
 * Answer to GetScheduledExecutionRequest, carrying the execution found for its ID in Model.
 */
using Common.Model;

namespace Common.Service.ServiceModel.ScheduledExecutions
{
    public class GetScheduledExecutionResponse : ResponseBase
    {
        public ScheduledExecutionModel Model { get; set; }
    }
}
