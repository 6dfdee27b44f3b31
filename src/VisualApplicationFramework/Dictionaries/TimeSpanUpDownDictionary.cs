using System;

namespace VisualApplicationFramework
{
    /// <summary>
    /// Keys of the styles for time span boxes; 0 (default) is the plain look; a key without a
    /// style of its own is 0 too.
    /// </summary>
    [Flags]
    public enum TimeSpanUpDownDictionary
    {
        Standard = 0,
        Sfondo = 0,
    }
}
