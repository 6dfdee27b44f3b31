namespace VisualApplicationFramework
{
    /// <summary>
    /// Gives the model a header-detail page edits now (the page's autosave reads it).
    /// </summary>
    public delegate T GetCurrModel<T>();
}
