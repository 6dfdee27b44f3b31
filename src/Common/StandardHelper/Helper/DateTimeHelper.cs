using System;

namespace StandardHelper.Helper
{
    /// <summary>
    /// Dates the filter panels start from.
    /// </summary>
    public static class DateTimeHelper
    {
        /// <summary>
        /// The first day of the current year, at midnight.
        /// </summary>
        public static DateTime GetFirstOfTheYears()
        {
            return new DateTime(DateTime.Today.Year, 1, 1);
        }
    }
}
