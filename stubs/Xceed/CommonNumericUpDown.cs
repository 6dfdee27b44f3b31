// Stands in for Xceed.Wpf.Toolkit.CommonNumericUpDown<T> of the Xceed WPF Toolkit (not served by
// NuGet for this target): the numeric up/down box with Minimum, Maximum and Increment.

using System.Globalization;
using System.Numerics;
using Xceed.Wpf.Toolkit.Primitives;

namespace Xceed.Wpf.Toolkit
{
    /// <summary>
    /// An up/down box for a number that may be empty (null). The buttons step Value by Increment
    /// (an empty Value counts as 0) and keep it between Minimum and Maximum; a typed value outside
    /// them is brought back into the range when the user leaves the box. Text is read and shown in
    /// the current culture.
    /// </summary>
    public abstract class CommonNumericUpDown<T> : UpDownBase<T?> where T : struct, INumber<T>, IMinMaxValue<T>
    {
        #region Constructors

        protected CommonNumericUpDown()
        {
            Increment = T.One;
            Minimum = T.MinValue;
            Maximum = T.MaxValue;
        }

        #endregion Constructors

        #region Properties

        public T? Increment { get; set; }

        public T? Minimum { get; set; }

        public T? Maximum { get; set; }

        /// <summary>
        /// How Value is shown (a .NET number format such as "C2"); empty shows it as it is.
        /// </summary>
        public string FormatString { get; set; }

        #endregion Properties

        #region UpDownBase override

        protected override void OnIncrement()
        {
            Value = clip((Value ?? T.Zero) + (Increment ?? T.Zero));
        }

        protected override void OnDecrement()
        {
            Value = clip((Value ?? T.Zero) - (Increment ?? T.Zero));
        }

        protected override bool TryConvertTextToValue(string text, out T? value)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                value = null;
                return true;
            }

            // The currency symbol is let through, so a value shown with a "C" format reads back.
            bool done = T.TryParse(text, NumberStyles.Number | NumberStyles.AllowCurrencySymbol, CultureInfo.CurrentCulture, out T number);
            value = number;
            return done;
        }

        protected override string ConvertValueToText()
        {
            // G15 hides the binary rounding of stepped decimals (0.11 rather than 0.11000000000000001).
            return Value?.ToString(string.IsNullOrEmpty(FormatString) ? "G15" : FormatString, CultureInfo.CurrentCulture) ?? "";
        }

        protected override void OnTextCommitted()
        {
            if (Value.HasValue)
                Value = clip(Value.Value);
        }

        #endregion UpDownBase override

        #region Private

        private T clip(T value)
        {
            if (Minimum.HasValue && value < Minimum.Value)
                return Minimum.Value;
            if (Maximum.HasValue && value > Maximum.Value)
                return Maximum.Value;
            return value;
        }

        #endregion Private
    }
}
