using System.Collections.Generic;

namespace Common.Helper.Extention
{
    public static class EnumerableExtender
    {
        /// <summary>
        /// The texts in one string, separated by <paramref name="separator"/>; for example
        /// { "A1", "B2" } gives "A1,B2".
        /// </summary>
        public static string ToStringable(this IEnumerable<string> values, char separator = ',')
        {
            return string.Join(separator.ToString(), values);
        }
    }
}
