using System;

namespace Common.Model
{
    /// <summary>
    /// One item of an item list, with the prices and costs the list shows and sets for it.
    /// </summary>
    public class ItemListLineModel : Models
    {
        private string _itemCode;

        public ItemListLineModel()
        {
        }

        /// <param name="priceGroupId">The price group whose prices the line shows.</param>
        public ItemListLineModel(long? priceGroupId)
        {
            PriceGroupId = priceGroupId;
        }

        public long? PriceGroupId { get; set; }

        /// <summary>
        /// The item of the line; null while the typed code points at no item.
        /// </summary>
        public ItemModel Item { get; set; }

        /// <summary>
        /// The code of the line's item, or the code typed while the line has no item yet.
        /// </summary>
        public string ItemCode
        {
            get { return Item?.ItemCode ?? _itemCode; }
            set { _itemCode = value; }
        }

        public string Barcode { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// The unit of measure as its number, for the grid's enum column.
        /// </summary>
        public int UmToInt { get; set; }

        public double? Price { get; set; }

        public double? PricePromo { get; set; }

        public double AvgCost { get; set; }

        public double LastCost { get; set; }

        /// <summary>
        /// The mark-up of the price on the cost, in percent.
        /// </summary>
        public double MarkUpPerc { get; set; }

        /// <summary>
        /// The other name of MarkUpPerc.
        /// </summary>
        public double MarkUp
        {
            get { return MarkUpPerc; }
        }

        public DateTime? FromDatetime { get; set; }

        public DateTime? ToDatetime { get; set; }
    }
}
