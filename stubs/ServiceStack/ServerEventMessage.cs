// Stands in for ServiceStack's ServerEventMessage (ServiceStack.Client), which NuGet does not serve
// in a form usable here: one message the server pushes down the event stream.
namespace ServiceStack
{
    public class ServerEventMessage
    {
        public ServerEventMessage(string selector, string json)
        {
            Selector = selector;
            Json = json;
        }

        /// <summary>
        /// The event's name, as sent on the stream's "event:" line.
        /// </summary>
        public string Selector { get; }

        /// <summary>
        /// The event's JSON body, as sent on the stream's "data:" lines.
        /// </summary>
        public string Json { get; }
    }
}
