using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using VisualApplicationFramework.Controls.CustomControl;
using Xceed.Wpf.Toolkit;

namespace VisualApplicationFramework
{
    public static partial class CiD
    {
        #region Pickers

        /// <summary>
        /// Adds a colour picker under a caption; <paramref name="defaultColor"/> names the colour
        /// it starts on (a colour name or #hex), empty for none.
        /// </summary>
        public static ColorPicker AddColorPicker(this FrameworkElement parent, string text,
            ColorPickerDictionary colorPickerDictionary = default,
            string defaultColor = "",
            LabelDictionary labelDictionary = default)
        {
            ColorPicker colorPicker = new ColorPicker { MinWidth = 150 };
            if (!string.IsNullOrEmpty(defaultColor))
                colorPicker.SelectedColor = (Color)ColorConverter.ConvertFromString(defaultColor);
            addWithCaption(parent, text, labelDictionary, colorPicker);
            return colorPicker;
        }

        /// <summary>
        /// Adds a time span box under a caption.
        /// </summary>
        public static TimeSpanUpDown AddTimeSpanUpDown(this FrameworkElement parent, string text,
            LabelDictionary labelDictionary = default,
            TimeSpanUpDownDictionary timeSpanUpDownDictionary = default)
        {
            TimeSpanUpDown timeSpanUpDown = new TimeSpanUpDown { MinWidth = 150 };
            addWithCaption(parent, text, labelDictionary, timeSpanUpDown);
            return timeSpanUpDown;
        }

        /// <summary>
        /// Adds an IP address box under a caption.
        /// </summary>
        public static IpTextBox AddIpTextBox(this FrameworkElement parent, string text,
            LabelDictionary labelDictionary = default)
        {
            IpTextBox ipTextBox = new IpTextBox { MinWidth = 150 };
            addWithCaption(parent, text, labelDictionary, ipTextBox);
            return ipTextBox;
        }

        /// <summary>
        /// Adds a number box under a caption and hands back both, so the page can change the
        /// caption's text later.
        /// </summary>
        public static (DoubleUpDown, Label) AddDoubleUpDownOutLabel(this FrameworkElement parent, string text,
            LabelDictionary labelDictionary = default)
        {
            DoubleUpDown doubleUpDown = new DoubleUpDown { MinWidth = 150 };
            StackPanel field = new StackPanel { Margin = new Thickness(3) };
            Label caption = AddLabel(field, text, labelDictionary);
            caption.Target = doubleUpDown;
            field.Children.Add(doubleUpDown);
            addToParent(parent, field);
            return (doubleUpDown, caption);
        }

        #endregion Pickers
    }
}
