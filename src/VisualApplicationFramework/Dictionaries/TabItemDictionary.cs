using System;

namespace VisualApplicationFramework
{
    /// <summary>
    /// Keys of the styles for tab items; <see cref="CiD.GetStyle{TDictionary}(TDictionary)"/> gives the
    /// style (TabItem) of a key. 0 (default) is the plain look; keys may be combined with |, and
    /// where two set the same property, the one declared later wins.
    /// </summary>
    [Flags]
    public enum TabItemDictionary
    {
        WizardTab = 1,

        // Keys without a style of their own: the plain look.
        TabItemWithHeader = 0,
        TabItemDetail = 0,
        RowStackPanel_TabItem = 0,
        GridDetail_TabItem = 0,
        BasicSingleTabItem = 0,
        BasicTabItemHeight300 = 0,
        BasicStyle = 0,
        LATERAL_LEFT = 0,
        MenuTabPageMain = 0,
        TabItem01 = 0,
        Center = 0,
        MeduimSize = 0,
        Normal = 0,
        TempTab = 0,
        Base = 0,
        Multiple = 0,
        NoPrintElementOrExport = 0,
        Result = 0,
        TopClosable = 0,
        _NULL_ = 0,
        DataGrid = 0,
        DetailStandard = 0,
        EmptyItem = 0,
        HeaderSingleColumnLight = 0,
        LabelTabItem = 0,
        TabDetail = 0,
        TabGeneral = 0,
        TabItemWithImage = 0,
        Tab_1 = 0,
        Tab_4 = 0,

        // Keys of the customer, supplier, accounting, rate, payment, order and promotion pages (no style of their own).
        Dictionary = 0,
        INSTANCE = 0,
        NamePaginationExtended = 0,
        Standard = 0,
        StandardBackgroundColor = 0,
        StandardForegroundColor = 0,
        Tab = 0,
        WithMinButton = 0,
    }
}
