using System;
using Common.MessageDictionary;
using Common.Model;

namespace ReportManager.ReportModel
{
    /// <summary>
    /// One price label of an item list line: the item, its prices and unit of measure (as text),
    /// the scale and PLU it is weighed on, and the promotion figures (pieces to reach the
    /// discount, take/buy) of a discount label.
    /// </summary>
    public class ItemListLineReportModel
    {
        public ItemListLineReportModel(MessageDictonaryManager messageDictionary, ItemListLineModel line, string balance, string plu)
        {
            ItemCode = line.ItemCode;
            Description = line.Description;
            Barcode = line.Barcode;
            Price = line.Price;
            PricePromo = line.PricePromo;
            UM = messageDictionary.GetNameFromEnumValue("UMs", line.UmToInt.ToString());
            FromDatetime = line.FromDatetime;
            ToDatetime = line.ToDatetime;
            Balance = balance;
            Plu = plu;
        }

        public string ItemCode { get; set; }

        public string Description { get; set; }

        public string Barcode { get; set; }

        public double? Price { get; set; }

        public double? PricePromo { get; set; }

        /// <summary>
        /// The unit of measure, as text.
        /// </summary>
        public string UM { get; set; }

        public DateTime? FromDatetime { get; set; }

        public DateTime? ToDatetime { get; set; }

        /// <summary>
        /// The scale the item is weighed on; empty for an item sold by the piece.
        /// </summary>
        public string Balance { get; set; }

        public string Plu { get; set; }

        /// <summary>
        /// The pieces to buy for the discount; 0 for none.
        /// </summary>
        public int Quantity { get; set; }

        public int Take { get; set; }

        public int Buy { get; set; }
    }
}
