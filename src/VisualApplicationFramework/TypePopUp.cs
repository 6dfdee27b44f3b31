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
        YesNo = 4
    }
}
