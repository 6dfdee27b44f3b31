using System;
using System.Collections.Generic;
using System.Globalization;
using Common.Enum;

namespace Common.Helper
{
    /// <summary>
    /// Reads a line of the file a handheld device writes: the item's code (a barcode, or the item
    /// code for a CeDi or Producta file) first, then the quantity read, separated by ';', ',' or a
    /// tab. A line with the code alone counts one piece.
    /// </summary>
    public static class DeviceHelper
    {
        private static readonly char[] _separators = { ';', ',', '\t' };

        /// <summary>
        /// The code the line reads; empty for an empty line.
        /// </summary>
        public static string GetBarcode(this string line, DeviceImportType deviceType)
        {
            return (line ?? string.Empty).Split(_separators)[0].Trim();
        }

        /// <summary>
        /// The quantity the line reads; 1 when the line carries none, 0 when it is no number.
        /// </summary>
        public static double GetQuantity(this string line, DeviceImportType deviceType)
        {
            string[] fields = (line ?? string.Empty).Split(_separators);
            if (fields.Length < 2 || string.IsNullOrWhiteSpace(fields[1]))
                return 1;

            string text = fields[1].Trim();
            if (double.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out double quantity)
                || double.TryParse(text, NumberStyles.Number, CultureInfo.CurrentCulture, out quantity))
                return quantity;
            return 0;
        }

        /// <summary>
        /// The rows of an inventory count file (CIS): an item code, then the quantity counted,
        /// one row a line. Blank lines are skipped; a line with no code or no number for its
        /// quantity is added to <paramref name="invalidRows"/> and left out.
        /// </summary>
        public static List<KeyValuePair<string, double>> ReadCisInventory(string[] lines, List<string> invalidRows)
        {
            List<KeyValuePair<string, double>> rows = new List<KeyValuePair<string, double>>();
            foreach (string line in lines ?? Array.Empty<string>())
            {
                if (string.IsNullOrWhiteSpace(line))
                    continue;

                string[] fields = line.Split(_separators);
                string code = fields[0].Trim();
                string text = fields.Length < 2 ? "" : fields[1].Trim();
                if (code.Length > 0
                    && (double.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out double quantity)
                        || double.TryParse(text, NumberStyles.Number, CultureInfo.CurrentCulture, out quantity)))
                {
                    rows.Add(new KeyValuePair<string, double>(code, quantity));
                }
                else
                {
                    invalidRows?.Add(line);
                }
            }
            return rows;
        }
    }
}
