namespace VisualApplicationFramework
{
    /// <summary>
    /// What a <see cref="PopUp"/> tells the user: it sets the caption, the sign beside the message
    /// and the buttons. Other spellings the pages use are aliases of the same member.
    /// </summary>
    public enum TypePopUp
    {
        /// <summary>Something failed; an OK button.</summary>
        Error = 0,
        ERROR = Error,
        error = Error,
        BadWithMenu = Error,

        /// <summary>The user must correct something before going on; an OK button.</summary>
        Warning = 1,
        WARNING = Warning,
        warning = Warning,
        Exclamation = Warning,

        /// <summary>Something went as asked; an OK button.</summary>
        Information = 2,
        Notify = Information,

        /// <summary>The message alone, with no caption or sign, and an OK button.</summary>
        OkOnly = 3,

        /// <summary>A question: Yes (dialog result true) and No buttons.</summary>
        YesNo = 4,

        // Other names the pages use for the same popups.
        Close = Error,
        _1Button_INV = Error,
        Alert = Warning,
        Advice = Warning,
        Info = Information,
        Question = YesNo,
        Normal = OkOnly,
        OwnedSelection = OkOnly,
        Confirmation = YesNo,
        Content = YesNo,
        Error_Image_White = Error,
        adviceError = Error,
        OnlyText = OkOnly,
        White_Wrap = OkOnly,
        General = OkOnly,
        Controls_YesNo = YesNo,
        QUESTION = YesNo,
        Warning_YesNo = YesNo,
        okQ = YesNo,

        // Names of the customer, supplier, payment, order and promotion pages (a popup with controls to fill is a YesNo one: Yes confirms them).
        OK = OkOnly,
        CLOSE = Close,
        YESNO = YesNo,
        Input = YesNo,
        Success = Information,
        Request = YesNo,
        ALERT = Warning,
        AlertOK = Warning,
        AlertYesNo = YesNo,
        CHECK = Information,
        COMBO = YesNo,
        Custom = YesNo,
        Done = Information,
        GENERIC_ERROR = Error,
        GENERIC_FAULT = Error,
        GENERIC_INFORMATIVE = Information,
        GENERIC_QUESTION_YES_NO = YesNo,
        INFORMATION = Information,
        NewNote = YesNo,
        OK_Icon_Info_Message_Animate = Information,
        Wait = OkOnly,
        YesNo_Icon_Info_Message_Animate = YesNo,
        attention = Warning,
        info = Information,
        question = YesNo,
        questionYesNo = YesNo,

        // Names of the configuration pages (a popup with controls to fill is a YesNo one: Yes confirms them).
        AcceptOnly = Error,
        AllErrors = Error,
        Erorr = Error,
        FAIL = Error,
        Ko = Error,
        tpError = Error,
        Attention = Warning,
        WARNINGOK = Warning,
        W200xH100 = Warning,
        W400xH300 = YesNo,
        yesno = YesNo,

        // Names of the scheduled execution, server configuration and assistant pages.
        Exp = Error,
        Right = Information,
        NO_NO = YesNo,

        // Names of the document and import buffer pages (a popup with controls to fill is a YesNo one: Yes confirms them).
        Edit = YesNo,
        yesNo = YesNo,
        Confirm = YesNo,
        OkCancel = YesNo,
        OkSignal = Information,
        YesNoReject = YesNo,
        Init = YesNo,
        AlarmClock = Warning,
        Negative = Error,
        Positive = Information,
        YellowCyan = Error,
        INFO = Information,
        INPUTRIGHT = YesNo,
        Type_0 = Information,
        Type_1 = Warning,
        Type_2 = Error,
        Type_3 = YesNo,
        Type_4 = YesNo,
        Filter = YesNo,
        // Names of the documents list (input: a popup with controls to fill).
        CONFIRM = YesNo,
        PopUp_Image = Information,
        input = YesNo,
        required = Warning,
        general = Information,

        // Names of the inventory, adjustment and packing slip wizards (a popup with controls to fill is a YesNo one: Yes confirms them).
        INPUTCOMBOBOX = YesNo,
        InsertValue = YesNo,
        YesOrNo = YesNo,
        Stop = Error,
        Notification = Information,
        MessageOfLowImportance = Information,
        AcceptDataTextReadOnly = OkOnly,
        ProgressIndeterminateWithText = OkOnly,
        ComboBox = YesNo,
        ChoiceMenu = OkOnly,

        // Names of the supplier invoice wizard and the AI reading (a popup with controls to fill is a YesNo one: Yes confirms them).
        message = Warning,
        Error_ = Error,
        confirm = YesNo,
        custom = YesNo,
        Form = YesNo,
        ConfirmationAlert = YesNo,
        Search = YesNo,
        Prompt = YesNo,
        NewItemDocument = YesNo,
        List = YesNo,
        ButtonChoice = OkOnly,

        // Names of the home page (a popup with controls to fill is a YesNo one: Yes confirms them).
        PopUp = YesNo,
    }
}
