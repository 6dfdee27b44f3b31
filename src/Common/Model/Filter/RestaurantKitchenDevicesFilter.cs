namespace Common.Model.Filter
{
    public class RestaurantKitchenDevicesFilter : GenericFilter
    {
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
