namespace Common.Model
{
    /// <summary>
    /// An item's costs in one warehouse.
    /// </summary>
    public class ItemCostModel : Models
    {
        public WarehouseModel Warehouse { get; set; }

        /// <summary>
        /// The warehouse's name, for the grid.
        /// </summary>
        public string _warehouseName
        {
            get { return Warehouse?.Warehouse; }
        }

        public double ListCost { get; set; }

        public double LastCost { get; set; }

        public double AvgCost { get; set; }
    }
}
