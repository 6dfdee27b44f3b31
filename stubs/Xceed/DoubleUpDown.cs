// Stands in for Xceed.Wpf.Toolkit.DoubleUpDown of the Xceed WPF Toolkit (not served by NuGet for
// this target).

namespace Xceed.Wpf.Toolkit
{
    /// <summary>
    /// An up/down box for a double that may be empty: Value is a double?.
    /// </summary>
    public class DoubleUpDown : CommonNumericUpDown<double>
    {
    }
}
