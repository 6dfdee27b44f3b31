using System;
using StandardHelper.Enum;

namespace VisualApplicationFramework.Controls.CustomControl.CustomDateColums
{
    /// <summary>
    /// Turns the dates picked in a date column's filter into the test of a row.
    /// </summary>
    public delegate Predicate<object> FilterDateFunction(FilterDateTimeType filterType, DateTime? from, DateTime? to);
}
