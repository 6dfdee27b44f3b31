using System;

namespace VisualApplicationFramework
{
    /// <summary>
    /// Keys of the styles for grids; <see cref="CiD.GetStyle{TDictionary}(TDictionary)"/> gives the
    /// style (Grid) of a key. 0 (default) is the plain look; a key without a style of its own is 0 too.
    /// </summary>
    [Flags]
    public enum GridDictionary
    {
        Pie = 1,

        // Keys without a style of their own: the plain look.
        NoFormat = 0,
        FullGrid = 0,

        // Keys of the home page (no style of their own).
        Copyright_IconBaseStyle = 0,
        BellIcon = 0,
    }
}
