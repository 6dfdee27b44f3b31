namespace Common.Model
{
    /// <summary>
    /// One item's stock in a warehouse at a date, as the stock report exports it.
    /// </summary>
    public class ItemsStockModel
    {
        public string ItemCode { get; set; }

        public string Description { get; set; }

        public double Quantity { get; set; }

        public double UnitValue { get; set; }

        public double TotalValue { get; set; }
    }
}
