// Stands in for Xceed.Wpf.Toolkit.DateTimePicker of the Xceed WPF Toolkit (not served by NuGet for
// this target).

using System;
using System.Globalization;
using Xceed.Wpf.Toolkit.Primitives;

namespace Xceed.Wpf.Toolkit
{
    /// <summary>
    /// A box for a date with its time that may be empty: Value is a DateTime?, shown and typed in
    /// the pattern Format picks (FormatString with Custom); the buttons move it by a day.
    /// </summary>
    public class DateTimePicker : UpDownBase<DateTime?>
    {
        private static readonly TimeSpan Step = TimeSpan.FromDays(1);

        public DateTimeFormat Format { get; set; } = DateTimeFormat.FullDateTime;

        /// <summary>
        /// The .NET pattern used with Format Custom.
        /// </summary>
        public string FormatString { get; set; }

        protected override void OnIncrement()
        {
            Value = (Value ?? DateTime.Now) + Step;
        }

        protected override void OnDecrement()
        {
            Value = (Value ?? DateTime.Now) - Step;
        }

        protected override bool TryConvertTextToValue(string text, out DateTime? value)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                value = null;
                return true;
            }

            string format = pattern();
            if (DateTime.TryParseExact(text.Trim(), format, CultureInfo.CurrentCulture, DateTimeStyles.None, out DateTime exact)
                || DateTime.TryParse(text.Trim(), CultureInfo.CurrentCulture, DateTimeStyles.None, out exact))
            {
                value = exact;
                return true;
            }

            value = null;
            return false;
        }

        protected override string ConvertValueToText()
        {
            return Value.HasValue ? Value.Value.ToString(pattern(), CultureInfo.CurrentCulture) : string.Empty;
        }

        private string pattern()
        {
            switch (Format)
            {
                case DateTimeFormat.Custom:
                    return string.IsNullOrEmpty(FormatString) ? "G" : FormatString;
                case DateTimeFormat.LongDate:
                    return "D";
                case DateTimeFormat.LongTime:
                    return "T";
                case DateTimeFormat.ShortDate:
                    return "d";
                case DateTimeFormat.ShortTime:
                    return "t";
                default:
                    return "F";
            }
        }
    }
}
