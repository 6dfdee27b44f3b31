using System;
using System.Collections.Generic;
using System.Globalization;
using Common.Enum;

namespace Common.Model
{
    /// <summary>
    /// A promotion: a sale promotion to customers (its discount, take-and-buy, extra point,
    /// trigger and last-call lines, the customers it is for and the hours it holds) or a purchase
    /// promotion of a supplier (its discount lines), valid from one day to another.
    /// </summary>
    public class SellPromoModel : Models
    {
        public SellPromoModel()
        {
        }

        /// <summary>
        /// A new promotion of the given kind.
        /// </summary>
        public SellPromoModel(PromoType promoType)
        {
            PromoType = promoType;
        }

        public PromoType PromoType { get; set; }

        public string SellPromoCode { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// The supplier of a purchase promotion; 0 for none.
        /// </summary>
        public long SupplierId { get; set; }

        public DateTime? FromDatetime { get; set; }

        public DateTime? ToDatetime { get; set; }

        public bool Confirmed { get; set; }

        /// <summary>
        /// True while the promotion is in force.
        /// </summary>
        public bool Active { get; set; }

        /// <summary>
        /// True once the promotion is past its last day.
        /// </summary>
        public bool Expired { get; set; }

        #region Customers it is for (sale promotions)

        /// <summary>
        /// True: only the customers with a loyalty card.
        /// </summary>
        public bool OnlyFidelity { get; set; }

        public int? FromAge { get; set; }

        public int? ToAge { get; set; }

        public Genders? Gender { get; set; }

        /// <summary>
        /// Gender as the int value its combo box binds to.
        /// </summary>
        public int? _GenderInt
        {
            get { return (int?)Gender; }
            set { Gender = (Genders?)value; }
        }

        /// <summary>
        /// The points a loyalty card must hold.
        /// </summary>
        public int? MinPoint { get; set; }

        /// <summary>
        /// The hours of the day the promotion holds, as typed: intervals "hh:mm-hh:mm" separated
        /// by ";" (e.g. "08:00-12:30;15:00-19:00"); empty for the whole day.
        /// </summary>
        public string ValidityPeriods { get; set; }

        /// <summary>
        /// The well-formed intervals of ValidityPeriods (from before to); the malformed ones are
        /// left out.
        /// </summary>
        public (TimeSpan From, TimeSpan To)[] ValidityPeriodsInterval
        {
            get
            {
                List<(TimeSpan From, TimeSpan To)> intervals = new List<(TimeSpan From, TimeSpan To)>();
                foreach (string period in (ValidityPeriods ?? string.Empty).Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
                {
                    string[] bounds = period.Split('-', StringSplitOptions.TrimEntries);
                    if (bounds.Length == 2
                        && TimeSpan.TryParseExact(bounds[0], @"hh\:mm", CultureInfo.InvariantCulture, out TimeSpan from)
                        && TimeSpan.TryParseExact(bounds[1], @"hh\:mm", CultureInfo.InvariantCulture, out TimeSpan to)
                        && from < to)
                        intervals.Add((from, to));
                }
                return intervals.ToArray();
            }
        }

        #endregion Customers it is for (sale promotions)

        #region Lines

        public SellPromoDiscountModel[] SellPromoDiscountModel { get; set; } = new SellPromoDiscountModel[0];

        public SellPromoTakeBuyModel[] SellPromoTakeBuyModel { get; set; } = new SellPromoTakeBuyModel[0];

        public SellPromoExtraPointModel[] SellPromoExtraPointModel { get; set; } = new SellPromoExtraPointModel[0];

        public SellPromoTriggerModel[] SellPromoTriggerModel { get; set; } = new SellPromoTriggerModel[0];

        public SellPromoLastCallModel[] SellPromoLastCallModel { get; set; } = new SellPromoLastCallModel[0];

        /// <summary>
        /// How many discount lines the promotion has (filled by the server in lists without lines).
        /// </summary>
        public int DiscountCount { get; set; }

        public int TakeBuyCount { get; set; }

        public int ExtraPointCount { get; set; }

        public int TriggerCount { get; set; }

        public int LastCallCount { get; set; }

        #endregion Lines
    }
}
