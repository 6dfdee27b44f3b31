namespace Common.Model.Filter
{
    public class RestaurantPrintersFilter : GenericFilter
    {
        /// <param name="printer">Null or empty does not filter.</param>
        /// <param name="id">When set, only the record with this key.</param>
        public RestaurantPrintersFilter(string printer, long? id = null, bool isExport = false, bool fillServers = false)
            : base(isExport, fillServers)
        {
            Printer = printer;
            ID = id;
        }

        /// <summary>
        /// Null or empty does not filter.
        /// </summary>
        public string Printer { get; set; }

        /// <summary>
        /// Null does not filter.
        /// </summary>
        public bool? Enabled { get; set; }
    }
}
