using System;
using System.Globalization;
using System.Windows.Data;

namespace Common.BindingConverter
{
    /// <summary>
    /// Shows an enum value (or its int) of the given enum type as the member's name, for read-only
    /// grid columns.
    /// </summary>
    public class BindConvEnumToText : IValueConverter
    {
        private readonly Type _enumType;

        public BindConvEnumToText(Type enumType)
        {
            _enumType = enumType;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value == null ? "" : System.Enum.GetName(_enumType, System.Enum.ToObject(_enumType, value)) ?? value.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is string text && System.Enum.TryParse(_enumType, text, out object member) ? member : null;
        }
    }
}
