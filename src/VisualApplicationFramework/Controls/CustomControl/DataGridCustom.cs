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
    }
}
