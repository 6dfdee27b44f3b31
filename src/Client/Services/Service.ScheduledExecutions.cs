using Common.Model;
using Common.Model.Filter;
using Common.Service.ServiceModel.ScheduledExecutions;

namespace Client.Services
{
    public partial class Service
    {
        #region ScheduledExecutions

        /// <summary>
        /// The scheduled executions that match the filter (one page of them when the filter
        /// carries one), or null when the call fails.
        /// </summary>
        public ScheduledExecutionModel[] GetScheduledExecutions(ScheduledExecutionFilter filter)
        {
            return post(new GetScheduledExecutionsRequest(filter))?.ScheduledExecutions;
        }

        /// <summary>
        /// How many scheduled executions match the filter; 0 when the call fails.
        /// </summary>
        public int GetScheduledExecutionsCount(ScheduledExecutionFilter filter)
        {
            return post(new GetScheduledExecutionsCountRequest(filter))?.Count ?? 0;
        }

        /// <summary>
        /// The answer holding the scheduled execution with this key in Model, or null when the
        /// call fails.
        /// </summary>
        public GetScheduledExecutionResponse GetScheduledExecution(long id)
        {
            return post(new GetScheduledExecutionRequest(id));
        }

        /// <summary>
        /// Result is true when the server deleted them; a failed call gives Result false.
        /// </summary>
        public DeleteScheduledExecutionsResponse DeleteScheduledExecutions(ScheduledExecutionModel[] scheduledExecutions)
        {
            return post(new DeleteScheduledExecutionsRequest(scheduledExecutions)) ?? new DeleteScheduledExecutionsResponse { Result = false };
        }

        /// <summary>
        /// Stores the scheduled execution and returns it as stored, or null when the save failed.
        /// </summary>
        public ScheduledExecutionModel AddOrUpdateScheduledExecution(ScheduledExecutionModel model)
        {
            return post(new AddOrUpdateScheduledExecutionRequest(model))?.Model;
        }

        #endregion ScheduledExecutions
    }
}
