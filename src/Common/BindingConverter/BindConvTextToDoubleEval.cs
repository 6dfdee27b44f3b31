using System;
using System.Data;
using System.Globalization;
using System.Windows.Data;

namespace Common.BindingConverter
{
    /// <summary>
    /// Reads a number typed in a cell, which may be a sum to work out (for example "3*2,5" or
    /// "10+4"), and gives its result; the number itself goes to the cell as it is.
    /// </summary>
    public class BindConvTextToDoubleEval : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string text = (value as string ?? value?.ToString())?.Trim();
            if (string.IsNullOrEmpty(text))
                return null;
            if (double.TryParse(text, NumberStyles.Any, culture, out double number))
                return number;
            // The expression is worked out with invariant numbers: the culture's decimal
            // separator becomes a dot.
            string expression = text.Replace(culture.NumberFormat.NumberDecimalSeparator, ".");
            return System.Convert.ToDouble(new DataTable().Compute(expression, null), CultureInfo.InvariantCulture);
        }
    }
}
