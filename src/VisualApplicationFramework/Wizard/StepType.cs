using System;

namespace VisualApplicationFramework.Wizard
{
    /// <summary>
    /// What a wizard step offers in its PageWizard: SAVE shows the save button, NEXT and PREVIOUS
    /// the buttons that move to the step's next and previous pages, EDIT marks a step opened on a
    /// record that is already stored (AncestralStepWizard.IsEdit). The steps combine them, e.g.
    /// SAVE for a new record and SAVE | EDIT for a stored one. The other names are the callers'
    /// names for the same flags.
    /// </summary>
    [Flags]
    public enum StepType
    {
        NONE = 0,
        SAVE = 1,
        NEXT = 2,
        PREVIOUS = 4,
        EDIT = 8,

        None = NONE,
        Other = NONE,
        Empty = NONE,
        Left = NONE,

        General = SAVE,
        Normal = SAVE,
        All = SAVE,

        FIRST = EDIT,
        ServerMap = EDIT,
        HasTabServerMap = EDIT,
        Right = EDIT,

        Ok = SAVE,
        Information = SAVE,
        SINGLE_FORM = SAVE,
        Without = SAVE,
        OnlyNext = SAVE,
        Next = SAVE,
        Finish = SAVE,

        Cancel = NONE,
        NoSpecific = NONE,
        NEW = NONE,
        Insert = NONE,

        Page = EDIT,
        Delete = EDIT,
        Update = EDIT,
        Edit = EDIT,
        End = EDIT,

        DefaultPageWithDrawingServerSlave = SAVE,
        First = SAVE,
        Ending = SAVE,
        Base = SAVE,
        INFO = SAVE,
        Assortment = SAVE,
        FinishEnabled = SAVE,

        NoneStep = NONE,
        ADD = NONE,
        Add = NONE,
        BackDisabled = NONE,
        Aucun = NONE,

        ShowEnableToView = EDIT,
        Center = EDIT,
        Last = EDIT,
        View = EDIT,
        EPIMODIFICATION = EDIT,
        FinishHide = EDIT,
        Divers = EDIT,

        New = SAVE,
        Copy = EDIT,
        IDS = EDIT,
        WizardCloseCancel = NONE,

        // Names of the customer, supplier and accounting-account wizards.
        DrawingPage = SAVE,
        Validation = SAVE,
        Operation = SAVE,
        Rollback = EDIT,
        WIZARD_ACCOUNTING_ACCOUNTING = SAVE,

        // Names of the scheduled execution wizard.
        SnapsToDevice = NONE,
        Validate = SAVE,
        Back = PREVIOUS,
    }
}
