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
        Empty = NONE,
        Left = NONE,

        General = SAVE,
        Normal = SAVE,
        All = SAVE,

        FIRST = EDIT,
        ServerMap = EDIT,
        HasTabServerMap = EDIT,
        Right = EDIT,
    }
}
