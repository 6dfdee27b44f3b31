using System.Collections.Generic;

namespace VisualApplicationFramework
{
    /// <summary>
    /// The ids of the rows ticked in a list page's grid, read when it is called.
    /// </summary>
    public delegate IEnumerable<long> GetSelectedElements();
}
