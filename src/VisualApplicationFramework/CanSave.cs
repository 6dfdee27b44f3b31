using System;

namespace VisualApplicationFramework
{
    /// <summary>
    /// Whether the wizard step of the given type may save; a PageWizard whose step may not keeps
    /// its save button disabled.
    /// </summary>
    public delegate bool CanSave(Type page);
}
