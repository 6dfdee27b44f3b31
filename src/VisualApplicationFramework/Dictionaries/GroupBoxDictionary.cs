using System;

namespace VisualApplicationFramework
{
    /// <summary>
    /// Keys of the styles for group boxes; <see cref="CiD.GetStyle{TDictionary}(TDictionary)"/> gives the
    /// style of a key. 0 (default) is the plain look; a key without a style of its own is 0 too.
    /// </summary>
    [Flags]
    public enum GroupBoxDictionary
    {
        Red = 0,
        Regular = 0,
        GroupBox4 = 0,

        // Keys of the home page (no style of their own).
        H1 = 0,
    }
}
