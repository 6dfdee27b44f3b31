// Stands in for Xceed.Wpf.Toolkit.IntegerUpDown of the Xceed WPF Toolkit (not served by NuGet for
// this target).

namespace Xceed.Wpf.Toolkit
{
    /// <summary>
    /// An up/down box for an int that may be empty: Value is an int?.
    /// </summary>
    public class IntegerUpDown : CommonNumericUpDown<int>
    {
    }
}
