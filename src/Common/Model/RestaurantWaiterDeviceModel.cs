namespace Common.Model
{
    /// <summary>
    /// A waiter's handheld device of the restaurant.
    /// </summary>
    public class RestaurantWaiterDeviceModel : Models
    {
        public string DeviceCode { get; set; }

        public string HardwareId { get; set; }

        public string Description { get; set; }

        public bool Enabled { get; set; }

        /// <summary>
        /// The hall the device opens on; null for none.
        /// </summary>
        public long? DefaultHallId { get; set; }

        /// <summary>
        /// The name of the default hall, filled by the server for the list.
        /// </summary>
        public string _DefaultHallName { get; set; }
    }
}
