using System.Linq;
using System.Globalization;

namespace Common.Helper.Extention
{
    public static class StringExtender
    {
        /// <summary>
        /// True for null, empty or blank text.
        /// </summary>
        public static bool IsNullOrEmpties(this string value)
        {
            return string.IsNullOrWhiteSpace(value);
        }

        /// <summary>
        /// The number the text holds (with a dot for decimals), or null when it holds none.
        /// </summary>
        public static double? ToDoubleOrNull(this string value)
        {
            return double.TryParse(value?.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out double parsed) ? parsed : null;
        }

        /// <summary>
        /// The number the text holds (with a dot for decimals), or 0 when it holds none.
        /// </summary>
        public static double ToDouble(this string value)
        {
            return value.ToDoubleOrNull() ?? 0;
        }

        /// <summary>
        /// The first <paramref name="length"/> characters of the text (all of it when shorter).
        /// </summary>
        public static string Left(this string value, int length)
        {
            return value == null || value.Length <= length ? value : value.Substring(0, length);
        }

        /// <summary>
        /// True when the text is an IPv4 address in dotted form (four numbers 0-255).
        /// </summary>
        public static bool IsIPv4(this string value)
        {
            if (string.IsNullOrEmpty(value) || value.Split('.').Length != 4)
                return false;

            return System.Net.IPAddress.TryParse(value, out System.Net.IPAddress address)
                && address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork;
        }

        /// <summary>
        /// The texts of a string that ToStringable joined: "A1,B2" gives { "A1", "B2" }; the
        /// texts are trimmed and empty ones dropped.
        /// </summary>
        public static string[] ToArrayable(this string value, char separator = ',')
        {
            return (value ?? "").Split(new[] { separator }, System.StringSplitOptions.RemoveEmptyEntries)
                .Select(s => s.Trim())
                .Where(w => w.Length > 0)
                .ToArray();
        }
    }
}
