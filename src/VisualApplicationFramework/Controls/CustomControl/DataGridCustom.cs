using System.Linq;
using System.Windows.Controls;

namespace VisualApplicationFramework.Controls.CustomControl
{
    /// <summary>
    /// The grid of the framework: columns are added in code (nothing is generated from the
    /// rows), one row is selected at a time, and rows are neither added nor deleted by the grid
    /// itself.
    /// </summary>
    public class DataGridCustom : DataGrid
    {
        public DataGridCustom()
        {
            AutoGenerateColumns = false;
            CanUserAddRows = false;
            CanUserDeleteRows = false;
            SelectionMode = DataGridSelectionMode.Single;
            SelectionUnit = DataGridSelectionUnit.FullRow;
            HeadersVisibility = DataGridHeadersVisibility.Column;
        }

        /// <summary>
        /// Empties the filters of the columns and shows every row again.
        /// </summary>
        public void ClearFilter()
        {
            foreach (IColumnFilter column in Columns.OfType<IColumnFilter>())
                column.ClearFilter();

            CommitEdit(DataGridEditingUnit.Row, true);
            Items.Filter = null;
        }

        /// <summary>
        /// The column that shows the bindingPath property of the rows; false when there is none.
        /// </summary>
        public bool TryGetColumn(string bindingPath, out DataGridColumn column)
        {
            column = Columns.FirstOrDefault(f => (f as CustomDateColums.IDataGridColumnName)?.Name == bindingPath);
            return column != null;
        }

        /// <summary>
        /// Shows items in the grid (the rows the page edits).
        /// </summary>
        public void SetItemSource(System.Collections.IEnumerable items)
        {
            ItemsSource = items;
        }
    }
}
