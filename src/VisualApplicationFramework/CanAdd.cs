using System;

namespace VisualApplicationFramework
{
    /// <summary>
    /// Whether the page of the given type may add records; a page that may not hides its add
    /// button.
    /// </summary>
    public delegate bool CanAdd(Type page);
}
