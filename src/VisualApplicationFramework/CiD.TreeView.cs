using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace VisualApplicationFramework
{
    public static partial class CiD
    {
        #region Tree

        /// <summary>
        /// Adds to <paramref name="parent"/> (the TreeView or a TreeViewItem) an item whose header
        /// is a DockPanel holding <paramref name="img"/> and <paramref name="text"/>, docked left;
        /// the pages add their buttons to that panel, docked right. With an
        /// <paramref name="index"/> the item is inserted at that position, otherwise it is added
        /// last. <paramref name="bold"/> shows the text in bold.
        /// </summary>
        public static TreeViewItem AddTreeViewItemStandard(this ItemsControl parent, string text, byte[] img,
            TreeViewItemDictionary treeViewItemDictionary = default,
            ImageDictionary imageDictionary = default,
            LabelDictionary labelDictionary = default,
            int? index = null,
            bool bold = false)
        {
            DockPanel header = new DockPanel { LastChildFill = false };

            Image image = new Image { Source = ImageSourceFactory.FromBytes(img), Width = 20, Height = 20, Margin = new Thickness(0, 0, 4, 0) };
            applyStyle(image, imageDictionary);
            DockPanel.SetDock(image, Dock.Left);
            header.Children.Add(image);

            Label label = AddLabel(null, text, labelDictionary);
            if (bold)
                label.FontWeight = FontWeights.Bold;
            label.VerticalAlignment = VerticalAlignment.Center;
            DockPanel.SetDock(label, Dock.Left);
            header.Children.Add(label);

            TreeViewItem treeViewItem = new TreeViewItem { Header = header };
            applyStyle(treeViewItem, treeViewItemDictionary);

            if (parent != null)
            {
                if (index.HasValue && index.Value >= 0 && index.Value <= parent.Items.Count)
                    parent.Items.Insert(index.Value, treeViewItem);
                else
                    parent.Items.Add(treeViewItem);
            }
            return treeViewItem;
        }

        /// <summary>
        /// The nearest element above <paramref name="element"/> (not the element itself) that is a
        /// <typeparamref name="T"/>, or null. It climbs the logical tree, which holds the items and
        /// headers the pages build, and the visual tree where an element (a part of a template)
        /// has no logical parent.
        /// </summary>
        public static T SearchParent<T>(this DependencyObject element) where T : class
        {
            DependencyObject current = element;
            while (current != null)
            {
                DependencyObject parent = LogicalTreeHelper.GetParent(current);
                if (parent == null && (current is Visual || current is System.Windows.Media.Media3D.Visual3D))
                    parent = VisualTreeHelper.GetParent(current);

                if (parent is T found)
                    return found;

                current = parent;
            }
            return null;
        }

        #endregion Tree
    }
}
