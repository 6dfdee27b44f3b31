using System;

namespace VisualApplicationFramework
{
    /// <summary>
    /// Keys of the styles for windows (pop-ups, wizards, discovery windows); <see cref="CiD.GetStyle{TDictionary}(TDictionary)"/> gives the
    /// style (Window) of a key. 0 (default) is the plain look; keys may be combined with |, and
    /// where two set the same property, the one declared later wins.
    /// </summary>
    [Flags]
    public enum WindowsDictionary
    {
        DefaultPopUp = 1,
        WithMeWindow = 2,
        WizProcurement_VatType = 4,
        ItemDiscovery = 8,
        EnumModuleDictionary = 16,
        Discovery = 32,
        WindowsAvvisi = 64,
        DISCOVERY = Discovery,

        // Keys without a style of their own: the plain look.
        WIZ_PRODUCT_MOVMENT_DOCUMENT = 0,
        PopUpWithButton = 0,
        Header = 0,
        Normal = 0,
        PopUp = 0,
        Std_POPUP = 0,
        Std_WIZ = 0,
        WindowsClientUser = 0,
        WizTwoPagePopup = 0,
        Maximized = 0,
        PopUpDefault = 0,
        StandardMessage = 0,
        WindowO = 0,
        Wizard = 0,
        ERROR_Regular = 0,
        Window1 = 0,
        PopUp_BDR_Red = 0,
        Wizard_BDR_Red = 0,
        B035_B01_Red = 0,
        Base = 0,
        ContentControl = 0,
        CynerenWindow = 0,
        DetailsWithoutSaveButton = 0,
        ErrorValidation = 0,
        GenericPopupBig = 0,
        PageWizard_Base = 0,
        Small = 0,
        WhitePanelWizard = 0,
        _1 = 0,
        _8 = 0,
        ALERT_DIALOG_BOX = 0,
        CenterPage = 0,
        Default = 0,
        Documents = 0,
        History = 0,
        List8 = 0,
        MediumVerySmall = 0,
        OK_CANCEL_b = 0,
        PageSimpleItemWizard = 0,
        PopUpSmall = 0,
        PopUp_Img_Green = 0,
        Popup = 0,
        Standard = 0,
        Standard60 = 0,
        VeryMedium = 0,

        // Keys of the customer, supplier, accounting, rate, payment, order and promotion pages (no style of their own).
        DELETE_ERROR = 0,
        MaxWidth1140Height800Max = 0,
        WindowsMenu = 0,
        _Windows9 = 0,

        // Keys of the server configuration, scheduled execution, statistics, alerts and AI pages.
        PopUpWithQuestion = 0,
        Popup_Windows = 0,
    }
}
