using System.Windows;
using Xceed.Wpf.Toolkit;

namespace VisualApplicationFramework
{
    public static partial class CiD
    {
        /// <summary>
        /// Adds a box for a date with its time under a caption.
        /// </summary>
        public static DateTimePicker AddDateTimePicker(this FrameworkElement parent, string text)
        {
            DateTimePicker dateTimePicker = new DateTimePicker { MinWidth = 150 };
            addWithCaption(parent, text, default, dateTimePicker);
            return dateTimePicker;
        }
    }
}
