namespace Common.Model
{
    public class WarehouseModel : Models
    {
        public string Warehouse { get; set; }

        /// <summary>
        /// The value of the stock held, worked out by the server; the client only shows it.
        /// </summary>
        public double Value { get; set; }

        public string CediCode { get; set; }

        /// <summary>
        /// The branch server the warehouse belongs to, or null for none.
        /// </summary>
        public long? ServerSlaveId { get; set; }
    }
}
