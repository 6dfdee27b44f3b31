/*
 * Exports the navigator's grid to an .xlsx workbook built with NPOI. Export picks the visible
 * bound columns that have a text header and a binding path, then asks for a file. It writes a bold
 * header row and one sheet row per grid item, and only then writes the workbook to disk.
 * setCellValue chooses each cell's type from the value read through the column's binding path, and
 * sheetName turns the page title into a sheet name Excel accepts. Any exception is logged and
 * reported in an error popup.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Common.Helper;
using Common.Model;
using Microsoft.Win32;
using NerpLabels._Labels;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using VisualApplicationFramework.Controls.CustomControl;

namespace VisualApplicationFramework
{
    public abstract partial class PageAncestralNavigator
    {
        #region Export

        /// <summary>
        /// Writes the rows the navigator's grid holds to an Excel file (.xlsx) the user picks: one
        /// column per text column of the grid, under its title, with the row values as the grid
        /// binds them. The check box and button columns are left out.
        /// </summary>
        protected void Export<T>(VirtualRepeater<T> navigator) where T : Models
        {
            try
            {
                // A null navigator, or content that is not a DataGrid, ends the export silently
                // before any dialog opens.
                DataGrid grid = navigator?.Content as DataGrid;
                if (grid == null)
                    return;

                // Columns without a non-empty string header or a Binding with a path are dropped.
                // The cast to Binding further down relies on this filter.
                List<DataGridBoundColumn> columns = grid.Columns
                    .OfType<DataGridBoundColumn>()
                    .Where(w => w.Visibility == Visibility.Visible
                        && w.Header is string header && header.Length > 0
                        && w.Binding is Binding binding && !string.IsNullOrEmpty(binding.Path?.Path))
                    .ToList();
                // If ItemsSource is not an IEnumerable<T>, the list is empty and only the header
                // row is written.
                List<T> rows = (grid.ItemsSource as IEnumerable<T>)?.ToList() ?? new List<T>();

                SaveFileDialog dialog = new SaveFileDialog
                {
                    Filter = "xlsx files (*.xlsx)|*.xlsx|All files (*.*)|*.*",
                    DefaultExt = ".xlsx",
                    FileName = Title,
                };
                // ShowDialog returns a nullable bool, so both false and null (cancelled or closed)
                // stop without writing anything.
                if (dialog.ShowDialog(this) != true)
                    return;

                IWorkbook workbook = new XSSFWorkbook();
                ISheet sheet = workbook.CreateSheet(sheetName(Title));

                ICellStyle headerStyle = workbook.CreateCellStyle();
                IFont headerFont = workbook.CreateFont();
                headerFont.IsBold = true;
                headerStyle.SetFont(headerFont);

                ICellStyle dateStyle = workbook.CreateCellStyle();
                // Only DateTime cells get this style; all other cells keep the workbook default.
                dateStyle.DataFormat = workbook.CreateDataFormat().GetFormat("dd/mm/yyyy hh:mm");

                IRow headerRow = sheet.CreateRow(0);
                for (int c = 0; c < columns.Count; c++)
                {
                    ICell cell = headerRow.CreateCell(c);
                    cell.SetCellValue((string)columns[c].Header);
                    cell.CellStyle = headerStyle;
                    // Width is in 1/256ths of a character, so every column is 20 characters wide.
                    sheet.SetColumnWidth(c, 20 * 256);
                }

                for (int r = 0; r < rows.Count; r++)
                {
                    // Sheet row 0 holds the headers, so grid item r goes to row r + 1; for
                    // example, item 0 goes to row 1.
                    IRow row = sheet.CreateRow(r + 1);
                    for (int c = 0; c < columns.Count; c++)
                    {
                        object value = ExportToExcelHelper.ValueOf(rows[r], ((Binding)columns[c].Binding).Path.Path);
                        setCellValue(row.CreateCell(c), value, dateStyle);
                    }
                }

                // FileMode.Create replaces an existing file. A failure before this point leaves no
                // file behind, because the workbook exists only in memory until here.
                using (FileStream stream = new FileStream(dialog.FileName, FileMode.Create, FileAccess.Write))
                {
                    workbook.Write(stream);
                }

                new PopUp(TypePopUp.Information, Labels.OperationComplete, this).ShowEx();
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                new PopUp(TypePopUp.Error, Labels.ExportFailed, this).ShowEx();
            }
        }

        /// <summary>
        /// Numbers as numbers, dates as dates, true/false as booleans, anything else as its text.
        /// </summary>
        private static void setCellValue(ICell cell, object value, ICellStyle dateStyle)
        {
            switch (value)
            {
                // A null value still leaves the created cell in place, but blank.
                case null:
                    return;
                case bool b:
                    cell.SetCellValue(b);
                    return;
                case DateTime d:
                    cell.SetCellValue(d);
                    cell.CellStyle = dateStyle;
                    return;
                // bool and DateTime are matched first. These numeric types become doubles, so
                // 12.5m is written as 12.5. Any other numeric type, such as uint, falls to the
                // default and is written as text.
                case byte _:
                case short _:
                case int _:
                case long _:
                case float _:
                case double _:
                case decimal _:
                    cell.SetCellValue(Convert.ToDouble(value));
                    return;
                default:
                    cell.SetCellValue(value.ToString());
                    return;
            }
        }

        /// <summary>
        /// A sheet name Excel accepts: at most 31 characters and none of : \ / ? * [ ].
        /// </summary>
        private static string sheetName(string title)
        {
            // Removes the forbidden characters and then trims, so "Sales [2]/Q1" becomes "Sales
            // 2Q1". A null title, or one made only of forbidden characters, becomes "Sheet1".
            string name = new string((title ?? "").Where(w => ":\\/?*[]".IndexOf(w) < 0).ToArray()).Trim();
            if (name.Length == 0)
                name = "Sheet1";
            // Truncation happens after trimming, so a 40-character title keeps its first 31
            // characters.
            return name.Length > 31 ? name.Substring(0, 31) : name;
        }

        #endregion Export
    }
}
