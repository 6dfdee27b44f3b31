using System.Windows.Controls;
using System.Windows.Data;

namespace VisualApplicationFramework.Controls.CustomControl.CustomDateColums
{
    /// <summary>
    /// Text column bound to one property of the row.
    /// </summary>
    public class DataGridColumnTxt : DataGridTextColumn
    {
        /// <param name="bindingPath">Property of the row that the column shows; also the sort key.</param>
        /// <param name="header">Column title.</param>
        /// <param name="width">Column width.</param>
        /// <param name="isReadOnly">False lets the user edit the cell.</param>
        /// <param name="stringFormat">Format of the value (Binding.StringFormat); empty shows it as is.</param>
        /// <param name="bindingMode">Direction of the binding; TwoWay for an editable cell.</param>
        public DataGridColumnTxt(string bindingPath, string header, DataGridLength width, bool isReadOnly = true, string stringFormat = "", BindingMode bindingMode = BindingMode.OneWay)
        {
            Header = header;
            Width = width;
            IsReadOnly = isReadOnly;
            SortMemberPath = bindingPath;
            Binding = new Binding(bindingPath)
            {
                Mode = bindingMode,
                StringFormat = string.IsNullOrEmpty(stringFormat) ? null : stringFormat,
            };
        }
    }
}
