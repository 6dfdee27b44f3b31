using System.Collections.Generic;
using Common.Enum;
using Common.Model;
using ServiceStack.Text;

namespace Client.Modules._RestaurantOrder
{
    /// <summary>
    /// Finds what changed in a restaurant order's lines between a snapshot and now, so only
    /// those lines are sent to the server. A line is known by its ID, or by its LineGuid while
    /// it has none; a line with neither is always new.
    /// </summary>
    public static class RestaurantOrderChanges
    {
        /// <summary>
        /// The order's lines as they are now, keyed by line.
        /// </summary>
        public static IReadOnlyDictionary<string, string> Snapshot(DocumentsModel order)
        {
            Dictionary<string, string> snapshot = new Dictionary<string, string>();
            foreach (DocumentLinesModel line in order?.DocLinesModel ?? new List<DocumentLinesModel>())
            {
                string key = keyOf(line);
                if (key == null)
                    continue;

                snapshot[key] = JsonSerializer.SerializeToString(line);
            }
            return snapshot;
        }

        /// <summary>
        /// The lines of order that are new or differ from the snapshot, and the snapshot's lines
        /// no longer in the order, sent back with the RowDeleted status.
        /// </summary>
        public static RestaurantOrderChangeSet Build(IReadOnlyDictionary<string, string> before, DocumentsModel order)
        {
            List<DocumentLinesModel> changes = new List<DocumentLinesModel>();
            HashSet<string> present = new HashSet<string>();

            foreach (DocumentLinesModel line in order?.DocLinesModel ?? new List<DocumentLinesModel>())
            {
                string key = keyOf(line);
                if (key == null || !before.TryGetValue(key, out string json))
                {
                    // A line added and deleted again since the snapshot never reached the server.
                    if (line.KitchenStatus != RestaurantOrderRowStatus.RowDeleted)
                        changes.Add(line);
                    if (key != null)
                        present.Add(key);
                    continue;
                }

                present.Add(key);
                if (json != JsonSerializer.SerializeToString(line))
                    changes.Add(line);
            }

            foreach (KeyValuePair<string, string> entry in before)
            {
                if (present.Contains(entry.Key))
                    continue;

                DocumentLinesModel removed = JsonSerializer.DeserializeFromString<DocumentLinesModel>(entry.Value);
                if (removed.KitchenStatus == RestaurantOrderRowStatus.RowDeleted)
                    continue;

                removed.KitchenStatus = RestaurantOrderRowStatus.RowDeleted;
                changes.Add(removed);
            }

            return new RestaurantOrderChangeSet(changes.ToArray());
        }

        private static string keyOf(DocumentLinesModel line)
        {
            if (line.ID != 0)
                return "id:" + line.ID;
            return string.IsNullOrEmpty(line.LineGuid) ? null : "guid:" + line.LineGuid;
        }
    }
}
