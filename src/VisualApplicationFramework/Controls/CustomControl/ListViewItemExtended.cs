using System.Windows;
using System.Windows.Controls;

namespace VisualApplicationFramework.Controls.CustomControl
{
    /// <summary>
    /// A list view item that carries the object it shows, so a handler of the list can read the
    /// object back from the item.
    /// </summary>
    public class ListViewItemExtended<T> : ListViewItem
    {
        /// <summary>
        /// Creates the item for <paramref name="keyString"/>; with a <paramref name="parent"/> list
        /// the item is added to its items.
        /// </summary>
        public ListViewItemExtended(ItemsControl parent = null, T keyString = default, ListViewItemDictionary listViewItemDictionary = default)
        {
            Model = keyString;

            Style style = CiD.GetStyle(listViewItemDictionary);
            if (style != null)
                Style = style;

            parent?.Items.Add(this);
        }

        /// <summary>
        /// The promotion wizard's form: the item for <paramref name="keyItem"/>, styled by
        /// <paramref name="nameDictionary"/>, not added to a list.
        /// </summary>
        public ListViewItemExtended(T keyItem, ListViewItemDictionary nameDictionary)
            : this(null, keyItem, nameDictionary)
        {
        }

        /// <summary>
        /// The object this item shows.
        /// </summary>
        public T Model { get; }
    }
}
