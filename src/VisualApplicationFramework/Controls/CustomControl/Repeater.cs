using Common.Model;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;

namespace VisualApplicationFramework.Controls.CustomControl
{
    /// <summary>
    /// A grid over a list the page already holds (no provider, no paging). Rows are ticked
    /// through the "Selected" check box column that the page adds, or picked as the grid's
    /// current row in single selection.
    /// </summary>
    public class Repeater<T> : UserControl where T : Models
    {
        #region Delegates

        /// <summary>
        /// Adds the columns to the repeater's grid.
        /// </summary>
        public delegate void InitColumnsBinding(DataGridCustom gridView);

        #endregion Delegates

        #region Events

        /// <summary>
        /// A double click on the grid; sender is the grid.
        /// </summary>
        public event MouseButtonEventHandler OnMouseDoubleClick;

        /// <summary>
        /// The grid's current row changed; sender is the grid.
        /// </summary>
        public event SelectionChangedEventHandler OnSelectionChanged;

        #endregion Events

        #region Members

        private readonly DataGridCustom _grid;
        private readonly bool _singleSelection;

        #endregion Members

        #region Constructors

        /// <param name="source">Rows shown.</param>
        /// <param name="methodInit">Adds the grid's columns.</param>
        /// <param name="singleSelection">True: the selection is the grid's current row; false: it
        /// is the rows ticked in the "Selected" column.</param>
        public Repeater(List<T> source, InitColumnsBinding methodInit, bool singleSelection = false)
        {
            _singleSelection = singleSelection;

            _grid = new DataGridCustom { CanUserAddRows = false };
            methodInit?.Invoke(_grid);
            _grid.ItemsSource = source;
            _grid.MouseDoubleClick += (sender, e) => OnMouseDoubleClick?.Invoke(_grid, e);
            _grid.SelectionChanged += (sender, e) => OnSelectionChanged?.Invoke(_grid, e);

            Content = _grid;
        }

        #endregion Constructors

        #region Public

        /// <summary>
        /// Shows source in place of the rows shown so far.
        /// </summary>
        public void Refresh(List<T> source)
        {
            _grid.ItemsSource = source;
        }

        /// <summary>
        /// In single selection the current row (an empty list if there is none); otherwise the
        /// ticked rows among those shown.
        /// </summary>
        public List<T> GetSelectedRow()
        {
            IEnumerable<T> rows = _grid.ItemsSource as IEnumerable<T> ?? Enumerable.Empty<T>();

            if (!_singleSelection)
                return rows.Where(w => w.Selected).ToList();

            T current = _grid.SelectedItem as T;
            return current == null ? new List<T>() : new List<T> { current };
        }

        #endregion Public
    }
}
