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
        /// The same format, for a grid column's binding.
        /// </summary>
        public static string CurrencyDateGridColumn
        {
            get { return CurrencyToString; }
        }
    }
}
