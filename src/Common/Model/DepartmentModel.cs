using Common.Enum;
using StandardHelper.Enum;

namespace Common.Model
{
    /// <summary>
    /// A department: the till's grouping of items, with how its items are sold and how their
    /// price is marked up over cost.
    /// </summary>
    public class DepartmentModel : Models
    {
        public string Department { get; set; }

        /// <summary>
        /// The department's number on the tills.
        /// </summary>
        public int DepartmentID { get; set; }

        public bool EnabledTicket { get; set; }

        public bool EnabledTicketDiscount { get; set; }

        public ItemsType? ItemsType { get; set; }

        public SellType? ItemSellType { get; set; }

        public CostEnhancement? CostEnhancement { get; set; }

        /// <summary>
        /// The markup's value, read as CostEnhancement says (a fixed cost or a percentage).
        /// </summary>
        public double? CostEnhancementParam { get; set; }

        /// <summary>
        /// Whether prices are shown without VAT.
        /// </summary>
        public bool ViewPriceHT { get; set; }
    }
}
