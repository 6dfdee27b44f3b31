using System;

namespace VisualApplicationFramework.Controls.CustomControl.CustomDateColums
{
    /// <summary>
    /// Turns the state picked in a tick column's filter into the test of a row (the third
    /// state, any, asks for no test).
    /// </summary>
    public delegate Predicate<object> FilterBoolFunction(bool wanted);
}
