using System;

namespace VisualApplicationFramework
{
    /// <summary>
    /// Keys of the styles for list view items; <see cref="CiD.GetStyle{TDictionary}(TDictionary)"/> gives the
    /// style (ListViewItem) of a key. 0 (default) is the plain look; keys may be combined with |, and
    /// where two set the same property, the one declared later wins.
    /// </summary>
    [Flags]
    public enum ListViewItemDictionary
    {
        Default = 1,

        // Keys without a style of their own: the plain look.
        BasicListViewItemExtended = 0,
        EmptyItem = 0,

        // Keys of the customer, supplier, accounting, rate, payment, order and promotion pages (no style of their own).
        Standard = 0,
    }
}
