using System;

namespace Common.Model
{
    public class SellPromoChild : Models
    {
        /// <summary>
        /// The promotion the line belongs to.
        /// </summary>
        public long SellPromoID { get; set; }

        public string PromoCode { get; set; }

        public DateTime? FromDatetime { get; set; }

        public DateTime? ToDatetime { get; set; }

        public bool OnlyFidelity { get; set; }

        public bool Confirmed { get; set; }

        public bool Active { get; set; }

        public bool Expired { get; set; }
    }
}
