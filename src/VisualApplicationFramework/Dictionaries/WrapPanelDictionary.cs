using System;

namespace VisualApplicationFramework
{
    /// <summary>
    /// Keys of the styles for wrap panels; <see cref="CiD.GetStyle{TDictionary}(TDictionary)"/> gives the
    /// style (WrapPanel) of a key. 0 (default) is the plain look; keys may be combined with |, and
    /// where two set the same property, the one declared later wins.
    /// </summary>
    [Flags]
    public enum WrapPanelDictionary
    {
        WizardPanel = 1,
        SummaryStyle = 2,
        Standard = 4,
        StandardWithLeftMargin = 8
    }
}
