using System;
using StandardHelper.Enum;

namespace VisualApplicationFramework.Controls.CustomControl.CustomDateColums
{
    /// <summary>
    /// Turns the text typed in a text column's filter into the test of a row.
    /// </summary>
    public delegate Predicate<object> FilterFunction(FilterStringType filterType, string text);
}
