using System.Linq;
using System.Windows.Controls;
using Common.Model;

namespace VisualApplicationFramework.Controls.CustomControl
{
    /// <summary>
    /// The grid of the framework: columns are added in code (nothing is generated from the
    /// rows), one row is selected at a time, rows are not deleted by the grid itself, and the
    /// new-row line stays as WPF has it (a page switches it off where it wants none).
    /// </summary>
    public class DataGridCustom : DataGrid
    {
        public DataGridCustom()
        {
            AutoGenerateColumns = false;
            CanUserDeleteRows = false;
            SelectionMode = DataGridSelectionMode.Single;
            SelectionUnit = DataGridSelectionUnit.FullRow;
            HeadersVisibility = DataGridHeadersVisibility.Column;
        }

        /// <summary>
        /// A cell the user commits marks its row changed.
        /// </summary>
        protected override void OnCellEditEnding(DataGridCellEditEndingEventArgs e)
        {
            base.OnCellEditEnding(e);
            if (!e.Cancel && e.EditAction == DataGridEditAction.Commit && e.Row.Item is Models row)
                row.IsChanged = true;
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
