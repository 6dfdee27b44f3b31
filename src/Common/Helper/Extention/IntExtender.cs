using System;

namespace Common.Helper.Extention
{
    public static class IntExtender
    {
        /// <summary>
        /// The enum member whose value is the number; enums are stored as their integer values.
        /// </summary>
        public static T ToEnum<T>(this int value) where T : struct, System.Enum
        {
            return (T)System.Enum.ToObject(typeof(T), value);
        }

        /// <summary>
        /// The enum member whose value is the number; no number gives the enum's default member.
        /// </summary>
        public static T ToEnum<T>(this int? value) where T : struct, System.Enum
        {
            return value.HasValue ? value.Value.ToEnum<T>() : default;
        }

        public static T? ToEnumOrNull<T>(this int? value) where T : struct, System.Enum
        {
            return value.HasValue ? value.Value.ToEnum<T>() : null;
        }
    }
}
