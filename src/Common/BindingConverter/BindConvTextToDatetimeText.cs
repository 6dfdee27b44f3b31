using System;
using System.Globalization;
using System.Windows.Data;

namespace Common.BindingConverter
{
    /// <summary>
    /// For a date kept as text: typed text is read as a date in any of the given formats and
    /// kept written in the first one (an empty text as null); the kept text is shown as it is.
    /// </summary>
    public class BindConvTextToDatetimeText : IValueConverter
    {
        private readonly string[] _formats;

        public BindConvTextToDatetimeText(params string[] formats)
        {
            _formats = formats;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string text = (value as string)?.Trim();
            if (string.IsNullOrEmpty(text))
                return null;
            return DateTime.ParseExact(text, _formats, culture, DateTimeStyles.None).ToString(_formats[0], culture);
        }
    }
}
