using System;
using System.Globalization;
using StandardHelper.Enum;

namespace Common.Helper
{
    /// <summary>
    /// The tests behind the filters of the grid columns: whether a cell value passes the filter the
    /// user typed in the column header. An empty filter lets every value pass. Text passes when it
    /// contains the filter (or equals it, with Equal); numbers compare with the number typed;
    /// dates fall in the range from..to (either end may be open); a tick box passes when its state
    /// is the one asked for, or when none is asked. The pages call these through "using static";
    /// FilterExtender gives the same tests as extension methods.
    /// </summary>
    public static class FilterHelper
    {
        public static bool FilterCust(string value, FilterOperator filterOperator, string text)
        {
            if (string.IsNullOrEmpty(text))
                return true;
            value ??= string.Empty;
            if (filterOperator == FilterOperator.Equal)
                return string.Equals(value, text, StringComparison.CurrentCultureIgnoreCase);
            return value.IndexOf(text, StringComparison.CurrentCultureIgnoreCase) >= 0;
        }

        public static bool FilterCust(double? value, FilterOperator filterOperator, string text)
        {
            if (string.IsNullOrEmpty(text))
                return true;
            if (!double.TryParse(text, NumberStyles.Any, CultureInfo.CurrentCulture, out double number))
                return value != null && FilterCust(value.Value.ToString(CultureInfo.CurrentCulture), filterOperator, text);
            if (value == null)
                return false;
            switch (filterOperator)
            {
                case FilterOperator.Greater:
                    return value > number;
                case FilterOperator.Less:
                    return value < number;
                default:
                    return value == number;
            }
        }

        public static bool FilterCust(double value, FilterOperator filterOperator, string text)
        {
            return FilterCust((double?)value, filterOperator, text);
        }

        public static bool FilterCust(long? value, FilterOperator filterOperator, string text)
        {
            return FilterCust((double?)value, filterOperator, text);
        }

        public static bool FilterCust(long value, FilterOperator filterOperator, string text)
        {
            return FilterCust((double?)value, filterOperator, text);
        }

        public static bool FilterCust(int? value, FilterOperator filterOperator, string text)
        {
            return FilterCust((double?)value, filterOperator, text);
        }

        public static bool FilterCust(int value, FilterOperator filterOperator, string text)
        {
            return FilterCust((double?)value, filterOperator, text);
        }

        /// <summary>
        /// The date passes when it lies between from and to, whole days (either may be empty).
        /// </summary>
        public static bool FilterCust(DateTime? value, FilterOperator filterOperator, string from, string to)
        {
            DateTime? fromDate = toDate(from);
            DateTime? toDate_ = toDate(to);
            if (fromDate == null && toDate_ == null)
                return true;
            if (value == null)
                return false;
            if (filterOperator != FilterOperator.Between && toDate_ == null)
                toDate_ = fromDate;
            return (fromDate == null || value.Value.Date >= fromDate.Value.Date)
                && (toDate_ == null || value.Value.Date <= toDate_.Value.Date);
        }

        public static bool FilterCust(DateTime value, FilterOperator filterOperator, string from, string to)
        {
            return FilterCust((DateTime?)value, filterOperator, from, to);
        }

        /// <summary>
        /// The tick box passes when wanted is null or equals its state.
        /// </summary>
        public static bool FilterCust(bool value, bool? wanted)
        {
            return wanted == null || wanted.Value == value;
        }

        #region Filters of DataGridTextColumnCustom

        public static bool FilterCust(string value, FilterStringType filterType, string text)
        {
            return FilterCust(value, filterType == FilterStringType.Equal ? FilterOperator.Equal : FilterOperator.Contains, text);
        }

        public static bool FilterCust(double? value, FilterNumericType filterType, string text)
        {
            return FilterCust(value, toOperator(filterType), text);
        }

        public static bool FilterCust(double value, FilterNumericType filterType, string text)
        {
            return FilterCust((double?)value, filterType, text);
        }

        public static bool FilterCust(long? value, FilterNumericType filterType, string text)
        {
            return FilterCust((double?)value, filterType, text);
        }

        public static bool FilterCust(long value, FilterNumericType filterType, string text)
        {
            return FilterCust((double?)value, filterType, text);
        }

        public static bool FilterCust(int? value, FilterNumericType filterType, string text)
        {
            return FilterCust((double?)value, filterType, text);
        }

        public static bool FilterCust(int value, FilterNumericType filterType, string text)
        {
            return FilterCust((double?)value, filterType, text);
        }

        /// <summary>
        /// The date passes when it lies between from and to, whole days (either may be null);
        /// with Equal, when it falls on from.
        /// </summary>
        public static bool FilterCust(DateTime? value, FilterDateTimeType filterType, DateTime? from, DateTime? to)
        {
            if (filterType == FilterDateTimeType.Equal)
                to = from;
            if (from == null && to == null)
                return true;
            if (value == null)
                return false;
            return (from == null || value.Value.Date >= from.Value.Date)
                && (to == null || value.Value.Date <= to.Value.Date);
        }

        public static bool FilterCust(DateTime value, FilterDateTimeType filterType, DateTime? from, DateTime? to)
        {
            return FilterCust((DateTime?)value, filterType, from, to);
        }

        /// <summary>
        /// The value of a list column passes when it is one of <paramref name="values"/>; no
        /// values (null) lets every value pass.
        /// </summary>
        public static bool FilterCust(int value, FilterValueListType filterType, int[] values)
        {
            return values == null || System.Array.IndexOf(values, value) >= 0;
        }

        private static FilterOperator toOperator(FilterNumericType filterType)
        {
            switch (filterType)
            {
                case FilterNumericType.Greater:
                    return FilterOperator.Greater;
                case FilterNumericType.Less:
                    return FilterOperator.Less;
                default:
                    return FilterOperator.Equal;
            }
        }

        #endregion Filters of DataGridTextColumnCustom

        private static DateTime? toDate(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
                return null;
            return DateTime.TryParse(text.Trim(), CultureInfo.CurrentCulture, DateTimeStyles.None, out DateTime date) ? date : null;
        }
    }
}
