using Common.Enum;

namespace Common.Model
{
    /// <summary>
    /// An item's price in one price group. The three margins are worked out by the item wizard
    /// for its grid and are not stored.
    /// </summary>
    public class PriceTableModel : Models
    {
        public long ItemId { get; set; }

        public long PriceGroupID { get; set; }

        public Currencies Currency { get; set; }

        /// <summary>
        /// Currency as its number, for the grid's combo box.
        /// </summary>
        public int CurrencyToInt
        {
            get { return (int)Currency; }
            set { Currency = (Currencies)value; }
        }

        public double Price { get; set; }

        public double RecommendedPrice { get; set; }

        public bool Blocked { get; set; }

        public double _marginAvg { get; set; }

        public double _marginLast { get; set; }

        public double _marginList { get; set; }
    }
}
