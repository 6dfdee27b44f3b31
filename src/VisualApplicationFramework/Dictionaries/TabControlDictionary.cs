using System;

namespace VisualApplicationFramework
{
    /// <summary>
    /// Keys of the styles for tab controls; <see cref="CiD.GetStyle{TDictionary}(TDictionary)"/> gives the
    /// style (TabControl) of a key. 0 (default) is the plain look; keys may be combined with |, and
    /// where two set the same property, the one declared later wins.
    /// </summary>
    [Flags]
    public enum TabControlDictionary
    {
        TabCMS = 1,

        // Keys without a style of their own: the plain look.
        BasicStyle = 0,
        LATERAL_LEFT = 0,
        MenuTabPageMain = 0,
        TabControl01 = 0,
        Center = 0,
        Normal = 0,
        TempsTab = 0,
        Base = 0,
        NoPrintElementOrExport = 0,
        _NULL_ = 0,
        _Default = 0,

        // Keys of the customer, supplier, accounting, rate, payment, order and promotion pages (no style of their own).
        INSTANCE = 0,
        Lingua_Modello_Nazione = 0,
        Standard = 0,
        StandardBackgroundColor = 0,

        // Keys of the server configuration, scheduled execution, statistics, alerts and AI pages.
        Main = 0,
    }
}
