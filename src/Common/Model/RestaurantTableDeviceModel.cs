namespace Common.Model
{
    /// <summary>
    /// A device placed on a restaurant table, from which the guests order.
    /// </summary>
    public class RestaurantTableDeviceModel : Models
    {
        public string DeviceCode { get; set; }

        public string HardwareId { get; set; }

        public string Description { get; set; }

        public bool Enabled { get; set; }

        /// <summary>
        /// The table the device stands on.
        /// </summary>
        public long TableId { get; set; }

        public bool ShowPrices { get; set; }

        public string Pin { get; set; }

        /// <summary>
        /// The name of the table's hall, filled by the server for the list.
        /// </summary>
        public string _HallName { get; set; }

        /// <summary>
        /// The name of the table, filled by the server for the list.
        /// </summary>
        public string _TableName { get; set; }
    }
}
