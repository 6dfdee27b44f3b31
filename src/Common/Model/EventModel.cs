using System;

namespace Common.Model
{
    /// <summary>
    /// An event the server reports on the home page's monitor (a failed send, a till that did not
    /// answer, ...): a header for the list and the body shown on request.
    /// </summary>
    public class EventModel : Models
    {
        public DateTime Timestamp { get; set; }

        public string Header { get; set; }

        public string Body { get; set; }

        /// <summary>
        /// True once the user has read it.
        /// </summary>
        public bool Checked { get; set; }
    }
}
