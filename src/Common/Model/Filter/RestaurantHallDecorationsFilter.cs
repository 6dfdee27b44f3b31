namespace Common.Model.Filter
{
    public class RestaurantHallDecorationsFilter : GenericFilter
    {
        /// <param name="id">When set, only the record with this key.</param>
        public RestaurantHallDecorationsFilter(long? id = null, bool isExport = false, bool fillServers = false)
            : base(isExport, fillServers)
        {
            ID = id;
        }

        /// <summary>
        /// Only the decorations of this hall; null does not filter.
        /// </summary>
        public long? HallId { get; set; }
    }
}
