using Common.Model;
using ServiceStack;

namespace Common.Service.ServiceModel.ScheduledExecutions
{
    /// <summary>
    /// Stores the scheduled execution (a new one when its ID is 0).
    /// </summary>
    public class AddOrUpdateScheduledExecutionRequest : IReturn<AddOrUpdateScheduledExecutionResponse>
    {
        public AddOrUpdateScheduledExecutionRequest(ScheduledExecutionModel model)
        {
            Model = model;
        }

        public ScheduledExecutionModel Model { get; set; }
    }
}
