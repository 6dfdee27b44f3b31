using ServiceStack;

namespace Common.Service.ServiceModel.ScheduledExecutions
{
    /// <summary>
    /// The scheduled execution with this key.
    /// </summary>
    public class GetScheduledExecutionRequest : IReturn<GetScheduledExecutionResponse>
    {
        public GetScheduledExecutionRequest(long id)
        {
            ID = id;
        }

        public long ID { get; set; }
    }
}
