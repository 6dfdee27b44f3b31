using Common.Enum;

namespace Common.Model.Filter
{
    /// <summary>
    /// Which items the item lists and the item picker ask for; a null or empty criterion does not
    /// filter.
    /// </summary>
    public class ViewItemFilter : GenericFilter
    {
        public ViewItemFilter(bool isExport = false, bool fillServers = false) : base(isExport, fillServers)
        {
        }

        public string ItemCode { get; set; }

        public string Barcode { get; set; }

        public string Description { get; set; }

        public string Brand { get; set; }

        /// <summary>
        /// The scale (PLU) code.
        /// </summary>
        public int? Plu { get; set; }

        public long? PriceGroupId { get; set; }

        public long? WarehouseId { get; set; }

        public bool? Trasmitted { get; set; }

        public bool? WithStock { get; set; }

        public bool? MRP { get; set; }

        public bool? InPromo { get; set; }

        public ItemsType? ItemType { get; set; }

        public ItemsState? State { get; set; }

        public StandardHelper.Enum.SellType? SellType { get; set; }

        public UMs? UM { get; set; }

        public long? Category { get; set; }

        public long? SubCategory { get; set; }

        public long? Department { get; set; }

        public long? VatId { get; set; }

        public long? SupplierId { get; set; }

        public bool? PriceVariation { get; set; }

        public bool? PromoVariation { get; set; }

        /// <summary>
        /// The supplier's code of the item.
        /// </summary>
        public string SuppRef { get; set; }

        public int? Family { get; set; }

        public long? Balance { get; set; }

        public long? CashCategory { get; set; }

        public long? MenuCategory { get; set; }

        public long? MenuSubCategory { get; set; }
    }
}
