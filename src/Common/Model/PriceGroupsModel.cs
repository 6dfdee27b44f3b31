using Common.Enum;

namespace Common.Model
{
    public class PriceGroupsModel : Models
    {
        public string PriceGroup { get; set; }

        public bool Blocked { get; set; }

        public bool CanPromo { get; set; }

        public bool CanDiscount { get; set; }

        /// <summary>
        /// The largest discount, in percent, that a sale of this price group may take.
        /// </summary>
        public double MaxDiscountPercent { get; set; }

        public Currencies Currency { get; set; }

        /// <summary>
        /// The discount, in percent, of a fidelity card; null for none.
        /// </summary>
        public double? CardDiscountPercent { get; set; }
    }
}
