namespace Common.Model.Filter
{
    public class RestaurantTotemDevicesFilter : GenericFilter
    {
        /// <param name="deviceCode">Null or empty does not filter.</param>
        /// <param name="id">When set, only the record with this key.</param>
        public RestaurantTotemDevicesFilter(string deviceCode, long? id, bool isExport, bool fillServers)
            : base(isExport, fillServers)
        {
            DeviceCode = deviceCode;
            ID = id;
        }

        /// <summary>
        /// Null or empty does not filter.
        /// </summary>
        public string DeviceCode { get; set; }

        /// <summary>
        /// Null or empty does not filter.
        /// </summary>
        public string HardwareId { get; set; }

        /// <summary>
        /// Null does not filter.
        /// </summary>
        public bool? Enabled { get; set; }
    }
}
