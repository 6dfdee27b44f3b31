using System;

namespace VisualApplicationFramework
{
    /// <summary>
    /// Keys of the styles for stack panels; <see cref="CiD.GetStyle{TDictionary}(TDictionary)"/> gives the
    /// style (StackPanel) of a key. 0 (default) is the plain look; keys may be combined with |, and
    /// where two set the same property, the one declared later wins.
    /// </summary>
    [Flags]
    public enum StackPanelDictionary
    {
        BigItems = 1,
        WrapPanel = 2,

        // Keys without a style of their own: the plain look.
        StackPanelVertical = 0,
        StackPanelHorizontal = 0,
        Small = 0,
        BasicStackPanel = 0,
        BasicBorder = 0,
        Container = 0,
        DashBordLeftItem = 0,
        ParentStackPanelIngredients = 0,
        StackPanel01 = 0,
        Vertical = 0,
        StackPanel10 = 0,
        BaseWithMargins = 0,
        ControlLbPopUp = 0,
        ControlTpWrapPanelWithPreviousNext = 0,
        Front = 0,
        Header = 0,
        Standard = 0,
        VerButtonTabControl = 0,
        WrapHorizontal = 0,

        // Keys of the customer, supplier, accounting, rate, payment, order and promotion pages (no style of their own).
        FieldInline = 0,
        Margin0_10_0_0 = 0,
        MarginLeft10_5_10_0 = 0,
        StandardFIeld = 0,
        TabContent = 0,
        VerticalRightStretch = 0,

        // Keys of the server configuration, scheduled execution, statistics, alerts and AI pages.
        Conversation = 0,
        DetailRight = 0,
        Legend = 0,
        Popup = 0,
        Spacing10 = 0,
        h35 = 0,
        h55 = 0,

        // Keys of the home page (no style of their own).
        MainMinimalHorizontal = 0,
        MainFatherDown = 0,
    }
}
