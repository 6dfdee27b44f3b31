using System;

namespace VisualApplicationFramework
{
    /// <summary>
    /// Keys of the styles for dock panels; <see cref="CiD.GetStyle{TDictionary}(TDictionary)"/> gives the
    /// style of a key. 0 (default) is the plain look; a key without a style of its own is 0 too.
    /// </summary>
    [Flags]
    public enum DockPanelDictionary
    {
        DockPanel01 = 0,

        // Keys without a style of their own: the plain look.
        RowStackPanel_Grassetto = 0,
        Complete = 0,
        Standard = 0,
        TopDock = 0,
        _Default = 0,

        // Keys of the customer, supplier, accounting, rate, payment, order and promotion pages (no style of their own).
        TabContent = 0,

        // Keys of the server configuration, scheduled execution, statistics, alerts and AI pages.
        GenericFormSave = 0,
    }
}
