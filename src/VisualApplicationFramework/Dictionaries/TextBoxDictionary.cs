using System;

namespace VisualApplicationFramework
{
    /// <summary>
    /// Keys of the styles for text boxes; <see cref="CiD.GetStyle{TDictionary}(TDictionary)"/> gives the
    /// style (TextBox) of a key. 0 (default) is the plain look; keys may be combined with |, and
    /// where two set the same property, the one declared later wins.
    /// </summary>
    [Flags]
    public enum TextBoxDictionary
    {
        WizardTextBox = 1,
        Action = 2,
        Right = 4,
        Multiline = 8,

        // Keys without a style of their own: the plain look.
        TextBoxPrefix = 0,
        Searchtext = 0,
        TextBoxWizard = 0,
        TextBoxID = 0,
        NonNumberOnly = 0,
        Sfondo = 0,
        BasicStyle = 0,
        CustomerData = 0,
        Default = 0,
        TEXT_BOX_LARGE_HEIGHT = 0,
        TextBox01 = 0,
        TextBox_Standard = 0,
        FilterTextBox = 0,
        Normal = 0,
        StackPanelPageWizard = 0,
        _200px = 0,
        DefaultText = 0,
        ReadWrite = 0,
        TextBox0 = 0,
        Search_TXT_Red = 0,
        Medium = 0,
        DefaultBox = 0,
        FastTab_TextBox = 0,
        FilterTextBoxLarge = 0,
        FixedFontSize = 0,
        G00 = 0,
        Large = 0,
        None = 0,
        _0 = 0,
        _1 = 0,
        AcceptsReturn = 0,
        Big = 0,
        Discount = 0,
        FieldCode = 0,
        H10 = 0,
        H2ReadOnly = 0,
        NULL = 0,
        PageAccounting = 0,
        SUPERBIG_ALFANUMERIC = 0,
        Small = 0,
        TXT_DEFAULT = 0,
        TextBoxWithButton = 0,

        // Keys of the customer, supplier, accounting, rate, payment, order and promotion pages (no style of their own).
        CUSTOM = 0,
        Col0 = 0,
        DefaultTextBox = 0,
        Description = 0,
        Descrizione = 0,
        FilterCode = 0,
        INSTANCE = 0,
        Lingua_Modello_Nazione = 0,
        LostFocus = 0,
        MultiLine = 0,
        Nation = 0,
        ReferenceMedium_Inside = 0,
        Standard = 0,
        StandardSingleRow = 0,
        StandardWithButton = 0,
        _TextA = 0,

        // Keys of the server configuration, scheduled execution, statistics, alerts and AI pages.
        Bold = 0,
        Plain = 0,
        Stretch = 0,
        TextBox36Search = 0,

        // Keys of the home page (no style of their own).
        General = 0,
    }
}
