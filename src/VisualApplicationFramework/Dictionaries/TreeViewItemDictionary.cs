using System;

namespace VisualApplicationFramework
{
    /// <summary>
    /// Keys of the styles for the items of the tree pages; <see cref="CiD.GetStyle{TDictionary}(TDictionary)"/>
    /// gives the style (TreeViewItem) of a key. 0 (default) is the plain look; keys may be
    /// combined with |, and where two set the same property, the one declared later wins.
    /// </summary>
    [Flags]
    public enum TreeViewItemDictionary
    {
        Standard = 1,
        Restaurant = 2,
        TreeViewStandardThin = 4,
    }
}
