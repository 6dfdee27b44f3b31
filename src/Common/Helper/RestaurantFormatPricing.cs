using System;
using Common.Model;

namespace Common.Helper
{
    /// <summary>
    /// The price a restaurant format gives a dish from its default price.
    /// </summary>
    public static class RestaurantFormatPricing
    {
        /// <summary>
        /// defaultPrice × PriceMultiplier + PriceAdd, rounded to the nearest RoundingStep when the
        /// format has one (a step of 0.5 turns 7.3 into 7.5); never below 0.
        /// </summary>
        public static double RuleOf(double defaultPrice, RestaurantFormatModel format)
        {
            double price = defaultPrice * format.PriceMultiplier + format.PriceAdd;
            if (format.RoundingStep > 0)
                price = Math.Round(price / format.RoundingStep, MidpointRounding.AwayFromZero) * format.RoundingStep;
            return Math.Max(0, Math.Round(price, 2));
        }
    }
}
