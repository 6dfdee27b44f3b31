using System;
using System.Globalization;
using System.Windows.Data;

namespace Common.BindingConverter
{
    /// <summary>
    /// Shows a date as text in the first of the given formats and reads typed text back as a date
    /// in any of them (an empty text as null).
    /// </summary>
    public class BindConvTextToDatetime : IValueConverter
    {
        private readonly string[] _formats;

        public BindConvTextToDatetime(params string[] formats)
        {
            _formats = formats;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is DateTime date ? date.ToString(_formats[0], culture) : value?.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string text = (value as string)?.Trim();
            if (string.IsNullOrEmpty(text))
                return null;
            return DateTime.ParseExact(text, _formats, culture, DateTimeStyles.None);
        }
    }
}
