using Common.Model;

namespace Common.Service.ServiceModel.Events
{
    /// <summary>
    /// The new events and the state of the system: what waits to be sent, and the tills, scales
    /// and slave servers that work or are in error.
    /// </summary>
    public class GetEventsResponse : ResponseBase
    {
        public EventModel[] EventModels { get; set; } = new EventModel[0];

        public int ActivePromo { get; set; }

        public int ItemsToSend { get; set; }

        public int PriceToSend { get; set; }

        public int PromoToSend { get; set; }

        public int ActiveCash { get; set; }

        public int ErrorCash { get; set; }

        public int ActiveBalance { get; set; }

        public int ErrorBalance { get; set; }

        public int ActiveServer { get; set; }

        public int ErrorServer { get; set; }
    }
}
