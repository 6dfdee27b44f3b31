namespace Common.Model
{
    /// <summary>
    /// A self-order totem of the restaurant, tied to a cash barrier.
    /// </summary>
    public class RestaurantTotemDeviceModel : Models
    {
        public string DeviceCode { get; set; }

        public string HardwareId { get; set; }

        public string Description { get; set; }

        public bool Enabled { get; set; }

        /// <summary>
        /// The cash barrier the totem's orders go to; null for none.
        /// </summary>
        public long? CashBarrierId { get; set; }

        /// <summary>
        /// Whether the guest may choose to pay at the till.
        /// </summary>
        public bool AllowPayAtTill { get; set; }

        /// <summary>
        /// The name of the cash barrier, filled by the server for the list.
        /// </summary>
        public string _CashBarrierName { get; set; }
    }
}
