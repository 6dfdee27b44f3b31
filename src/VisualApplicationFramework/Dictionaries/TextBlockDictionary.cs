using System;

namespace VisualApplicationFramework
{
    /// <summary>
    /// Keys of the styles for text blocks; <see cref="CiD.GetStyle{TDictionary}(TDictionary)"/> gives the
    /// style (TextBlock) of a key. 0 (default) is the plain look; keys may be combined with |, and
    /// where two set the same property, the one declared later wins.
    /// </summary>
    [Flags]
    public enum TextBlockDictionary
    {
        DefaultTextBlock = 1,
        Message = 2,

        // Keys without a style of their own: the plain look.
        TextBlockProductAKASearch = 0,
        BasicTextBlock = 0,
        Header = 0,
        TextMedium = 0,
        TextNormal = 0,
        Button_Label = 0,
        Button_Label_Wrap = 0,
        First = 0,
        Title = 0,
        Center = 0,
        StandardMessageError = 0,
        ERROR_Regular = 0,
        TextBlock0 = 0,
        PopUp_TXT_Red = 0,
        TextBlock14 = 0,
        Label4 = 0,
        TextBlockGeneral = 0,
        Label1 = 0,
        Normal = 0,
        _0 = 0,
        _12 = 0,
        CENTERED = 0,
        Default = 0,
        Empty = 0,
        H1_Standard = 0,
        Label_SetDiscountRows = 0,
        Label_TextBlock_Main = 0,
        List0 = 0,
        List14 = 0,
        None = 0,
        OrderError = 0,
        PopUpSmart = 0,
        Popup = 0,
        SectionTitle = 0,
        TBKDEFAULT = 0,
        XSmall = 0,
        Left_Small = 0,

        // Keys of the customer, supplier, accounting, rate, payment, order and promotion pages (no style of their own).
        CUSTOM = 0,
        Col14 = 0,
        PopUpMessage = 0,
        Standard = 0,

        // Keys of the server configuration, scheduled execution, statistics, alerts and AI pages.
        AlertsBannerLine = 0,
        AlertsBannerTitle = 0,
        AlertsLevelAvviso = 4,
        AlertsLevelCritico = 8,
        AlertsLevelInfo = 16,
        Bold = 0,
        CausalDescription = 0,
        ChartTitle = 0,
        Description = 0,
        ItemListTitle = 0,
        Plain = 0,
        PopUpDocumentes = 0,
        PopUpTitleQuestion = 0,
        SmallSubtitle700 = 0,
        SubScript = 0,
        Wrap = 0,
        DocumentLine = 0,

        // Keys of the home page (no style of their own).
        RedIconValue = 0,
        General = 0,
    }
}
