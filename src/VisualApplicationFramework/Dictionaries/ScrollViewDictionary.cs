using System;

namespace VisualApplicationFramework
{
    /// <summary>
    /// Keys of the styles for scroll viewers; <see cref="CiD.GetStyle{TDictionary}(TDictionary)"/> gives the
    /// style (ScrollViewer) of a key. 0 (default) is the plain look; keys may be combined with |, and
    /// where two set the same property, the one declared later wins.
    /// </summary>
    [Flags]
    public enum ScrollViewDictionary
    {
        Vertical = 1,

        // Keys without a style of their own: the plain look.
        NoBorder = 0,

        // Keys of the customer, supplier, accounting, rate, payment, order and promotion pages (no style of their own).
        OnlyVertical = 0,
        ScrollViewStandard = 0,

        // Keys of the server configuration, scheduled execution, statistics, alerts and AI pages.
        AlwaysBoth = 0,
        Bottom = 0,
        Top = 0,
    }
}
