namespace VisualApplicationFramework.Controls.CustomControl.CustomDateColums
{
    /// <summary>
    /// A grid column that tells which property of the rows it shows, so a handler of the grid can
    /// tell the columns apart (e.g. a double click on the price column).
    /// </summary>
    public interface IDataGridColumnName
    {
        /// <summary>
        /// The binding path of the column.
        /// </summary>
        string Name { get; }
    }
}
