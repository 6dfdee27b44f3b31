using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Common.Enum;
using Common.Model;
using Common.Model.Internal;
using Microsoft.Win32;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

namespace Common.Helper
{
    /// <summary>
    /// Exports records to an Excel file (.xlsx): the fields to export are property paths of the
    /// record type (KeyString.Key) with their column titles (KeyString.Value).
    /// </summary>
    public static class ExportToExcelHelper
    {
        #region Public

        /// <summary>
        /// Adds to list the properties of type that can be exported: the public readable ones
        /// that are not hidden from browsing. With depth above 1 the properties of its record
        /// properties are added too, as "Property.Inner", down to that many levels.
        /// </summary>
        public static void ListDescriptorTrue(List<KeyString> list, Type type, int depth = 1)
        {
            addDescriptors(list, type, "", depth);
        }

        /// <summary>
        /// The same (one level), with each field's title its display name in culture (the
        /// property name when it has none).
        /// </summary>
        public static void ListDescriptorTrue(List<KeyString> list, Type type, CultureSupported culture)
        {
            CultureInfo previous = CultureInfo.CurrentUICulture;
            try
            {
                CultureInfo.CurrentUICulture = new CultureInfo(culture.ToString());
                addDescriptors(list, type, "", 1, true);
            }
            finally
            {
                CultureInfo.CurrentUICulture = previous;
            }
        }

        /// <summary>
        /// Writes rows to an Excel sheet named after title, one column per field under its title.
        /// Without fileName the user picks the file; a closed dialog exports nothing.
        /// </summary>
        public static void ExportToExcel<T>(List<KeyString> fields, string title, IEnumerable<T> rows, string fileName = null)
        {
            fileName = string.IsNullOrEmpty(fileName) ? askFileName(title) : fileName;
            if (fileName == null)
                return;

            IWorkbook workbook = new XSSFWorkbook();
            ISheet sheet = workbook.CreateSheet(SheetName(workbook, title));

            writeTable(sheet, 0, fields, rows);
            save(workbook, fileName);
        }

        /// <summary>
        /// Writes a document to an Excel sheet named after title: the header's fields (titles and
        /// values) on the first two rows, then, after an empty row, the lines with one column per
        /// line field. Without fileName the user picks the file; a closed dialog exports nothing.
        /// </summary>
        public static void ExportToExcel<THeader, TLine>(List<KeyString> headerFields, List<KeyString> lineFields, string title, THeader header, IEnumerable<TLine> lines, string fileName = null)
        {
            fileName = string.IsNullOrEmpty(fileName) ? askFileName(title) : fileName;
            if (fileName == null)
                return;

            IWorkbook workbook = new XSSFWorkbook();
            ISheet sheet = workbook.CreateSheet(SheetName(workbook, title));

            IRow headerTitles = sheet.CreateRow(0);
            IRow headerValues = sheet.CreateRow(1);
            for (int c = 0; c < headerFields.Count; c++)
            {
                headerTitles.CreateCell(c).SetCellValue(headerFields[c].Value);
                setCell(headerValues.CreateCell(c), ValueOf(header, headerFields[c].Key));
            }

            writeTable(sheet, 3, lineFields, lines);
            save(workbook, fileName);
        }

        /// <summary>
        /// Writes several tables to one Excel file, one sheet each: sheets[i] names the sheet
        /// (a name already used gets " (2)", " (3)"...), fields[i] its columns, rows[i] its rows.
        /// The user picks the file, caption being the name offered; a closed dialog exports nothing.
        /// </summary>
        public static void ExportToExcelMultiTable(List<string> sheets, List<IEnumerable<KeyString>> fields, List<IEnumerable<Models>> rows, string caption)
        {
            string fileName = askFileName(caption);
            if (fileName == null)
                return;

            IWorkbook workbook = new XSSFWorkbook();
            for (int i = 0; i < sheets.Count; i++)
            {
                ISheet sheet = workbook.CreateSheet(SheetName(workbook, sheets[i]));

                writeTable(sheet, 0, (fields[i] ?? Enumerable.Empty<KeyString>()).ToList(), rows[i]);
            }

            save(workbook, fileName);
        }

        /// <summary>
        /// The value at the property path ("A.B") of item; null when a step is missing.
        /// </summary>
        public static object ValueOf(object item, string path)
        {
            object value = item;
            foreach (string name in path.Split('.'))
            {
                if (value == null)
                    return null;
                PropertyInfo property = value.GetType().GetProperty(name);
                value = property?.GetValue(value);
            }
            return value;
        }

        /// <summary>
        /// A sheet name Excel takes, made of title: at most 31 characters, each of : \ / ? * [ ]
        /// turned into '_', "Sheet" for no title, and " (2)", " (3)"... after a name that another
        /// sheet of workbook already has.
        /// </summary>
        public static string SheetName(IWorkbook workbook, string title)
        {
            string name = new string((title ?? "").Select(c => ":\\/?*[]".Contains(c) ? '_' : c).ToArray()).Trim();
            if (name.Length == 0)
                name = "Sheet";
            if (name.Length > 31)
                name = name.Substring(0, 31);
            string unique = name;
            for (int i = 2; workbook.GetSheetIndex(unique) >= 0; i++)
            {
                string suffix = " (" + i + ")";
                unique = (name.Length + suffix.Length > 31 ? name.Substring(0, 31 - suffix.Length) : name) + suffix;
            }
            return unique;
        }

        /// <summary>
        /// The titles on row firstRow of the sheet (no row when there are none), then one row per
        /// item of rows with its values in order: numbers as numbers, true and false as such, dates
        /// and the rest as text.
        /// </summary>
        public static void WriteTable(ISheet sheet, int firstRow, IList<string> titles, IEnumerable<object[]> rows)
        {
            int r = firstRow;
            if (titles.Count > 0)
            {
                IRow titleRow = sheet.CreateRow(r++);
                for (int c = 0; c < titles.Count; c++)
                    titleRow.CreateCell(c).SetCellValue(titles[c] ?? "");
            }
            foreach (object[] row in rows)
            {
                IRow excelRow = sheet.CreateRow(r++);
                for (int c = 0; c < row.Length; c++)
                    setCell(excelRow.CreateCell(c), row[c]);
            }
        }

        #endregion Public

        #region Private

        /// <summary>
        /// The file the user picks, offered is the name proposed; null when the dialog is closed.
        /// </summary>
        private static string askFileName(string offered)
        {
            SaveFileDialog dialog = new SaveFileDialog
            {
                Filter = "xlsx files (*.xlsx)|*.xlsx|All files (*.*)|*.*",
                DefaultExt = ".xlsx",
                FileName = offered,
            };
            return dialog.ShowDialog() == true ? dialog.FileName : null;
        }

        /// <summary>
        /// The fields' titles on row firstRow of the sheet, then one row per item of rows.
        /// </summary>
        private static void writeTable(ISheet sheet, int firstRow, List<KeyString> fields, IEnumerable rows)
        {
            WriteTable(sheet, firstRow, fields.Select(f => f.Value).ToList(),
                (rows ?? Enumerable.Empty<object>()).Cast<object>().Select(row => fields.Select(f => ValueOf(row, f.Key)).ToArray()));
        }

        private static void save(IWorkbook workbook, string fileName)
        {
            using (FileStream stream = new FileStream(fileName, FileMode.Create, FileAccess.Write))
                workbook.Write(stream);
        }

        private static void addDescriptors(List<KeyString> list, Type type, string prefix, int depth, bool displayNames = false)
        {
            foreach (PropertyDescriptor descriptor in TypeDescriptor.GetProperties(type))
            {
                if (!descriptor.IsBrowsable)
                    continue;

                string path = prefix + descriptor.Name;
                if (typeof(Models).IsAssignableFrom(descriptor.PropertyType))
                {
                    if (depth > 1)
                        addDescriptors(list, descriptor.PropertyType, path + ".", depth - 1, displayNames);
                    continue;
                }
                if (descriptor.PropertyType != typeof(string) && typeof(IEnumerable).IsAssignableFrom(descriptor.PropertyType))
                    continue;

                list.Add(new KeyString(path, displayNames ? descriptor.DisplayName : path));
            }
        }

        private static void setCell(ICell cell, object value)
        {
            switch (value)
            {
                case null:
                    break;
                case bool b:
                    cell.SetCellValue(b);
                    break;
                case DateTime d:
                    cell.SetCellValue(d.ToString("g"));
                    break;
                case byte _:
                case short _:
                case int _:
                case long _:
                case float _:
                case double _:
                case decimal _:
                    cell.SetCellValue(Convert.ToDouble(value));
                    break;
                default:
                    cell.SetCellValue(value.ToString());
                    break;
            }
        }

        #endregion Private
    }
}
