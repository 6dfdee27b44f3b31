using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Common.Helper;
using StandardHelper.Enum;

namespace VisualApplicationFramework.Controls.CustomControl.CustomDateColums
{
    /// <summary>
    /// A column that shows and picks one value of a list (the KeyValue list of an enum from
    /// CiD.GetSourceEnum, or records): the row's property holds the value's selectedValuePath,
    /// the cell shows its displayMemberPath.
    /// </summary>
    public class DataGridComboBoxColumnCustom : DataGridComboBoxColumn, IColumnFilter, IDataGridColumnName
    {
        public delegate void OnSelectValueChangedEvent(object sender, SelectionChangedEventArgs e);

        /// <summary>
        /// The user picked another value in a cell's combo box; sender is the combo box.
        /// </summary>
        public event OnSelectValueChangedEvent OnSelectValueChanged;

        /// <param name="bindingPath">Property of the row that holds the picked value.</param>
        /// <param name="converter">Converts the row's value to the list's value and back; null for none.</param>
        /// <param name="minWidth">The narrowest the column gets; 0 for the grid's default.</param>
        public DataGridComboBoxColumnCustom(string bindingPath, string header, IEnumerable source, string displayMemberPath, string selectedValuePath, DataGridLength width,
            bool isReadOnly = true, IValueConverter converter = null, BindingMode mode = BindingMode.OneWay, int minWidth = 0,
            UpdateSourceTrigger updateSourceTrigger = UpdateSourceTrigger.Default)
        {
            Header = header;
            Width = width;
            IsReadOnly = isReadOnly;
            SortMemberPath = bindingPath;
            ItemsSource = source;
            DisplayMemberPath = displayMemberPath;
            SelectedValuePath = selectedValuePath;
            SelectedValueBinding = new Binding(bindingPath)
            {
                Mode = mode,
                UpdateSourceTrigger = updateSourceTrigger,
                Converter = converter,
            };
            if (minWidth > 0)
                MinWidth = minWidth;
        }

        /// <summary>
        /// A read-only column (as the first constructor makes it) with a filter box under its
        /// title.
        /// </summary>
        public DataGridComboBoxColumnCustom(string bindingPath, string header, IEnumerable source, string displayMemberPath, string selectedValuePath, DataGridLength width,
            DataGrid grid, Func<FilterOperator, string, Func<object, bool>> filter, Type enumType = null)
            : this(bindingPath, header, source, displayMemberPath, selectedValuePath, width, true, null, BindingMode.OneWay, 0, UpdateSourceTrigger.Default,
                grid, filter == null ? null : (Func<(FilterOperator, string, string), Func<object, bool>>)(t => filter(t.Item1, t.Item2)), enumType)
        {
        }

        protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
        {
            FrameworkElement element = base.GenerateEditingElement(cell, dataItem);
            if (element is ComboBox comboBox)
                comboBox.SelectionChanged += (sender, e) => OnSelectValueChanged?.Invoke(sender, e);
            return element;
        }

        /// <summary>
        /// The same column with a filter box under its title (see ColumnFilter); for a column of
        /// an enum, enumType lets the user type a name of the enum.
        /// </summary>
        public DataGridComboBoxColumnCustom(string bindingPath, string header, IEnumerable source, string displayMemberPath, string selectedValuePath, DataGridLength width,
            bool isReadOnly, IValueConverter converter, BindingMode mode, int minWidth, UpdateSourceTrigger updateSourceTrigger,
            DataGrid grid, Func<(FilterOperator, string, string), Func<object, bool>> filter, Type enumType = null)
            : this(bindingPath, header, source, displayMemberPath, selectedValuePath, width, isReadOnly, converter, mode, minWidth, updateSourceTrigger)
        {
            _filterBox = ColumnFilter.Attach(grid, this, filter, f => CurrentFilter = f, enumType);
        }

        /// <summary>
        /// The order wizard's form: the grid, the value filter and the enum first, then the
        /// column's settings.
        /// </summary>
        public DataGridComboBoxColumnCustom(string bindingPath, string header, IEnumerable source, string displayMemberPath, string selectedValuePath, DataGridLength width,
            DataGrid grid, FilterComboBoxValueFunction filter, Type enumType,
            bool isReadOnly, IValueConverter converter, BindingMode mode, int minWidth, UpdateSourceTrigger updateSourceTrigger)
            : this(bindingPath, header, source, displayMemberPath, selectedValuePath, width, isReadOnly, converter, mode, minWidth, updateSourceTrigger, grid, filter, enumType)
        {
        }

        /// <summary>
        /// The same with the filter given as a FilterComboBoxValueFunction: the value typed (for an
        /// enum column, a name of the enum gives its value) is the one value chosen; text that is
        /// no whole number lets no row pass.
        /// </summary>
        public DataGridComboBoxColumnCustom(string bindingPath, string header, IEnumerable source, string displayMemberPath, string selectedValuePath, DataGridLength width,
            bool isReadOnly, IValueConverter converter, BindingMode mode, int minWidth, UpdateSourceTrigger updateSourceTrigger,
            DataGrid grid, FilterComboBoxValueFunction filter, Type enumType = null)
            : this(bindingPath, header, source, displayMemberPath, selectedValuePath, width, isReadOnly, converter, mode, minWidth, updateSourceTrigger,
                grid, filter == null ? null : (Func<(FilterOperator, string, string), Func<object, bool>>)(t => filter(FilterValueListType.In, int.TryParse(t.Item2, out int value) ? new[] { value } : new int[0])), enumType)
        {
        }

        private TextBox _filterBox;

        /// <summary>
        /// The test of the filter box; null while it is empty (or the column has none).
        /// </summary>
        public Predicate<object> CurrentFilter { get; private set; }

        /// <summary>
        /// The place the page gives the column among its grid's editable columns; 0 for none.
        /// </summary>
        public int Order { get; set; }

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
