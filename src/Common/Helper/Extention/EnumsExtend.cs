using System;
using System.Globalization;

namespace Common.Helper.Extention
{
    /// <summary>
    /// Conversions of the values that come from data rows, controls and settings. A null, a
    /// DBNull or a value that does not convert reads as 0 (or as null for the *OrNull forms).
    /// </summary>
    public static class EnumsExtend
    {
        public static int ToInt(this object value)
        {
            return value.ToIntOrNull() ?? 0;
        }

        public static int? ToIntOrNull(this object value)
        {
            return (int?)value.ToLongOrNull();
        }

        /// <summary>
        /// The member of T whose number the value holds (a combo box's SelectedValue), or null.
        /// </summary>
        public static T? ToEnumOrNull<T>(this object value) where T : struct, System.Enum
        {
            int? number = value.ToIntOrNull();
            return number.HasValue ? (T)System.Enum.ToObject(typeof(T), number.Value) : null;
        }

        public static long ToLong(this object value)
        {
            return value.ToLongOrNull() ?? 0;
        }

        public static long? ToLongOrNull(this object value)
        {
            if (value == null || value is DBNull)
                return null;

            if (value is string text)
            {
                return long.TryParse(text.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out long parsed) ? parsed : null;
            }

            try
            {
                return Convert.ToInt64(value, CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
