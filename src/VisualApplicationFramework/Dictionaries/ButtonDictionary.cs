using System;

namespace VisualApplicationFramework
{
    /// <summary>
    /// Keys of the styles for buttons; <see cref="CiD.GetStyle{TDictionary}(TDictionary)"/> gives the
    /// style (Button) of a key. 0 (default) is the plain look; keys may be combined with |, and
    /// where two set the same property, the one declared later wins.
    /// </summary>
    [Flags]
    public enum ButtonDictionary
    {
        Search = 1,
        WithMeButton = 2,
        Small = 4,
        SummaryStyle = 8,
        GridViewButton = 16,
        DataGridButton = 32,
        btnCommand = 64
    }
}
