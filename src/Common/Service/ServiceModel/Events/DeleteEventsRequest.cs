using ServiceStack;

namespace Common.Service.ServiceModel.Events
{
    /// <summary>
    /// Deletes the events with these IDs.
    /// </summary>
    public class DeleteEventsRequest : IReturn<DeleteEventsResponse>
    {
        public DeleteEventsRequest(long[] ids)
        {
            IDs = ids;
        }

        public long[] IDs { get; set; }
    }
}
