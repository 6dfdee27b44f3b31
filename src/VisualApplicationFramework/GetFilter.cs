using Common.Model.Filter;

namespace VisualApplicationFramework
{
    /// <summary>
    /// Builds the filter of a list page from its filter controls at the moment it is called; the
    /// providers call it before every fetch, possibly off the UI thread.
    /// </summary>
    public delegate GenericFilter GetFilter();
}
