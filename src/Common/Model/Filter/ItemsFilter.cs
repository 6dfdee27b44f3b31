namespace Common.Model.Filter
{
    /// <summary>
    /// Which items to read and which of their lists the server fills in; a null or empty
    /// criterion does not filter.
    /// </summary>
    public class ItemsFilter : GenericFilter
    {
        /// <param name="withAll">Every list of the item filled in (all the With* flags on), as the item wizard needs it.</param>
        public ItemsFilter(bool isExport = false, bool fillServers = false, bool withAll = false) : base(isExport, fillServers)
        {
            if (withAll)
            {
                WithPricingInfo = true;
                WithItemCost = true;
                WithBarcode = true;
                WithItemStock = true;
                WithItemValueStock = true;
                WithLotAndExp = true;
                WithPlu = true;
                WithSuppRef = true;
                WithSellPromo = true;
                WithSellPromoSpecial = true;
                WithSuppRefPromo = true;
                WithBillOfMaterials = true;
                WithImage = true;
            }
        }

        public string ItemCode { get; set; }

        public string Barcode { get; set; }

        /// <summary>
        /// True asks for the item with its descriptions.
        /// </summary>
        public bool Description { get; set; }

        /// <summary>
        /// Items with a reference of this supplier (with Reference: that reference of his).
        /// </summary>
        public long? SuppID { get; set; }

        /// <summary>
        /// Items with this supplier reference.
        /// </summary>
        public string Reference { get; set; }

        public bool? Trasmitted { get; set; }

        /// <summary>
        /// Only the default price group's prices.
        /// </summary>
        public bool OnlyDefault { get; set; }

        public bool WithPricingInfo { get; set; }

        public bool WithItemCost { get; set; }

        public bool WithBarcode { get; set; }

        public bool WithItemStock { get; set; }

        public bool WithItemValueStock { get; set; }

        public bool WithLotAndExp { get; set; }

        public bool WithPlu { get; set; }

        public bool WithSuppRef { get; set; }

        public bool WithSellPromo { get; set; }

        public bool WithSellPromoSpecial { get; set; }

        public bool WithSuppRefPromo { get; set; }

        public bool WithBillOfMaterials { get; set; }

        public bool WithImage { get; set; }

        /// <summary>
        /// Whether the item's maps to every slave server are read too.
        /// </summary>
        public bool LoadAllSlave { get; set; }

        public bool LoadImage { get; set; }

        public bool LoadFolderPicture { get; set; }

        /// <summary>
        /// With WithSellPromo, only the promotions running now.
        /// </summary>
        public bool OnlyActivePromo { get; set; }

        /// <summary>
        /// With WithSellPromo, only the promotions of these types; null for every type.
        /// </summary>
        public Common.Enum.PromoType[] PromoTypes { get; set; }

        /// <summary>
        /// The price group whose prices the items carry.
        /// </summary>
        public long? PriceGroupID { get; set; }
    }
}
