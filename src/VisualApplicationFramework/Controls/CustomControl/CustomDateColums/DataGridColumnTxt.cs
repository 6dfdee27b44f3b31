using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Common.Helper;
using StandardHelper.Enum;

namespace VisualApplicationFramework.Controls.CustomControl.CustomDateColums
{
    /// <summary>
    /// Text column bound to one property of the row.
    /// </summary>
    public class DataGridColumnTxt : DataGridTextColumn, IColumnFilter, IDataGridColumnName
    {
        /// <param name="bindingPath">Property of the row that the column shows; also the sort key.</param>
        /// <param name="header">Column title.</param>
        /// <param name="width">Column width.</param>
        /// <param name="isReadOnly">False lets the user edit the cell.</param>
        /// <param name="stringFormat">Format of the value (Binding.StringFormat); empty shows it as is.</param>
        /// <param name="bindingMode">Direction of the binding of a read-only column; an editable one binds both ways.</param>
        /// <param name="updateSourceTrigger">When an edited value goes back to the row.</param>
        /// <param name="maxLength">The most characters an edited cell takes; 0 for no limit.</param>
        /// <param name="converter">Converts the row's value to the text shown and back; null for none.</param>
        /// <param name="minWidth">The narrowest the column gets; 0 for the grid's default.</param>
        /// <param name="cellStyle">Style of the cells; null for the grid's.</param>
        /// <param name="headerStyle">Style of the column header; null for the grid's.</param>
        /// <param name="elementStyle">Style of the text shown; null for the default.</param>
        /// <param name="editingElementStyle">Style of the text box of an edited cell; null for the default.</param>
        public DataGridColumnTxt(string bindingPath, string header, DataGridLength width, bool isReadOnly = true, string stringFormat = "", BindingMode bindingMode = BindingMode.OneWay,
            UpdateSourceTrigger updateSourceTrigger = UpdateSourceTrigger.Default, int maxLength = 0, IValueConverter converter = null, double minWidth = 0,
            Style cellStyle = null, Style headerStyle = null, Style elementStyle = null, Style editingElementStyle = null)
        {
            Header = header;
            Width = width;
            IsReadOnly = isReadOnly;
            SortMemberPath = bindingPath;
            Binding = new Binding(bindingPath)
            {
                Mode = isReadOnly ? bindingMode : BindingMode.TwoWay,
                UpdateSourceTrigger = updateSourceTrigger,
                Converter = converter,
                StringFormat = string.IsNullOrEmpty(stringFormat) ? null : stringFormat,
            };

            if (minWidth > 0)
                MinWidth = minWidth;
            if (cellStyle != null)
                CellStyle = cellStyle;
            if (headerStyle != null)
                HeaderStyle = headerStyle;
            if (elementStyle != null)
                ElementStyle = elementStyle;
            if (maxLength > 0)
            {
                Style maxLengthStyle = new Style(typeof(TextBox), editingElementStyle);
                maxLengthStyle.Setters.Add(new Setter(TextBox.MaxLengthProperty, maxLength));
                editingElementStyle = maxLengthStyle;
            }
            if (editingElementStyle != null)
                EditingElementStyle = editingElementStyle;
        }

        /// <summary>
        /// A column with a filter box under its title (see ColumnFilter); filter turns what the
        /// user typed into the test of a row of grid.
        /// </summary>
        public DataGridColumnTxt(string bindingPath, string header, DataGridLength width, DataGrid grid, Func<(FilterOperator, string, string), Func<object, bool>> filter,
            bool isReadOnly = true, string stringFormat = "", BindingMode bindingMode = BindingMode.OneWay, UpdateSourceTrigger updateSourceTrigger = UpdateSourceTrigger.Default,
            IValueConverter converter = null)
            : this(bindingPath, header, width, isReadOnly, stringFormat, bindingMode, updateSourceTrigger, 0, converter)
        {
            _filterBox = ColumnFilter.Attach(grid, this, filter, f => CurrentFilter = f);
        }

        /// <summary>
        /// A number column with a filter box under its title: ">5", "<5" and "5" (or "=5") hand
        /// filterNumericFunc the kind of test and the number.
        /// </summary>
        public DataGridColumnTxt(string bindingPath, string header, DataGridLength width, DataGrid grid, FilterNumericFunction filterNumericFunc,
            bool isReadOnly = true, string stringFormat = "", BindingMode bindingMode = BindingMode.OneWay, UpdateSourceTrigger updateSourceTrigger = UpdateSourceTrigger.Default,
            IValueConverter converter = null)
            : this(bindingPath, header, width, grid, f => numericTest(filterNumericFunc, f), isReadOnly, stringFormat, bindingMode, updateSourceTrigger, converter)
        {
        }

        private static Func<object, bool> numericTest(FilterNumericFunction filterNumericFunc, (FilterOperator Operator, string Text, string To) filter)
        {
            FilterNumericType type = filter.Operator == FilterOperator.Greater ? FilterNumericType.Greater
                : filter.Operator == FilterOperator.Less ? FilterNumericType.Less
                : FilterNumericType.Equal;
            Predicate<object> test = filterNumericFunc(type, filter.Text);
            return test == null ? null : new Func<object, bool>(test);
        }

        private TextBox _filterBox;

        /// <summary>
        /// The test of the filter box; null while it is empty (or the column has none).
        /// </summary>
        public Predicate<object> CurrentFilter { get; private set; }

        public void ClearFilter()
        {
            if (_filterBox != null)
                _filterBox.Text = string.Empty;
            CurrentFilter = null;
        }

        /// <summary>
        /// The binding path of the column.
        /// </summary>
        public string Name => SortMemberPath;
    }
}
