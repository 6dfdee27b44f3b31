using System;

namespace VisualApplicationFramework
{
    /// <summary>
    /// Keys of the styles for integer up/down boxes; <see cref="CiD.GetStyle{TDictionary}(TDictionary)"/> gives the
    /// style (IntegerUpDown) of a key. 0 (default) is the plain look; keys may be combined with |, and
    /// where two set the same property, the one declared later wins.
    /// </summary>
    [Flags]
    public enum IntegerUpDownDictionary
    {
        Program = 1,

        // Keys without a style of their own: the plain look.
        BasicStyle = 0,
        IntegerUpDown_Standard = 0,
        StackPanelPageWizard = 0,
        Normal = 0,
        IntegerUpDown0 = 0,
        Default = 0,
        Base = 0,

        // Keys of the customer, supplier, accounting, rate, payment, order and promotion pages (no style of their own).
        Standard = 0,
    }
}
