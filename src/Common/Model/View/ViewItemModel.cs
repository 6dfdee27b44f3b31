using System.Linq;
using Common.Enum;

namespace Common.Model.View
{
    /// <summary>
    /// An item as the item lists show it.
    /// </summary>
    public class ViewItemModel : Models
    {
        public ViewItemModel()
        {
        }

        /// <summary>
        /// The view of an item read in full: its price (the first of its price table, which the
        /// service fills for the price group asked for), its VAT and unit, and the costs of
        /// <paramref name="warehouseId"/> (the first warehouse's when it has none there).
        /// </summary>
        public ViewItemModel(ItemModel item, long? warehouseId, ItemVariantStockModel selectedVariant = null)
        {
            ID = item.ID;
            ItemType = item.ItemsType;
            ItemCode = item.ItemCode;
            Description = item.Description;
            VatCode = item.VatCode;
            VatValue = item.VatValue;
            UM = item.UM;
            State = item.ItemsState;
            SellType = item.SellType;
            Price = item.PriceTable?.FirstOrDefault()?.Price;
            ItemCostModel cost = item.ItemCost?.FirstOrDefault(c => c.Warehouse?.ID == warehouseId) ?? item.ItemCost?.FirstOrDefault();
            if (cost != null)
            {
                AvgCost = cost.AvgCost;
                LastCost = cost.LastCost;
                ListCost = cost.ListCost;
            }

            SelectedVariant = selectedVariant;
        }

        public double? VatValue { get; set; }

        public UMs UM { get; set; }

        public double? AvgCost { get; set; }

        /// <summary>
        /// The variant the user chose for the item; null for an item without variants.
        /// </summary>
        public ItemVariantStockModel SelectedVariant { get; set; }

        /// <summary>
        /// The price the item sells at now: the promotion's while one runs, else Price (0 if none).
        /// </summary>
        public double _currPrice => PricePromo ?? Price ?? 0;

        public ItemsType ItemType { get; set; }

        public string ItemCode { get; set; }

        public string Description { get; set; }

        public string VatCode { get; set; }

        /// <summary>
        /// The stock (of the warehouse the list asked for).
        /// </summary>
        public double Quantity { get; set; }

        /// <summary>
        /// The sell price (of the price group the list asked for).
        /// </summary>
        public double? Price { get; set; }

        /// <summary>
        /// True while a sell promotion runs on the item.
        /// </summary>
        public bool PromoSell { get; set; }

        public ItemsState State { get; set; }

        public StandardHelper.Enum.SellType SellType { get; set; }

        /// <summary>
        /// The price of the running sell promotion.
        /// </summary>
        public double? PricePromo { get; set; }

        public double CediCost { get; set; }

        public double LastCost { get; set; }

        public double ListCost { get; set; }

        /// <summary>
        /// The margin on the price as a fraction: 0.2 is 20%.
        /// </summary>
        public double MarginPerc { get; set; }

        public string Department { get; set; }

        public string Category { get; set; }

        public string MenuCategory { get; set; }
    }
}
