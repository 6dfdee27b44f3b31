namespace Common.Model
{
    /// <summary>
    /// An item's stock in one warehouse as the accounts hold it, with its value.
    /// </summary>
    public class ItemValueStockModel : Models
    {
        public string WarehouseName { get; set; }

        public double Quantity { get; set; }

        public double Value { get; set; }
    }
}
