using System;
using StandardHelper.Enum;

namespace VisualApplicationFramework.Controls.CustomControl.CustomDateColums
{
    /// <summary>
    /// Turns the text typed in a number column's filter into the test of a row.
    /// </summary>
    public delegate Predicate<object> FilterNumericFunction(FilterNumericType filterType, string text);
}
