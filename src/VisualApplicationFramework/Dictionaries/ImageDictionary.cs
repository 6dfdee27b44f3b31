using System;

namespace VisualApplicationFramework
{
    /// <summary>
    /// Keys of the styles for the images inside buttons; <see cref="CiD.GetStyle{TDictionary}(TDictionary)"/> gives the
    /// style (Image) of a key. 0 (default) is the plain look; keys may be combined with |, and
    /// where two set the same property, the one declared later wins.
    /// </summary>
    [Flags]
    public enum ImageDictionary
    {
        Search = 1,
        WithMeImage = 2,

        // Keys without a style of their own: the plain look.
        ToolBoxBt = 0,
        ImageSmall = 0,
        ImageBoonIcon = 0,
        Size30 = 0,
        Invio = 0,
        Default = 0,
        BASE_SEARCH = 0,
        ImageButtonWizard = 0,
        BasicImage = 0,
        Sfondo = 0,
        ButtonIntegratedImage = 0,
        CategoryImages = 0,
        Image_21 = 0,
        Image_30 = 0,
        LEFT = 0,
        SQUARE_LARGE_HEIGTH = 0,
        Subimages = 0,
        Text = 0,
        ImageWhite = 0,
        LitleMedium = 0,
        Normal = 0,
        Restaurant = 0,
        RestaurantUnsel = 0,
        Small = 0,
        ButtonRegular = 0,
        Load_IMG_16_Blue = 0,
        Image1 = 0,
        LayoutButtonMain = 0,
        Button_Image_Thin = 0,
        Button_Size = 0,
        G010_White = 0,
        ImageWaitress = 0,
        ManagmentIcon = 0,
        NSizeToolbar = 0,
        Png = 0,
        _20 = 0,
        ButtonTab = 0,
        DefaultMark = 0,
        Default_32_Img = 0,
        H3OnButton = 0,
        NONE = 0,
        NoPropDataGrid = 0,
        PageImportBufferAncestralNavigator = 0,
        Toolbar = 0,

        // Keys of the customer, supplier, accounting, rate, payment, order and promotion pages (no style of their own).
        BackImage = 0,
        ButtonWarpPanel = 0,
        CUSTOM = 0,
        Col1 = 0,
        DefaultPopUp = 0,
        ImageBackground = 0,
        ImageDeleteInline_Small = 0,
        ImageStandardThinner = 0,
        ImgBtnNavigator = 0,
        ImgButton = 0,
        Large = 0,
        Standard = 0,
        StandardWithSpace = 0,
        TabHeader = 0,
        _ImageA = 0,

        // Keys of the server configuration, scheduled execution, statistics, alerts and AI pages.
        AlertIcon = 0,
        Big = 0,
        IMG_WHITE_X24 = 0,
        Medium = 0,
        Null = 0,
        h25Class = 0,

        // Keys of the home page (no style of their own).
        TitleBar = 0,
        SmallWindowsIcone = 0,
        BlinkingButtonIcone = 0,
    }
}
