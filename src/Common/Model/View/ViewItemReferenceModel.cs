using Common.Enum;

namespace Common.Model.View
{
    /// <summary>
    /// An item reference (a code that points at an item) as the lists show it.
    /// </summary>
    public class ViewItemReferenceModel : Models
    {
        public long? ItemId { get; set; }

        public ItemsType ItemType { get; set; }

        /// <summary>
        /// The supplier's code of the item.
        /// </summary>
        public string Reference { get; set; }

        public string ItemCode { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// The stock (of the warehouse the list asked for).
        /// </summary>
        public double? Quantity { get; set; }

        public double ListPrice { get; set; }

        /// <summary>
        /// The price of the last purchase from the supplier.
        /// </summary>
        public double LastPrice { get; set; }

        /// <summary>
        /// True while a buy promotion of the supplier runs on the item.
        /// </summary>
        public bool InPromoBuy { get; set; }

        public double PricePromoBuy { get; set; }

        /// <summary>
        /// The variant chosen for the item (variant items only); null otherwise.
        /// </summary>
        public ItemVariantStockModel SelectedVariant { get; set; }

        /// <summary>
        /// Takes the chosen variant and, when there is one, its stock.
        /// </summary>
        public void setItemVariantStock(ItemVariantStockModel variant)
        {
            SelectedVariant = variant;
            if (variant != null)
            {
                Quantity = variant.Quantity;
            }
        }

        #region Order lines (Wizard_Order)

        /// <summary>
        /// Pieces per package.
        /// </summary>
        public double PxC { get; set; }

        /// <summary>
        /// Packages per layer.
        /// </summary>
        public double CxS { get; set; }

        /// <summary>
        /// Layers per pallet.
        /// </summary>
        public double SxP { get; set; }

        public UMs UM { get; set; }

        public string Department { get; set; }

        /// <summary>
        /// The item's VAT rate as a fraction (0.22 is 22%); null when the item has none.
        /// </summary>
        public double? VatValue { get; set; }

        /// <summary>
        /// The item's sale price.
        /// </summary>
        public double Price { get; set; }

        /// <summary>
        /// True when the item is in a sale promotion, at SellPricePromo.
        /// </summary>
        public bool InPromoSell { get; set; }

        public double SellPricePromo { get; set; }

        #endregion Order lines (Wizard_Order)
    }
}
