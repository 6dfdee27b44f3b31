using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace Common.BindingConverter
{
    /// <summary>
    /// Shows an element when any of the bound bools is true (when built with <c>all</c> true,
    /// only when every one is), the rule turned round when built with <c>inverse</c> true;
    /// otherwise the element is collapsed.
    /// </summary>
    public class MultiBindConvBoolToVisibility : IMultiValueConverter
    {
        private readonly bool _inverse;
        private readonly bool _all;

        public MultiBindConvBoolToVisibility(bool inverse, bool all)
        {
            _inverse = inverse;
            _all = all;
        }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            return MultiBindConvBoolToBool.Join(values, _inverse, _all) ? Visibility.Visible : Visibility.Collapsed;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return targetTypes.Select(t => DependencyProperty.UnsetValue).ToArray();
        }
    }
}
