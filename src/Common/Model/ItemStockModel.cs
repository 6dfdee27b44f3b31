namespace Common.Model
{
    /// <summary>
    /// An item's stock in one warehouse.
    /// </summary>
    public class ItemStockModel : Models
    {
        public string WarehouseName { get; set; }

        public double Quantity { get; set; }
    }
}
