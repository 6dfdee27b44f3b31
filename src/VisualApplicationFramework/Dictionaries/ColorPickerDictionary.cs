using System;

namespace VisualApplicationFramework
{
    /// <summary>
    /// Keys of the styles for colour pickers; <see cref="CiD.GetStyle{TDictionary}(TDictionary)"/> gives the
    /// style of a key. 0 (default) is the plain look; a key without a style of its own is 0 too.
    /// </summary>
    [Flags]
    public enum ColorPickerDictionary
    {
        CustomerData = 0,
        Regular = 0,
        Base = 0,
    }
}
