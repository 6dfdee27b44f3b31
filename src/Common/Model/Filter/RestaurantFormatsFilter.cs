namespace Common.Model.Filter
{
    public class RestaurantFormatsFilter : GenericFilter
    {
        /// <param name="id">When set, only the record with this key.</param>
        public RestaurantFormatsFilter(long? id, bool isExport, bool fillServers)
            : base(isExport, fillServers)
        {
            ID = id;
        }

        /// <summary>
        /// Null or empty does not filter.
        /// </summary>
        public string Format { get; set; }

        /// <summary>
        /// Null does not filter.
        /// </summary>
        public bool? Enabled { get; set; }
    }
}
