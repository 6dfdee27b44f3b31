using System;

namespace VisualApplicationFramework
{
    /// <summary>
    /// Keys of the styles for labels (captions); <see cref="CiD.GetStyle{TDictionary}(TDictionary)"/> gives the
    /// style (Label) of a key. 0 (default) is the plain look; keys may be combined with |, and
    /// where two set the same property, the one declared later wins.
    /// </summary>
    [Flags]
    public enum LabelDictionary
    {
        LIST_ITEM = 1,
        WithMeRequiredMarginLabel = 2,
        FilterRequiredMarginLabel = 4,
        NormalLabel = 8,
        WindowsLabel = 16,
        BindingLabel = 32,
        ButtonlLbl = 64,
        WithMeLabel = 128,
        Large = 256
    }
}
