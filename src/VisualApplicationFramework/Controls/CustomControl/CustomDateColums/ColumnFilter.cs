using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Controls;
using Common.Helper;

namespace VisualApplicationFramework.Controls.CustomControl.CustomDateColums
{
    /// <summary>
    /// The filter box under a column's title. What the user types becomes (operator, value, to):
    /// "&gt;5" greater, "&lt;5" less, "=abc" equal, "a..b" between, any other text contains; for a
    /// column of an enum, a name of the enum filters on its value. The column's filter lambda
    /// turns that into a test of a row, and the grid shows the rows that pass the tests of all
    /// its filtered columns.
    /// </summary>
    public static class ColumnFilter
    {
        private static readonly ConditionalWeakTable<DataGrid, Dictionary<DataGridColumn, Func<object, bool>>> _filters = new ConditionalWeakTable<DataGrid, Dictionary<DataGridColumn, Func<object, bool>>>();

        public static void Attach(DataGrid grid, DataGridColumn column, Func<(FilterOperator, string, string), Func<object, bool>> filter, Type enumType = null)
        {
            if (grid == null || filter == null)
                return;

            StackPanel header = new StackPanel();
            header.Children.Add(new TextBlock { Text = column.Header as string });
            TextBox box = new TextBox();
            header.Children.Add(box);
            column.Header = header;

            box.TextChanged += (sender, e) =>
            {
                Dictionary<DataGridColumn, Func<object, bool>> tests = _filters.GetOrCreateValue(grid);
                (FilterOperator, string, string)? parsed = Parse(box.Text, enumType);
                if (parsed == null)
                    tests.Remove(column);
                else
                    tests[column] = filter(parsed.Value);
                grid.Items.Filter = tests.Count == 0 ? null : row => tests.Values.All(test => test(row));
            };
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
