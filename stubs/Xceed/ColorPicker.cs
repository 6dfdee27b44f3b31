// Stands in for Xceed.Wpf.Toolkit.ColorPicker of the Xceed WPF Toolkit (not served by NuGet for
// this target).

using System.Reflection;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Xceed.Wpf.Toolkit
{
    /// <summary>
    /// Picks a colour that may be empty: a drop-down of the named WPF colours, each shown as a
    /// swatch with its name. SelectedColor is the colour picked (null for none).
    /// </summary>
    public class ColorPicker : ComboBox
    {
        public static readonly DependencyProperty SelectedColorProperty = DependencyProperty.Register(
            nameof(SelectedColor), typeof(Color?), typeof(ColorPicker),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, onSelectedColorChanged));

        private bool _updating;

        public ColorPicker()
        {
            foreach (PropertyInfo property in typeof(Colors).GetProperties(BindingFlags.Public | BindingFlags.Static))
            {
                Color color = (Color)property.GetValue(null);
                StackPanel swatch = new StackPanel { Orientation = Orientation.Horizontal, Tag = color };
                swatch.Children.Add(new Border { Width = 16, Height = 16, Margin = new Thickness(0, 0, 6, 0), Background = new SolidColorBrush(color), BorderBrush = Brushes.Gray, BorderThickness = new Thickness(1) });
                swatch.Children.Add(new TextBlock { Text = property.Name });
                Items.Add(swatch);
            }
            SelectionChanged += (sender, e) =>
            {
                if (_updating)
                    return;
                _updating = true;
                SelectedColor = (SelectedItem as FrameworkElement)?.Tag as Color?;
                _updating = false;
            };
        }

        public Color? SelectedColor
        {
            get { return (Color?)GetValue(SelectedColorProperty); }
            set { SetValue(SelectedColorProperty, value); }
        }

        private static void onSelectedColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ColorPicker picker = (ColorPicker)d;
            if (picker._updating)
                return;

            picker._updating = true;
            Color? color = (Color?)e.NewValue;
            picker.SelectedItem = color.HasValue
                ? picker.Items.Cast<FrameworkElement>().FirstOrDefault(f => (Color)f.Tag == color.Value)
                : null;
            picker._updating = false;
        }
    }
}
