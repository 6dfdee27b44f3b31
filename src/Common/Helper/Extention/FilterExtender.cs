/*
 * Gives cell values the FilterCust tests as extension methods. Each one passes its receiver and
 * arguments unchanged to the FilterHelper overload with the same parameter types and returns that
 * result, so the filtering rules themselves are those of FilterHelper.
 */
using System;
using StandardHelper.Enum;

namespace Common.Helper.Extention
{
    /// <summary>
    /// The tests of FilterHelper as extension methods of the cell value.
    /// </summary>
    public static class FilterExtender
    {
        /// <summary>
        /// These take a FilterOperator and the filter text as typed. String, double, long and int
        /// each have a nullable and a plain form, so the receiver's own type selects the matching
        /// FilterHelper overload without a conversion.
        /// </summary>
        public static bool FilterCust(this string value, FilterOperator filterOperator, string text) => FilterHelper.FilterCust(value, filterOperator, text);

        public static bool FilterCust(this double? value, FilterOperator filterOperator, string text) => FilterHelper.FilterCust(value, filterOperator, text);

        public static bool FilterCust(this double value, FilterOperator filterOperator, string text) => FilterHelper.FilterCust(value, filterOperator, text);

        public static bool FilterCust(this long? value, FilterOperator filterOperator, string text) => FilterHelper.FilterCust(value, filterOperator, text);

        public static bool FilterCust(this long value, FilterOperator filterOperator, string text) => FilterHelper.FilterCust(value, filterOperator, text);

        public static bool FilterCust(this int? value, FilterOperator filterOperator, string text) => FilterHelper.FilterCust(value, filterOperator, text);

        public static bool FilterCust(this int value, FilterOperator filterOperator, string text) => FilterHelper.FilterCust(value, filterOperator, text);

        /// <summary>
        /// Dates take two texts, the from and to bounds, instead of a single text.
        /// </summary>
        public static bool FilterCust(this DateTime? value, FilterOperator filterOperator, string from, string to) => FilterHelper.FilterCust(value, filterOperator, from, to);

        public static bool FilterCust(this DateTime value, FilterOperator filterOperator, string from, string to) => FilterHelper.FilterCust(value, filterOperator, from, to);

        /// <summary>
        /// From here on, the overloads take a filter kind specific to the data type (string,
        /// numeric, date) in place of the general FilterOperator.
        /// </summary>
        public static bool FilterCust(this string value, FilterStringType filterType, string text) => FilterHelper.FilterCust(value, filterType, text);

        public static bool FilterCust(this double? value, FilterNumericType filterType, string text) => FilterHelper.FilterCust(value, filterType, text);

        public static bool FilterCust(this double value, FilterNumericType filterType, string text) => FilterHelper.FilterCust(value, filterType, text);

        public static bool FilterCust(this long? value, FilterNumericType filterType, string text) => FilterHelper.FilterCust(value, filterType, text);

        public static bool FilterCust(this long value, FilterNumericType filterType, string text) => FilterHelper.FilterCust(value, filterType, text);

        public static bool FilterCust(this int? value, FilterNumericType filterType, string text) => FilterHelper.FilterCust(value, filterType, text);

        public static bool FilterCust(this int value, FilterNumericType filterType, string text) => FilterHelper.FilterCust(value, filterType, text);

        /// <summary>
        /// The date bounds here are already DateTime? values rather than text.
        /// </summary>
        public static bool FilterCust(this DateTime? value, FilterDateTimeType filterType, DateTime? from, DateTime? to) => FilterHelper.FilterCust(value, filterType, from, to);

        public static bool FilterCust(this DateTime value, FilterDateTimeType filterType, DateTime? from, DateTime? to) => FilterHelper.FilterCust(value, filterType, from, to);

        /// <summary>
        /// The bool test passes the wanted value as a bool?, unchanged.
        /// </summary>
        public static bool FilterCust(this bool value, bool? wanted) => FilterHelper.FilterCust(value, wanted);

        /// <summary>
        /// The list test passes an int value together with a FilterValueListType and an array of
        /// ints.
        /// </summary>
        public static bool FilterCust(this int value, FilterValueListType filterType, int[] values) => FilterHelper.FilterCust(value, filterType, values);
    }
}
