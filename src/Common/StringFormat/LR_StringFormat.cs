namespace Common.StringFormat
{
    /// <summary>
    /// The .NET format strings the client shows values with.
    /// </summary>
    public static class LR_StringFormat
    {
        /// <summary>
        /// An amount in the current culture's currency with two decimals, for ToString.
        /// </summary>
        public static string CurrencyToString
        {
            get { return "C2"; }
        }

        /// <summary>
        /// The same format, for string.Format with the amount as {0}.
        /// </summary>
        public static string Currency
        {
            get { return "{0:" + CurrencyToString + "}"; }
        }

        /// <summary>
        /// The same format, for a grid column's binding.
        /// </summary>
        public static string CurrencyDateGridColumn
        {
            get { return CurrencyToString; }
        }

        /// <summary>
        /// A number with two decimals, for a grid column's binding.
        /// </summary>
        public static string Numeric2Digit
        {
            get { return "N2"; }
        }

        /// <summary>
        /// A date as year, month and day.
        /// </summary>
        public static string YearMonthDay
        {
            get { return "yyyy/MM/dd"; }
        }

        /// <summary>
        /// A date with its time to the second.
        /// </summary>
        public static string YearMonthDayHourMinutSec
        {
            get { return "yyyy/MM/dd HH:mm:ss"; }
        }

        /// <summary>
        /// The time of day to the second.
        /// </summary>
        public static string Time
        {
            get { return "HH:mm:ss"; }
        }

        /// <summary>
        /// A date with hour and minute, e.g. 2026/03/14 09:05.
        /// </summary>
        public static string YearMonthDayHourMinut
        {
            get { return "yyyy/MM/dd HH:mm"; }
        }

        /// <summary>
        /// A whole number, e.g. 12.
        /// </summary>
        public static string Integer
        {
            get { return "0"; }
        }

        /// <summary>
        /// A number as it is, with no decimals shown when it has none.
        /// </summary>
        public static string Numeric
        {
            get { return "0.###"; }
        }

        /// <summary>
        /// A fraction as a percentage with two decimals (0.22 shows as 22.00 %).
        /// </summary>
        public static string Percentage
        {
            get { return "P2"; }
        }

        /// <summary>
        /// A number with two decimals, without thousands separators.
        /// </summary>
        public static string Numeric_0_00
        {
            get { return "0.00"; }
        }

        /// <summary>
        /// A whole number.
        /// </summary>
        public static string NumericInt
        {
            get { return "N0"; }
        }

        /// <summary>
        /// A date with a two-digit year.
        /// </summary>
        public static string Year2MonthDay
        {
            get { return "yy/MM/dd"; }
        }

        /// <summary>
        /// No format: the value as it is.
        /// </summary>
        public static string EMPTY
        {
            get { return ""; }
        }

        /// <summary>
        /// A number with thousands separators and two decimals, for a grid column's binding (a
        /// currency symbol may go before it).
        /// </summary>
        public static string DoubleFormat
        {
            get { return "#,##0.00"; }
        }

        /// <summary>
        /// A date without its time, for ToString: year, month and day.
        /// </summary>
        public static string DateWihoutTime_StringFormat
        {
            get { return "yyyy-MM-dd"; }
        }
    }
}
