using Common.Model;
using ServiceStack;

namespace Common.Service.ServiceModel.Events
{
    /// <summary>
    /// Stores the event (the home page marks it read).
    /// </summary>
    public class AddOrUpdateEventRequest : IReturn<AddOrUpdateEventResponse>
    {
        public AddOrUpdateEventRequest(EventModel eventModel)
        {
            EventModel = eventModel;
        }

        public EventModel EventModel { get; set; }
    }
}
