using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Common.BindingConverter
{
    /// <summary>
    /// Shows an element when the bound bool is true (or, when built with <c>inverse</c> true,
    /// when it is false) and collapses it otherwise.
    /// </summary>
    public class BindConvBoolToVisibility : IValueConverter
    {
        private readonly bool _inverse;

        public BindConvBoolToVisibility(bool inverse = false)
        {
            _inverse = inverse;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool flag = value is bool b && b;
            return flag != _inverse ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool visible = value is Visibility v && v == Visibility.Visible;
            return visible != _inverse;
        }
    }
}
