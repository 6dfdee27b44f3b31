namespace Common.Model
{
    /// <summary>
    /// A kitchen display device of the restaurant, tied to a kitchen station (a printer).
    /// </summary>
    public class RestaurantKitchenDeviceModel : Models
    {
        public string DeviceCode { get; set; }

        public string HardwareId { get; set; }

        public string Description { get; set; }

        public bool Enabled { get; set; }

        /// <summary>
        /// The kitchen station (restaurant printer) whose orders the device shows; null for none.
        /// </summary>
        public long? PrinterId { get; set; }

        /// <summary>
        /// The name of the kitchen station, filled by the server for the list.
        /// </summary>
        public string _PrinterName { get; set; }
    }
}
