using System;

namespace Common.Model
{
    /// <summary>
    /// A serving format of restaurant items (e.g. small, large) within a format group, with the rule that derives its price from the item's default price.
    /// </summary>
    public class RestaurantFormatModel : Models
    {
        public long? GroupId { get; set; }

        public string GroupName { get; set; }

        public string Format { get; set; }

        public int SortOrder { get; set; }

        public double PriceMultiplier { get; set; }

        public double PriceAdd { get; set; }

        /// <summary>
        /// What the extras' prices are multiplied by in this format.
        /// </summary>
        public double ExtrasMultiplier { get; set; }

        /// <summary>
        /// The step the derived price is rounded to.
        /// </summary>
        public double RoundingStep { get; set; }

        /// <summary>
        /// What the stock drawn is multiplied by in this format.
        /// </summary>
        public double StockMultiplier { get; set; }

        /// <summary>
        /// The group's default format, whose price is the item's default price.
        /// </summary>
        public bool IsDefault { get; set; }

        public bool Enabled { get; set; }

        /// <summary>
        /// The price rule as the grid shows it: the multiplier and the amount added.
        /// </summary>
        public string _RuleText => $"x{PriceMultiplier} {(PriceAdd < 0 ? "-" : "+")} {Math.Abs(PriceAdd)}";
    }
}
