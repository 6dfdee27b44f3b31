using System;
using System.Globalization;
using System.Windows.Data;

namespace Common.BindingConverter
{
    /// <summary>
    /// Binds an enum field of a grid row to a combo box column whose items are KeyValue pairs
    /// (Value = the member's int value): the enum goes to the combo as its int, the chosen int
    /// comes back as the member of the enum (null when nothing is chosen).
    /// </summary>
    public class BindConvKeyValueCmb : IValueConverter
    {
        private readonly Type _enumType;

        public BindConvKeyValueCmb(Type enumType)
        {
            _enumType = enumType;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value == null ? null : (object)System.Convert.ToInt32(value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value == null ? null : System.Enum.ToObject(_enumType, System.Convert.ToInt32(value));
        }
    }
}
