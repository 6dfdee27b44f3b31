/*
 * Answer to AddOrUpdateScheduledExecutionRequest, carrying the scheduled execution back in Model.
 */
using Common.Model;

namespace Common.Service.ServiceModel.ScheduledExecutions
{
    public class AddOrUpdateScheduledExecutionResponse : ResponseBase
    {
        public ScheduledExecutionModel Model { get; set; }
    }
}
