using System;

namespace VisualApplicationFramework
{
    /// <summary>
    /// Keys of the styles for the images inside buttons; <see cref="CiD.GetStyle{TDictionary}(TDictionary)"/> gives the
    /// style (Image) of a key. 0 (default) is the plain look; keys may be combined with |, and
    /// where two set the same property, the one declared later wins.
    /// </summary>
    [Flags]
    public enum ImageDictionary
    {
        Search = 1,
        WithMeImage = 2
    }
}
