namespace Common.Model.Filter
{
    /// <summary>
    /// Asks for the events after the one with ID LastID (0: all of them).
    /// </summary>
    public class EventsFilter
    {
        public EventsFilter(long lastID)
        {
            LastID = lastID;
        }

        public long LastID { get; set; }
    }
}
