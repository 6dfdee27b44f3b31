using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace VisualApplicationFramework.Controls.CustomControl.CustomDateColums
{
    /// <summary>
    /// A grid column that shows a colour the row holds as a hex string ("#RRGGBB") as a swatch.
    /// </summary>
    public class DataGridColumnColorPicker : DataGridTemplateColumn
    {
        /// <param name="bindingPath">The row's property that holds the colour.</param>
        /// <param name="header">The column's title.</param>
        /// <param name="width">The column's width.</param>
        /// <param name="isReadOnly">Whether the column is read-only.</param>
        /// <param name="visibility">Whether the column is shown.</param>
        /// <param name="minWidth">The column's smallest width; 0 for none.</param>
        public DataGridColumnColorPicker(string bindingPath, string header, DataGridLength width, bool isReadOnly, bool visibility, int minWidth = 0)
        {
            Header = header;
            Width = width;
            IsReadOnly = isReadOnly;
            Visibility = visibility ? Visibility.Visible : Visibility.Collapsed;
            if (minWidth > 0)
                MinWidth = minWidth;
            SortMemberPath = bindingPath;

            FrameworkElementFactory swatch = new FrameworkElementFactory(typeof(Border));
            swatch.SetValue(FrameworkElement.MarginProperty, new Thickness(2));
            swatch.SetValue(Border.BorderBrushProperty, Brushes.Gray);
            swatch.SetValue(Border.BorderThicknessProperty, new Thickness(1));
            swatch.SetBinding(Border.BackgroundProperty, new Binding(bindingPath) { Mode = BindingMode.OneWay, Converter = new HexToBrushConverter() });
            CellTemplate = new DataTemplate { VisualTree = swatch };
        }

        /// <summary>
        /// A hex colour string as a brush; no brush for an empty or unreadable string.
        /// </summary>
        private class HexToBrushConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                if (!(value is string hex) || hex.Length == 0)
                    return null;
                try
                {
                    return new SolidColorBrush((Color)ColorConverter.ConvertFromString(hex));
                }
                catch (FormatException)
                {
                    return null;
                }
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                return Binding.DoNothing;
            }
        }
    }
}
