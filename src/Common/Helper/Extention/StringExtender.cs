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
    }
}
