/*
 * Carries in Count, as an int, how many scheduled executions were counted.
 */
namespace Common.Service.ServiceModel.ScheduledExecutions
{
    public class GetScheduledExecutionsCountResponse : ResponseBase
    {
        public int Count { get; set; }
    }
}
