/*
 * Holds, for a bulk update of items, one value for each item field it can set, a subset of
 * ItemModel's fields, and every one of them can be null; deriving from Models it also carries the
 * base record fields.
 */
using Common.Enum;
using StandardHelper.Enum;

namespace Common.Model
{
    /// <summary>
    /// The values the bulk update writes into every item it is given; a null value leaves that
    /// field of the items as it is.
    /// </summary>
    public class ItemBulkUpdateModel : Models
    {
        public long? VatId { get; set; }

        public UMs? UM { get; set; }

        /// <summary>
        /// Pieces per pack as a whole number here, while ItemModel keeps it as a double.
        /// </summary>
        public int? PxC { get; set; }

        public string Brand { get; set; }

        public ItemsType? ItemsType { get; set; }

        public ItemsState? ItemsState { get; set; }

        public SellType? SellType { get; set; }

        public long? CategoryId { get; set; }

        public long? DepartmentId { get; set; }

        public long? CashCategoryId { get; set; }

        public int? CashCategoryOrder { get; set; }

        public ItemModel MainItem { get; set; }

        public bool? BlockedUpdate { get; set; }

        public bool? Trasmitted { get; set; }

        public double? Volume { get; set; }

        public double? Weight { get; set; }

        public double? Height { get; set; }

        public double? Length { get; set; }

        public double? Thickness { get; set; }

        /// <summary>
        /// Together with SMax and SMin below, the minimum and maximum stock planning that ItemModel
        /// keeps.
        /// </summary>
        public bool? MRP { get; set; }

        public double? SMax { get; set; }

        public double? SMin { get; set; }

        /// <summary>
        /// Only the first three of ItemModel's ten ingredient texts can be set this way.
        /// </summary>
        public string Ingredients1 { get; set; }

        public string Ingredients2 { get; set; }

        public string Ingredients3 { get; set; }

        public string CategoryItem { get; set; }

        public string CaliberItem { get; set; }

        public string OriginItem { get; set; }

        public int? ExpirationDays { get; set; }

        public Genders? Gender { get; set; }
    }
}
