/*
 * The request's IReturn names DeleteScheduledExecutionsResponse as its reply, and the executions
 * to delete travel as whole models rather than as bare IDs.
 */
using Common.Model;
using ServiceStack;

namespace Common.Service.ServiceModel.ScheduledExecutions
{
    /// <summary>
    /// Deletes the scheduled executions given.
    /// </summary>
    public class DeleteScheduledExecutionsRequest : IReturn<DeleteScheduledExecutionsResponse>
    {
        /// <summary>
        /// Keeps the array reference exactly as it is passed in.
        /// </summary>
        public DeleteScheduledExecutionsRequest(ScheduledExecutionModel[] scheduledExecutions)
        {
            ScheduledExecutions = scheduledExecutions;
        }

        public ScheduledExecutionModel[] ScheduledExecutions { get; set; }
    }
}
