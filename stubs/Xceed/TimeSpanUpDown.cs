// Stands in for Xceed.Wpf.Toolkit.TimeSpanUpDown of the Xceed WPF Toolkit (not served by NuGet for
// this target).

using System;
using System.Globalization;
using Xceed.Wpf.Toolkit.Primitives;

namespace Xceed.Wpf.Toolkit
{
    /// <summary>
    /// An up/down box for a time span that may be empty: Value is a TimeSpan?, typed as
    /// [d.]hh:mm[:ss]; the buttons move it by a minute.
    /// </summary>
    public class TimeSpanUpDown : UpDownBase<TimeSpan?>
    {
        private static readonly TimeSpan Step = TimeSpan.FromMinutes(1);

        /// <summary>
        /// The lowest span the buttons step down to; null for none.
        /// </summary>
        public TimeSpan? Minimum { get; set; }

        protected override void OnIncrement()
        {
            Value = Value.GetValueOrDefault() + Step;
        }

        protected override void OnDecrement()
        {
            TimeSpan lower = Value.GetValueOrDefault() - Step;
            Value = Minimum.HasValue && lower < Minimum.Value ? Minimum.Value : lower;
        }

        protected override bool TryConvertTextToValue(string text, out TimeSpan? value)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                value = null;
                return true;
            }

            if (TimeSpan.TryParse(text, CultureInfo.CurrentCulture, out TimeSpan parsed))
            {
                value = parsed;
                return true;
            }

            value = null;
            return false;
        }

        protected override string ConvertValueToText()
        {
            return Value.HasValue ? Value.Value.ToString("c", CultureInfo.CurrentCulture) : string.Empty;
        }
    }
}
