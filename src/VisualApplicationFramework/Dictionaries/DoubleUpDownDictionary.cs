using System;

namespace VisualApplicationFramework
{
    /// <summary>
    /// Keys of the styles for decimal up-downs; <see cref="CiD.GetStyle{TDictionary}(TDictionary)"/> gives the
    /// style of a key. 0 (default) is the plain look; a key without a style of its own is 0 too.
    /// </summary>
    [Flags]
    public enum DoubleUpDownDictionary
    {
        BasicStyle = 0,
        Default = 0,
        Normal = 0,

        // Keys without a style of their own: the plain look.
        StackPanelPageWizard = 0,
        BigCurrencyCode = 0,

        // Keys of the customer, supplier, accounting, rate, payment, order and promotion pages (no style of their own).
        Standard = 0,
    }
}
