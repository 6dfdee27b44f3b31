using System;

namespace VisualApplicationFramework
{
    /// <summary>
    /// Keys of the styles for check boxes; <see cref="CiD.GetStyle{TDictionary}(TDictionary)"/> gives the
    /// style (CheckBox) of a key. 0 (default) is the plain look; keys may be combined with |, and
    /// where two set the same property, the one declared later wins.
    /// </summary>
    [Flags]
    public enum CheckBoxDictionary
    {
        UseUnchecked = 1,

        // Keys without a style of their own: the plain look.
        Sfondo = 0,
        CheckBox_Standard = 0,
        CustomerData = 0,
        FilterCheckBox = 0,
        Normal = 0,
        StackPanelPageWizard = 0,
        _Fix = 0,
        Regular = 0,
        Search_CHK_Red = 0,
        ReadWrite = 0,
        CheckBox0 = 0,
        Anchored = 0,
        Default = 0,
        G00 = 0,
        CKB_DEFAULT = 0,
        Enabled = 0,
        NONE = 0,
        None = 0,

        // Keys of the customer, supplier, accounting, rate, payment, order and promotion pages (no style of their own).
        CUSTOM = 0,
        Filter = 0,
        ReadOnly = 0,
        ReadOnlyBackground = 0,
        Standard = 0,
        StandardSingleRow = 0,

        // Keys of the server configuration, scheduled execution, statistics, alerts and AI pages.
        CheckBoxMessage = 0,

        // Keys of the home page (no style of their own).
        WithError = 0,
        General = 0,
    }
}
