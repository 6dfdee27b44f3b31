using System.Windows;
using Xceed.Wpf.Toolkit;

namespace VisualApplicationFramework
{
    public static partial class CiD
    {
        /// <summary>
        /// Keys of the looks of a check combo box; every key is the plain look.
        /// </summary>
        public enum CheckComboBoxDictionary
        {
            PageAccounting = 0,
        }

        /// <summary>
        /// Adds a check combo box (several items can be ticked) with its caption.
        /// </summary>
        public static CheckComboBox AddCheckComboBox(this FrameworkElement parent, string text, LabelDictionary labelDictionary, CheckComboBoxDictionary checkComboBoxDictionary)
        {
            CheckComboBox checkComboBox = new CheckComboBox { MinWidth = 150 };
            addWithCaption(parent, text, labelDictionary, checkComboBox);
            return checkComboBox;
        }
    }
}
