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
        StandardWithLeftMargin = 8,

        // Keys without a style of their own: the plain look.
        BasicWrapPanel = 0,
        ChildWrapPanel = 0,
        FormatPrices = 0,
        Image_21_Wrap_ImgBossNero = 0,
        LAYOUT_VERTICAL = 0,
        WizardAdd = 0,
        WrapPanel06 = 0,
        WrapPanel07 = 0,
        FORM = 0,
        Normal = 0,
        StackPanel = 0,
        Horizontal = 0,
        Form = 0,
        WrapPanel6 = 0,
        FormWithoutSizes = 0,
        Base = 0,
        FourColOneRow = 0,
        StandardVer = 0,
        FieldCode = 0,
        Rows = 0,
        Vertical = 0,

        // Keys of the customer, supplier, accounting, rate, payment, order and promotion pages (no style of their own).
        Big_Inside = 0,
        Filter = 0,
        INSTANCE = 0,
        Nation = 0,
        TabContent = 0,

        // Keys of the server configuration, scheduled execution, statistics, alerts and AI pages.
        BorderClass = 0,
        Buttons = 0,
        HorizontalWithHeight45 = 0,
        Panel3 = 0,
        Spacing6 = 0,
        h35BorderClass = 0,
        h35BorderWpClass = 0,
    }
}
