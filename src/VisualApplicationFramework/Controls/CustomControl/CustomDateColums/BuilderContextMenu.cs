using System.Collections.Generic;
using System.Windows.Controls;

namespace VisualApplicationFramework.Controls.CustomControl.CustomDateColums
{
    /// <summary>
    /// Gives the entries of the menu a cell opens on a right click while it is edited.
    /// </summary>
    public delegate IEnumerable<MenuItem> BuilderContextMenu();
}
