using System;
using System.Linq;
using System.Windows.Controls;
using Common.Helper;

namespace VisualApplicationFramework.Controls.CustomControl.CustomDateColums
{
    /// <summary>
    /// The filter box under a column's title, for the columns whose filter is a lambda over
    /// (operator, value, to). What the user types becomes: "&gt;5" greater, "&lt;5" less, "=abc"
    /// equal, "a..b" between, any other text contains; for a column of an enum, a name of the
    /// enum filters on its value. The grid shows the rows that pass the filters of all its
    /// filtering columns (IColumnFilter), whatever kind of column they are.
    /// </summary>
    public static class ColumnFilter
    {
        /// <summary>
        /// Puts the filter box under the column's title; every change hands the column its new
        /// test (null when the box is empty) through setFilter and filters the grid again.
        /// Returns the box.
        /// </summary>
        public static TextBox Attach(DataGrid grid, DataGridColumn column, Func<(FilterOperator, string, string), Func<object, bool>> filter,
            Action<Predicate<object>> setFilter, Type enumType = null)
        {
            StackPanel header = new StackPanel();
            header.Children.Add(new TextBlock { Text = column.Header as string });
            TextBox box = new TextBox();
            header.Children.Add(box);
            column.Header = header;

            box.TextChanged += (sender, e) =>
            {
                (FilterOperator, string, string)? parsed = Parse(box.Text, enumType);
                Func<object, bool> test = parsed == null || filter == null ? null : filter(parsed.Value);
                setFilter(test == null ? null : new Predicate<object>(test));
                Apply(grid);
            };
            return box;
        }

        /// <summary>
        /// Shows the rows of grid that pass the filters of all its filtering columns.
        /// </summary>
        public static void Apply(DataGrid grid)
        {
            if (grid == null)
                return;
            Predicate<object>[] tests = grid.Columns.OfType<IColumnFilter>()
                .Select(s => s.CurrentFilter)
                .Where(w => w != null)
                .ToArray();
            // The view cannot change its filter while a row is being edited.
            grid.CommitEdit(DataGridEditingUnit.Row, true);
            grid.Items.Filter = tests.Length == 0 ? null : row => tests.All(test => test(row));
        }

        /// <summary>
        /// Null for an empty box (the column does not filter).
        /// </summary>
        public static (FilterOperator, string, string)? Parse(string text, Type enumType = null)
        {
            text = text?.Trim();
            if (string.IsNullOrEmpty(text))
                return null;

            if (enumType != null && enumType.IsEnum)
            {
                string name = Enum.GetNames(enumType).FirstOrDefault(n => string.Equals(n, text, StringComparison.CurrentCultureIgnoreCase));
                if (name != null)
                    return (FilterOperator.Equal, Convert.ToInt64(Enum.Parse(enumType, name)).ToString(), null);
            }

            int range = text.IndexOf("..", StringComparison.Ordinal);
            if (range >= 0)
                return (FilterOperator.Between, text.Substring(0, range).Trim(), text.Substring(range + 2).Trim());
            switch (text[0])
            {
                case '>':
                    return (FilterOperator.Greater, text.Substring(1).Trim(), null);
                case '<':
                    return (FilterOperator.Less, text.Substring(1).Trim(), null);
                case '=':
                    return (FilterOperator.Equal, text.Substring(1).Trim(), null);
                default:
                    return (FilterOperator.Contains, text, null);
            }
        }
    }
}
