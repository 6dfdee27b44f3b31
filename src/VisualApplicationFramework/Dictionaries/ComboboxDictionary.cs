using System;

namespace VisualApplicationFramework
{
    /// <summary>
    /// Keys of the styles for combo boxes; <see cref="CiD.GetStyle{TDictionary}(TDictionary)"/> gives the
    /// style (ComboBox) of a key. 0 (default) is the plain look; keys may be combined with |, and
    /// where two set the same property, the one declared later wins.
    /// </summary>
    [Flags]
    public enum ComboboxDictionary
    {
        WizardComboBox = 1,
        Action = 2,

        // Keys without a style of their own: the plain look.
        Default = 0,
        Sfondo = 0,
        COMBOBOX_LARGE = 0,
        ComboBox_Standard = 0,
        Combobox01 = 0,
        CustomerData = 0,
        Wide = 0,
        WizardAdd = 0,
        Medium = 0,
        Normal = 0,
        StackPanelPageWizard = 0,
        Regular = 0,
        Combobox0 = 0,
        Base = 0,
        G00 = 0,
        _0 = 0,
        _1 = 0,
        Big = 0,
        CMB_DEFAULT = 0,
        DefaultMark = 0,
        None = 0,
        PageAccounting = 0,
        _Default = 0,

        // Keys of the customer, supplier, accounting, rate, payment, order and promotion pages (no style of their own).
        CUSTOM = 0,
        FilterComboBox = 0,
        FilterWithoutProgr = 0,
        Standard = 0,
        StandardSingleRow = 0,
        _ComboA = 0,

        // Keys of the server configuration, scheduled execution, statistics, alerts and AI pages.
        ComboBox36Standard = 0,
        WithText = 0,

        // Keys of the home page (no style of their own).
        WithError = 0,
    }
}
