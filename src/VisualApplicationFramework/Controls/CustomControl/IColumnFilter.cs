using System;

namespace VisualApplicationFramework.Controls.CustomControl
{
    /// <summary>
    /// A grid column with a filter in its header: the test its filter makes of a row now (null
    /// when it does not filter), and the way to empty it.
    /// </summary>
    public interface IColumnFilter
    {
        Predicate<object> CurrentFilter { get; }

        void ClearFilter();
    }
}
