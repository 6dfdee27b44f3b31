using System.Windows;
using Common.Model;
using VisualApplicationFramework.Controls.CustomControl;
using VisualApplicationFramework.Controls.Virtualization;

namespace VisualApplicationFramework
{
    public static partial class CiD
    {
        #region Virtual combo box

        /// <summary>
        /// Adds under the caption text a combo box whose records come through provider, pageSize
        /// at a time (see VirtualComboBox); the text shown is their displayMemberPath property and
        /// SelectedValue their selectedValuePath property.
        /// </summary>
        public static VirtualComboBox<T> AddVirtualComboBox<T>(this FrameworkElement parent, string text, IItemsProvider<T> provider, int pageSize,
            string displayMemberPath, string selectedValuePath = "ID",
            LabelDictionary style = default,
            ComboboxDictionary comboboxDictionary = default) where T : Models
        {
            VirtualComboBox<T> comboBox = new VirtualComboBox<T>(provider, pageSize, displayMemberPath, selectedValuePath);
            applyStyle(comboBox, comboboxDictionary);
            addWithCaption(parent, text, style, comboBox);
            return comboBox;
        }

        #endregion Virtual combo box
    }
}
