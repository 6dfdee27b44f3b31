using System;

namespace VisualApplicationFramework
{
    /// <summary>
    /// Keys of the styles for integer up/down boxes; <see cref="CiD.GetStyle{TDictionary}(TDictionary)"/> gives the
    /// style (IntegerUpDown) of a key. 0 (default) is the plain look; keys may be combined with |, and
    /// where two set the same property, the one declared later wins.
    /// </summary>
    [Flags]
    public enum IntegerUpDownDictionary
    {
        Program = 1
    }
}
