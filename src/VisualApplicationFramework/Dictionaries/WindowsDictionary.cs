using System;

namespace VisualApplicationFramework
{
    /// <summary>
    /// Keys of the styles for windows (pop-ups, wizards, discovery windows); <see cref="CiD.GetStyle{TDictionary}(TDictionary)"/> gives the
    /// style (Window) of a key. 0 (default) is the plain look; keys may be combined with |, and
    /// where two set the same property, the one declared later wins.
    /// </summary>
    [Flags]
    public enum WindowsDictionary
    {
        DefaultPopUp = 1,
        WithMeWindow = 2,
        WizProcurement_VatType = 4,
        ItemDiscovery = 8
    }
}
