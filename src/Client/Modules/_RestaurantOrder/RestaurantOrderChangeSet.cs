using Common.Model;

namespace Client.Modules._RestaurantOrder
{
    /// <summary>
    /// The lines of a restaurant order that differ from a snapshot of it: new lines, changed
    /// lines, and lines deleted since (with the RowDeleted status), as SyncRestaurantOrderLines
    /// takes them.
    /// </summary>
    public class RestaurantOrderChangeSet
    {
        public RestaurantOrderChangeSet(DocumentLinesModel[] changes)
        {
            Changes = changes;
        }

        public DocumentLinesModel[] Changes { get; }
    }
}
