using System;
using System.Linq;
using System.Windows.Controls;
using Common.Model.Internal;

namespace VisualApplicationFramework
{
    public static partial class CiD
    {
        #region Sources

        /// <summary>
        /// Fills the items with the members of the enum, as AddSourceEnum does, leaving out the
        /// members whose values are in <paramref name="excluded"/>.
        /// </summary>
        public static KeyValue[] AddSourceEnum(this ItemsControl itemsControl, Type enumType, int[] values, int[] excluded)
        {
            KeyValue[] items = GetSourceEnum(enumType, values)
                .Where(item => excluded == null || !excluded.Contains(item.Value))
                .ToArray();
            AddSource(itemsControl, items, nameof(KeyValue.Value), nameof(KeyValue.Display));
            return items;
        }

        /// <summary>
        /// Fills the items with the members of the enum, as AddSourceEnum does; with
        /// <paramref name="withEmpty"/> an empty first item, whose value is null, lets the user
        /// pick none.
        /// </summary>
        public static KeyValue[] AddSourceEnum(this ItemsControl itemsControl, Type enumType, bool withEmpty)
        {
            KeyValue[] items = GetSourceEnum(enumType);
            object[] source = withEmpty ? new object[] { new { Value = (int?)null, Display = "" } }.Concat(items.Cast<object>()).ToArray() : items;
            AddSource(itemsControl, source, nameof(KeyValue.Value), nameof(KeyValue.Display));
            return items;
        }

        /// <summary>
        /// Fills the items with the given members of the enum only.
        /// </summary>
        public static KeyValue[] AddSourceEnum<TEnum>(this ItemsControl itemsControl, params TEnum[] values) where TEnum : struct, Enum
        {
            return AddSourceEnum(itemsControl, typeof(TEnum), values.Select(v => Convert.ToInt32(v)).ToArray());
        }

        /// <summary>
        /// The members of <typeparamref name="TEnum"/> (only <paramref name="values"/> when given,
        /// less <paramref name="excluded"/>) as Display/Value pairs.
        /// </summary>
        public static KeyValue[] GetSourceEnum<TEnum>(int[] values = null, int[] excluded = null) where TEnum : struct, Enum
        {
            return GetSourceEnum(typeof(TEnum), values)
                .Where(item => excluded == null || !excluded.Contains(item.Value))
                .ToArray();
        }

        #endregion Sources
    }
}
