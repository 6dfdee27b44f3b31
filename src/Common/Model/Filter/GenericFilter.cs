namespace Common.Model.Filter
{
    /// <summary>
    /// The base of every filter a list request carries: an optional key, whether the server fills
    /// in each record's server maps, whether the list is for an export, and the page to return.
    /// </summary>
    public class GenericFilter
    {
        public GenericFilter(bool isExport = false, bool fillServers = false)
        {
            IsExport = isExport;
            FillServers = fillServers;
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
    }
}
