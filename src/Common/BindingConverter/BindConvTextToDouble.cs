using System;
using System.Globalization;
using System.Windows.Data;

namespace Common.BindingConverter
{
    /// <summary>
    /// Shows a number as text in the given .NET format and reads the typed text back as a number
    /// (an empty text as null).
    /// </summary>
    public class BindConvTextToDouble : IValueConverter
    {
        private readonly string _format;

        public BindConvTextToDouble(string format)
        {
            _format = format;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is IFormattable number ? number.ToString(_format, culture) : value?.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string text = value as string;
            if (string.IsNullOrWhiteSpace(text))
                return null;
            return double.Parse(text, NumberStyles.Any, culture);
        }
    }
}
