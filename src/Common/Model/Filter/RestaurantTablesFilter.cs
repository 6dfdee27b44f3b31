namespace Common.Model.Filter
{
    public class RestaurantTablesFilter : GenericFilter
    {
        /// <param name="table">Null or empty does not filter.</param>
        /// <param name="id">When set, only the record with this key.</param>
        public RestaurantTablesFilter(string table = "", long? id = null, bool isExport = false, bool fillServers = false)
            : base(isExport, fillServers)
        {
            Table = table;
            ID = id;
        }

        /// <summary>
        /// Null or empty does not filter.
        /// </summary>
        public string Table { get; set; }

        /// <summary>
        /// Only the tables of this hall; null does not filter.
        /// </summary>
        public long? HallId { get; set; }

        /// <summary>
        /// Null does not filter.
        /// </summary>
        public bool? Enabled { get; set; }
    }
}
