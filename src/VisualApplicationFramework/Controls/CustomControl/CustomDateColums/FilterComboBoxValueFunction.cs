using System;
using StandardHelper.Enum;

namespace VisualApplicationFramework.Controls.CustomControl.CustomDateColums
{
    /// <summary>
    /// Turns the values chosen in a list column's filter into the test of a row.
    /// </summary>
    public delegate Func<object, bool> FilterComboBoxValueFunction(FilterValueListType filterType, int[] values);
}
