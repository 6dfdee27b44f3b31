using System.Collections.Generic;
using Common.Enum;

namespace Common.Model.Filter
{
    /// <summary>
    /// The base of every filter a list request carries: an optional key, whether the server fills
    /// in each record's server maps, whether the list is for an export, and the page to return.
    /// A list may also carry its criteria in the older generic form: key/value groups (Filter),
    /// property-path/value pairs (filterData), the sort, and the document flags.
    /// </summary>
    public class GenericFilter
    {
        public GenericFilter(bool isExport = false, bool fillServers = false)
        {
            IsExport = isExport;
            FillServers = fillServers;
        }

        /// <summary>
        /// A filter given as (value, property path) pairs: each value goes into filterData under
        /// the path that follows it.
        /// </summary>
        public GenericFilter(params object[] valuesAndPaths)
        {
            for (int i = 0; i + 1 < valuesAndPaths.Length; i += 2)
            {
                filterData[(string)valuesAndPaths[i + 1]] = valuesAndPaths[i];
            }
        }

        /// <summary>
        /// When set, only the record with this key.
        /// </summary>
        public long? ID { get; set; }

        public bool IsExport { get; set; }

        /// <summary>
        /// Whether the server fills in ServerMaps of the records it returns.
        /// </summary>
        public bool FillServers { get; set; }

        /// <summary>
        /// The number of matching records to pass over before the page starts.
        /// </summary>
        public int? Skip { get; set; }

        /// <summary>
        /// The size of the page; null returns every matching record.
        /// </summary>
        public int? Take { get; set; }

        #region Generic form

        /// <summary>
        /// Criteria as values keyed by the path of the filtered property; a null value does not filter.
        /// </summary>
        public Dictionary<string, object> filterData { get; set; } = new Dictionary<string, object>();

        /// <summary>
        /// Criteria as key/value groups (key "DocumentCode", "WarehouseID", "DateFrom"...).
        /// </summary>
        public List<GenericFilterGroup> Filter { get; set; }

        /// <summary>
        /// The fields the records are sorted by, comma separated.
        /// </summary>
        public string Sort { get; set; }

        public bool Descending { get; set; }

        /// <summary>
        /// The columns the list shows.
        /// </summary>
        public ShowColumn ShowColumns { get; set; }

        /// <summary>
        /// The kind of numeration (a VirtualNumerationType) whose series the documents' codes come from.
        /// </summary>
        public short NumerationDocumentType { get; set; }

        public DocumentType? DocumentType { get; set; }

        /// <summary>
        /// Only the confirmed documents (true) or only the unconfirmed ones (false); null does not filter.
        /// </summary>
        public bool? Confirmed { get; set; }

        /// <summary>
        /// Only the closed documents (true) or only the open ones (false); null does not filter.
        /// </summary>
        public bool? Closed { get; set; }

        /// <summary>
        /// Only the partial inventories (true) or only the full ones (false); null does not filter.
        /// </summary>
        public bool? PartialInventory { get; set; }

        #endregion Generic form
    }
}
