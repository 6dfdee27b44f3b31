/*
 * Formats a bound number as text with up to two decimals and a percent sign, and parses typed text
 * back into a double once the sign is dropped.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Common.BindingConverter
{
    /// <summary>
    /// A percentage kept as its number (22 for 22%): shown as "22%", read back from "22%" or "22".
    /// </summary>
    public class BindConvPercToDouble : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The 0.## format drops trailing zeros: 22.456 shows as 22.46%, and 22.0 as 22%.
            return value is IFormattable number ? number.ToString("0.##", culture) + "%" : value?.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string text = (value as string)?.Replace("%", "").Trim();
            if (string.IsNullOrEmpty(text))
                return null;
            // Text that is not a number makes double.Parse throw a FormatException.
            return double.Parse(text, NumberStyles.Any, culture);
        }
    }
}
