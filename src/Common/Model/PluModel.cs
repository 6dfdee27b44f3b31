using Common.Enum;

namespace Common.Model
{
    /// <summary>
    /// A PLU of a scale: the key the scale sells an item under, and the item's price in the
    /// scale's price group.
    /// </summary>
    public class PluModel : Models
    {
        public PluType PluType { get; set; }

        public int PLU { get; set; }

        public long BalanceID { get; set; }

        /// <summary>
        /// The scale, when the server sends it with the PLU.
        /// </summary>
        public BalanceModel Balance { get; set; }

        /// <summary>
        /// The scale's family of the PLU, 0 to 9; null for none.
        /// </summary>
        public int? Family { get; set; }

        /// <summary>
        /// The item the PLU belongs to.
        /// </summary>
        public long? ItemID { get; set; }

        public string ItemCode { get; set; }

        public string ItemDescription { get; set; }

        public bool VariablePrice { get; set; }

        public double Price { get; set; }
    }
}
