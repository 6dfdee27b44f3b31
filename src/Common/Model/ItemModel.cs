using System;
using Common.Enum;
using Common.Model.View;
using StandardHelper.Enum;

namespace Common.Model
{
    /// <summary>
    /// An item with everything the item wizard edits. The lists start empty, so a new item shows
    /// empty grids.
    /// </summary>
    public class ItemModel : Models
    {
        public ItemModel()
        {
        }

        /// <summary>
        /// The item a list row shows (its key, code, description, type and VAT code).
        /// </summary>
        public ItemModel(ViewItemModel item)
        {
            ID = item.ID;
            ItemCode = item.ItemCode;
            Description = item.Description;
            ItemsType = item.ItemType;
            VatCode = item.VatCode;
        }

        #region General

        public string ItemCode { get; set; }

        /// <summary>
        /// The numeration the item code was taken from; null for a code typed by hand.
        /// </summary>
        public long? NumerationID { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// The item's stock, filled when the filter asks WithItemStock.
        /// </summary>
        public double Stock { get; set; }

        public string ShortDescription { get; set; }

        public ItemsType ItemsType { get; set; }

        public ItemsState ItemsState { get; set; }

        public SellType SellType { get; set; }

        public long VatId { get; set; }

        public string VatCode { get; set; }

        /// <summary>
        /// The VAT rate as a fraction: 0.22 is 22%.
        /// </summary>
        public double VatValue { get; set; }

        public UMs UM { get; set; }

        /// <summary>
        /// Pieces per pack.
        /// </summary>
        public double PxC { get; set; }

        /// <summary>
        /// Packs per layer.
        /// </summary>
        public double CxS { get; set; }

        /// <summary>
        /// Layers per pallet.
        /// </summary>
        public double SxP { get; set; }

        public string Brand { get; set; }

        public long? DepartmentId { get; set; }

        /// <summary>
        /// The department's name (the import file names the department this way).
        /// </summary>
        public string Department { get; set; }

        public long? CategoryId { get; set; }

        /// <summary>
        /// The import key of the item's category (import file).
        /// </summary>
        public string CategoryAlias { get; set; }

        /// <summary>
        /// The name of the item's category (import file).
        /// </summary>
        public string CategoryNames { get; set; }

        public long? CashCategoryId { get; set; }

        public int? CashCategoryOrder { get; set; }

        public bool Promo { get; set; }

        /// <summary>
        /// The item this one is a version of; null for none.
        /// </summary>
        public ItemModel MainItem { get; set; }

        public long? Variant1 { get; set; }

        public long? Variant2 { get; set; }

        public CostEnhancement CostEnhancement { get; set; }

        /// <summary>
        /// The value the cost enhancement method works with (a cost or a percentage).
        /// </summary>
        public double? CostEnhancementParam { get; set; }

        /// <summary>
        /// The picture (the bytes of an image file); null for none.
        /// </summary>
        public byte[] Image { get; set; }

        #endregion General

        #region Restaurant

        public long? MenuCategoryId { get; set; }

        /// <summary>
        /// How many of the dish one cover may order through self-ordering; 0 for no limit.
        /// </summary>
        public int SelfOrderMaxPerCover { get; set; }

        /// <summary>
        /// Half and half allowed: null takes the menu category's choice.
        /// </summary>
        public bool? AllowHalf { get; set; }

        /// <summary>
        /// The item's own restaurant format group: null takes the menu category's, 0 uses no formats.
        /// </summary>
        public long? FormatGroupId { get; set; }

        /// <summary>
        /// The format group the item uses, its own or the one it takes from its menu category.
        /// </summary>
        public long? _FormatGroupId { get; set; }

        /// <summary>
        /// The price of the default price group, from which the formats' rules work out their prices.
        /// </summary>
        public double? DefaultPrice { get; set; }

        /// <summary>
        /// The price a scale printed on a bag of the item, when the item was read from a bag code.
        /// </summary>
        public double? tempPriceForBag { get; set; }

        public RestaurantItemFormatPriceModel[] FormatPrices { get; set; } = Array.Empty<RestaurantItemFormatPriceModel>();

        public RestaurantItemIngredientModel[] RestaurantIngredients { get; set; } = Array.Empty<RestaurantItemIngredientModel>();

        #endregion Restaurant

        #region Additional information

        public bool BlockedUpdate { get; set; }

        /// <summary>
        /// Whether the item has been sent to the tills since it last changed.
        /// </summary>
        public bool Trasmitted { get; set; }

        public double Volume { get; set; }

        public double Weight { get; set; }

        public double Height { get; set; }

        public double Length { get; set; }

        public double Thickness { get; set; }

        public Genders? Gender { get; set; }

        public string Ingredients1 { get; set; }

        public string Ingredients2 { get; set; }

        public string Ingredients3 { get; set; }

        public string Ingredients4 { get; set; }

        public string Ingredients5 { get; set; }

        public string Ingredients6 { get; set; }

        public string Ingredients7 { get; set; }

        public string Ingredients8 { get; set; }

        public string Ingredients9 { get; set; }

        public string Ingredients10 { get; set; }

        public string CategoryItem { get; set; }

        public string CaliberItem { get; set; }

        public string OriginItem { get; set; }

        public int? ExpirationDays { get; set; }

        /// <summary>
        /// The scale price list the item is sent to.
        /// </summary>
        public int BalanceList { get; set; }

        /// <summary>
        /// Whether the item is planned with minimum and maximum stock.
        /// </summary>
        public bool MRP { get; set; }

        public double SMax { get; set; }

        public double SMin { get; set; }

        #endregion Additional information

        #region Lists

        public BarcodeModel[] Barcodes { get; set; } = Array.Empty<BarcodeModel>();

        public PriceTableModel[] PriceTable { get; set; } = Array.Empty<PriceTableModel>();

        public ItemCostModel[] ItemCost { get; set; } = Array.Empty<ItemCostModel>();

        public SupplierReferenceModel[] SupplierReferences { get; set; } = Array.Empty<SupplierReferenceModel>();

        public ItemLotsAndExpirationModel[] ItemLotsAndExpiration { get; set; } = Array.Empty<ItemLotsAndExpirationModel>();

        public ItemStockModel[] ItemStocks { get; set; } = Array.Empty<ItemStockModel>();

        public ItemValueStockModel[] ItemValueStocks { get; set; } = Array.Empty<ItemValueStockModel>();

        public PluModel[] PluModels { get; set; } = Array.Empty<PluModel>();

        public BillOfMaterialModel[] BillOfMaterials { get; set; } = Array.Empty<BillOfMaterialModel>();

        public SellPromoDiscountModel[] SellPromoDiscountModel { get; set; } = Array.Empty<SellPromoDiscountModel>();

        public SellPromoTakeBuyModel[] SellPromoTakeBuyModel { get; set; } = Array.Empty<SellPromoTakeBuyModel>();

        public SellPromoExtraPointModel[] SellPromoExtraPointModel { get; set; } = Array.Empty<SellPromoExtraPointModel>();

        public SellPromoTriggerModel[] SellPromoTriggerModel { get; set; } = Array.Empty<SellPromoTriggerModel>();

        public SellPromoLastCallModel[] SellPromoLastCallModel { get; set; } = Array.Empty<SellPromoLastCallModel>();

        public BuyPromoModel[] BuyPromoModels { get; set; } = Array.Empty<BuyPromoModel>();

        #endregion Lists
    }
}
