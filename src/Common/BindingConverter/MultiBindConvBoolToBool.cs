using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace Common.BindingConverter
{
    /// <summary>
    /// Joins several bound bools into one: true when any of them is true (when built with
    /// <c>all</c> true, only when every one is), the result turned round when built with
    /// <c>inverse</c> true.
    /// </summary>
    public class MultiBindConvBoolToBool : IMultiValueConverter
    {
        private readonly bool _inverse;
        private readonly bool _all;

        public MultiBindConvBoolToBool(bool inverse, bool all)
        {
            _inverse = inverse;
            _all = all;
        }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            return Join(values, _inverse, _all);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return targetTypes.Select(t => DependencyProperty.UnsetValue).ToArray();
        }

        internal static bool Join(object[] values, bool inverse, bool all)
        {
            bool[] flags = (values ?? new object[0]).Select(v => v is bool b && b).ToArray();
            bool result = all ? flags.All(f => f) : flags.Any(f => f);
            return result != inverse;
        }
    }
}
