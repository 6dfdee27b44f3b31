using System;

namespace VisualApplicationFramework
{
    /// <summary>
    /// Keys of the styles for borders; <see cref="CiD.GetStyle{TDictionary}(TDictionary)"/> gives the
    /// style (Border) of a key. 0 (default) is the plain look; keys may be combined with |, and
    /// where two set the same property, the one declared later wins.
    /// </summary>
    [Flags]
    public enum BorderDictionary
    {
        AlertCardCritico = 1,
        AlertCardAvviso = 2,
        AlertCardInfo = 4,
        AlertCardDone = 8,
        RiquadroAvvisiRosso = 16,
        RiquadroAvvisiBlu = 32,
        AlertBadgeCritico = 64,
        AlertBadgeAvviso = 128,
        AlertBadgeInfo = 256,
        GenericAssistantQuestion = 512,
        GenericAssistantAnswer = 1024,
        Main = 0,

        // Keys of the home page (no style of their own).
        RedIconDot = 0,
    }
}
