namespace Common.Model.Filter
{
    public class RestaurantHallsFilter : GenericFilter
    {
        /// <param name="hall">Null or empty does not filter.</param>
        /// <param name="id">When set, only the record with this key.</param>
        public RestaurantHallsFilter(string hall = "", long? id = null, bool isExport = false, bool fillServers = false)
            : base(isExport, fillServers)
        {
            Hall = hall;
            ID = id;
        }

        /// <summary>
        /// Null or empty does not filter.
        /// </summary>
        public string Hall { get; set; }

        /// <summary>
        /// Null does not filter.
        /// </summary>
        public bool? Enabled { get; set; }
    }
}
