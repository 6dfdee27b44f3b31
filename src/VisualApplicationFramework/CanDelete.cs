using System;

namespace VisualApplicationFramework
{
    /// <summary>
    /// Whether the page of the given type may delete records; a page that may not hides its
    /// delete buttons.
    /// </summary>
    public delegate bool CanDelete(Type page);
}
