using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using StandardHelper.Enum;

namespace VisualApplicationFramework.Controls.CustomControl.CustomDateColums
{
    /// <summary>
    /// Text column of the editable grids. Besides the binding (format, converter, direction,
    /// update trigger) it can carry a filter under its title when it is given its grid and a
    /// filter function: a text box for a text or number column, two date pickers (from, to) for a
    /// date column; the grid shows the rows that pass the filters of all its columns. In a
    /// number filter a leading "&gt;" or "&lt;" asks for greater or less values, and in a text
    /// filter a leading "=" for the exact text; otherwise a text is contained and a number equal.
    /// While a cell is edited its text box takes at most desiredCharNumber characters (0: no
    /// limit), raises OnTextChanged and OnLostFocus (sender: the text box) when its text changes and
    /// when it loses the focus, and opens on a
    /// right click the menu that builderContextMenu gives.
    /// </summary>
    public class DataGridTextColumnCustom : DataGridTextColumn, IColumnFilter, IDataGridColumnName
    {
        #region Delegates and events

        public delegate void OnLostFocusEvent(object sender, RoutedEventArgs e);

        /// <summary>
        /// The text box of an edited cell lost the focus; sender is the text box.
        /// </summary>
        public event OnLostFocusEvent OnLostFocus;

        /// <summary>
        /// The text of an edited cell changed; sender is the text box.
        /// </summary>
        public event EventHandler OnTextChanged;

        #endregion Delegates and events

        #region Members

        private readonly int _desiredCharNumber;
        private readonly BuilderContextMenu _builderContextMenu;
        private readonly DataGrid _grid;
        private readonly FilterFunction _filterFunction;
        private readonly FilterNumericFunction _filterNumericFunc;
        private readonly FilterDateFunction _filterDateFunc;
        private TextBox _filterBox;
        private DatePicker _filterFrom;
        private DatePicker _filterTo;

        #endregion Members

        #region Constructors

        /// <param name="bindingPath">Property of the row the column shows; also the sort key.</param>
        /// <param name="header">Column title.</param>
        /// <param name="width">Column width.</param>
        /// <param name="stringFormat">Format of the value (Binding.StringFormat); null or empty shows it as is.</param>
        /// <param name="isReadOnly">True shows the value only.</param>
        /// <param name="colBindMode">Direction of the binding.</param>
        /// <param name="updateSourceTrigger">When an edit reaches the row.</param>
        /// <param name="desiredCharNumber">Most characters an edited cell takes; 0 for no limit.</param>
        /// <param name="stringConv">Converter of the binding; may be null.</param>
        /// <param name="builderContextMenu">Gives the right-click menu of an edited cell; may be null.</param>
        /// <param name="columClass">The column's class among the grid's columns, kept in ColumClass.</param>
        /// <param name="customDataGrid">The grid the filter applies to; without it the column has no filter.</param>
        /// <param name="filterFunction">Filter of a text column.</param>
        /// <param name="filterNumericFunc">Filter of a number column.</param>
        /// <param name="filterDateFunc">Filter of a date column.</param>
        public DataGridTextColumnCustom(string bindingPath, string header, DataGridLength width,
            string stringFormat = "",
            bool isReadOnly = false,
            BindingMode colBindMode = BindingMode.TwoWay,
            UpdateSourceTrigger updateSourceTrigger = UpdateSourceTrigger.Default,
            int desiredCharNumber = 0,
            IValueConverter stringConv = null,
            BuilderContextMenu builderContextMenu = null,
            int columClass = 0,
            DataGrid customDataGrid = null,
            FilterFunction filterFunction = null,
            FilterNumericFunction filterNumericFunc = null,
            FilterDateFunction filterDateFunc = null)
        {
            _desiredCharNumber = desiredCharNumber;
            _builderContextMenu = builderContextMenu;
            _grid = customDataGrid;
            _filterFunction = filterFunction;
            _filterNumericFunc = filterNumericFunc;
            _filterDateFunc = filterDateFunc;
            ColumClass = columClass;

            Width = width;
            IsReadOnly = isReadOnly;
            SortMemberPath = bindingPath;
            Binding = new Binding(bindingPath)
            {
                Mode = colBindMode,
                UpdateSourceTrigger = updateSourceTrigger,
                StringFormat = string.IsNullOrEmpty(stringFormat) ? null : stringFormat,
                Converter = stringConv,
            };

            Header = createHeader(header);
        }

        /// <summary>
        /// The long form with one more filter slot, between the number and the date filters, as
        /// the document wizards write it; no caller fills that slot (a text column filters by
        /// text, number or date only).
        /// </summary>
        public DataGridTextColumnCustom(string bindingPath, string header, DataGridLength width, string stringFormat, bool isReadOnly, BindingMode colBindMode,
            UpdateSourceTrigger updateSourceTrigger, int desiredCharNumber, IValueConverter stringConv, BuilderContextMenu builderContextMenu, int columClass,
            DataGrid customDataGrid, FilterFunction filterFunction, FilterNumericFunction filterNumericFunc, FilterBoolFunction filterBoolFunc, FilterDateFunction filterDateFunc)
            : this(bindingPath, header, width, stringFormat, isReadOnly, colBindMode, updateSourceTrigger, desiredCharNumber, stringConv, builderContextMenu, columClass, customDataGrid, filterFunction, filterNumericFunc, filterDateFunc)
        {
        }

        /// <summary>
        /// The supplier wizard's form: the binding's direction as its named argument binding.
        /// </summary>
        public DataGridTextColumnCustom(string bindingPath, string header, DataGridLength width, BindingMode binding)
            : this(bindingPath, header, width, colBindMode: binding)
        {
        }

        /// <summary>
        /// A text column with its filter.
        /// </summary>
        public DataGridTextColumnCustom(string bindingPath, string header, DataGridLength width, DataGrid grid, FilterFunction filterFunction,
            string stringFormat = "", bool isReadOnly = false, BindingMode colBindMode = BindingMode.TwoWay, UpdateSourceTrigger updateSourceTrigger = UpdateSourceTrigger.Default,
            int desiredCharNumber = 0, IValueConverter stringConv = null, BuilderContextMenu builderContextMenu = null, int columClass = 0)
            : this(bindingPath, header, width, stringFormat, isReadOnly, colBindMode, updateSourceTrigger, desiredCharNumber, stringConv, builderContextMenu, columClass, grid, filterFunction, null, null)
        {
        }

        /// <summary>
        /// The purchase promotion wizard's form of a text column with its filter: the binding's
        /// direction as its named argument mode.
        /// </summary>
        public DataGridTextColumnCustom(string bindingPath, string header, DataGridLength width, DataGrid customDataGrid, FilterFunction filterFunction, BindingMode mode)
            : this(bindingPath, header, width, customDataGrid, filterFunction, colBindMode: mode)
        {
        }

        /// <summary>
        /// The same form for a number column, with its format.
        /// </summary>
        public DataGridTextColumnCustom(string bindingPath, string header, DataGridLength width, DataGrid customDataGrid, FilterNumericFunction filterNumericFunc, string stringFormat, BindingMode mode)
            : this(bindingPath, header, width, customDataGrid, filterNumericFunc, stringFormat, colBindMode: mode)
        {
        }

        /// <summary>
        /// A number column with its filter.
        /// </summary>
        public DataGridTextColumnCustom(string bindingPath, string header, DataGridLength width, DataGrid grid, FilterNumericFunction filterNumericFunc,
            string stringFormat = "", bool isReadOnly = false, BindingMode colBindMode = BindingMode.TwoWay, UpdateSourceTrigger updateSourceTrigger = UpdateSourceTrigger.Default,
            int desiredCharNumber = 0, IValueConverter stringConv = null, BuilderContextMenu builderContextMenu = null, int columClass = 0)
            : this(bindingPath, header, width, stringFormat, isReadOnly, colBindMode, updateSourceTrigger, desiredCharNumber, stringConv, builderContextMenu, columClass, grid, null, filterNumericFunc, null)
        {
        }

        /// <summary>
        /// A date column with its filter.
        /// </summary>
        public DataGridTextColumnCustom(string bindingPath, string header, DataGridLength width, DataGrid grid, FilterDateFunction filterDateFunc,
            string stringFormat = "", bool isReadOnly = false, BindingMode colBindMode = BindingMode.TwoWay, UpdateSourceTrigger updateSourceTrigger = UpdateSourceTrigger.Default,
            int desiredCharNumber = 0, IValueConverter stringConv = null, BuilderContextMenu builderContextMenu = null, int columClass = 0)
            : this(bindingPath, header, width, stringFormat, isReadOnly, colBindMode, updateSourceTrigger, desiredCharNumber, stringConv, builderContextMenu, columClass, grid, null, null, filterDateFunc)
        {
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// The class the page gave the column among its grid's columns.
        /// </summary>
        public int ColumClass { get; private set; }

        /// <summary>
        /// The test the column's filter makes of a row now; null while the filter is empty.
        /// </summary>
        public Predicate<object> CurrentFilter { get; private set; }

        /// <summary>
        /// The place the page gives the column among its grid's editable columns; 0 for none.
        /// </summary>
        public int Order { get; set; }

        /// <summary>
        /// The path of the row property the column shows.
        /// </summary>
        public string Name => SortMemberPath;

        #endregion Properties

        #region Public

        /// <summary>
        /// Empties the filter.
        /// </summary>
        public void ClearFilter()
        {
            if (_filterBox != null)
                _filterBox.Text = string.Empty;
            if (_filterFrom != null)
                _filterFrom.SelectedDate = null;
            if (_filterTo != null)
                _filterTo.SelectedDate = null;
            CurrentFilter = null;
        }

        #endregion Public

        #region DataGridTextColumn override

        protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
        {
            FrameworkElement element = base.GenerateEditingElement(cell, dataItem);
            if (element is TextBox textBox)
            {
                if (_desiredCharNumber > 0)
                    textBox.MaxLength = _desiredCharNumber;

                textBox.LostFocus -= editingLostFocus;
                textBox.LostFocus += editingLostFocus;
                textBox.TextChanged -= editingTextChanged;
                textBox.TextChanged += editingTextChanged;

                if (_builderContextMenu != null)
                {
                    ContextMenu menu = new ContextMenu();
                    foreach (MenuItem item in _builderContextMenu() ?? Enumerable.Empty<MenuItem>())
                        menu.Items.Add(item);
                    textBox.ContextMenu = menu;
                }
            }
            return element;
        }

        #endregion DataGridTextColumn override

        #region Private

        private void editingLostFocus(object sender, RoutedEventArgs e)
        {
            OnLostFocus?.Invoke(sender, e);
        }

        private void editingTextChanged(object sender, TextChangedEventArgs e)
        {
            OnTextChanged?.Invoke(sender, EventArgs.Empty);
        }

        /// <summary>
        /// The title alone, or, with a grid and a filter, the title above the filter's controls.
        /// </summary>
        private object createHeader(string header)
        {
            if (_grid == null || (_filterFunction == null && _filterNumericFunc == null && _filterDateFunc == null))
                return header;

            StackPanel panel = new StackPanel();
            panel.Children.Add(new TextBlock { Text = header });

            if (_filterDateFunc != null)
            {
                _filterFrom = new DatePicker();
                _filterTo = new DatePicker();
                _filterFrom.SelectedDateChanged += (sender, e) => filterChanged();
                _filterTo.SelectedDateChanged += (sender, e) => filterChanged();
                panel.Children.Add(_filterFrom);
                panel.Children.Add(_filterTo);
            }
            else
            {
                _filterBox = new TextBox();
                _filterBox.TextChanged += (sender, e) => filterChanged();
                panel.Children.Add(_filterBox);
            }
            return panel;
        }

        private void filterChanged()
        {
            CurrentFilter = buildFilter();
            applyGridFilter(_grid);
        }

        private Predicate<object> buildFilter()
        {
            if (_filterDateFunc != null)
            {
                DateTime? from = _filterFrom.SelectedDate;
                DateTime? to = _filterTo.SelectedDate;
                return from == null && to == null ? null : _filterDateFunc(FilterDateTimeType.Between, from, to);
            }

            string text = _filterBox.Text?.Trim();
            if (string.IsNullOrEmpty(text))
                return null;

            if (_filterNumericFunc != null)
            {
                switch (text[0])
                {
                    case '>':
                        return _filterNumericFunc(FilterNumericType.Greater, text.Substring(1).Trim());
                    case '<':
                        return _filterNumericFunc(FilterNumericType.Less, text.Substring(1).Trim());
                    case '=':
                        return _filterNumericFunc(FilterNumericType.Equal, text.Substring(1).Trim());
                    default:
                        return _filterNumericFunc(FilterNumericType.Equal, text);
                }
            }

            return text[0] == '='
                ? _filterFunction(FilterStringType.Equal, text.Substring(1).Trim())
                : _filterFunction(FilterStringType.Contains, text);
        }

        /// <summary>
        /// Highlights the column's cell of every row whose boolean property alertPath is true.
        /// </summary>
        public void SetAlert(string alertPath)
        {
            Style style = new Style(typeof(DataGridCell), CellStyle);
            DataTrigger trigger = new DataTrigger { Binding = new Binding(alertPath), Value = true };
            trigger.Setters.Add(new Setter(Control.BackgroundProperty, System.Windows.Media.Brushes.LightCoral));
            style.Triggers.Add(trigger);
            CellStyle = style;
        }

        /// <summary>
        /// Shows the rows of grid that pass the filters of all its filtering columns.
        /// </summary>
        private static void applyGridFilter(DataGrid grid)
        {
            Predicate<object>[] tests = grid.Columns.OfType<IColumnFilter>()
                .Select(s => s.CurrentFilter)
                .Where(w => w != null)
                .ToArray();

            // The view cannot change its filter while a row is being edited.
            grid.CommitEdit(DataGridEditingUnit.Row, true);
            grid.Items.Filter = tests.Length == 0 ? null : row => tests.All(test => test(row));
        }

        #endregion Private
    }
}
