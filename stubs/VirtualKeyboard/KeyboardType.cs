// Stands in for VirtualKeyboard.Wpf.Types.KeyboardType of the VirtualKeyboard.Wpf on-screen keyboard
// (NuGet does not serve it for this target): the kind of keys the keyboard shows.

namespace VirtualKeyboard.Wpf.Types
{
    /// <summary>
    /// The kind of keys the on-screen keyboard shows.
    /// </summary>
    public enum KeyboardType
    {
        Numeric = 0
    }
}
