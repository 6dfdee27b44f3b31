using System.Windows;
using System.Windows.Controls;

namespace VisualApplicationFramework
{
    public static partial class CiD
    {
        #region Home

        /// <summary>
        /// Adds one of the home page's menu buttons (image over text) to the group's panel.
        /// </summary>
        public static Button AddButtonHomePanel(GroupBox group, string text, byte[] img)
        {
            StackPanel content = new StackPanel { Orientation = Orientation.Vertical };
            content.Children.Add(new Image { Source = ImageSourceFactory.FromBytes(img), Width = 48, Height = 48 });
            content.Children.Add(new TextBlock { Text = text, TextWrapping = TextWrapping.Wrap, TextAlignment = TextAlignment.Center, MaxWidth = 110 });
            Button button = new Button { Content = content, Width = 120, Height = 100, Margin = new Thickness(5) };
            addToParent(group.Content as Panel ?? (FrameworkElement)group, button);
            return button;
        }

        /// <summary>
        /// Adds an image (the bytes of an image file).
        /// </summary>
        public static Image AddImage(this FrameworkElement parent, byte[] img, ImageDictionary imageDictionary = default)
        {
            Image image = new Image { Source = ImageSourceFactory.FromBytes(img), Width = 20, Height = 20, Margin = new Thickness(3) };
            applyStyle(image, imageDictionary);
            addToParent(parent, image);
            return image;
        }

        /// <summary>
        /// Adds a caption and a value side by side in the same style; returns the two labels, the
        /// caption first.
        /// </summary>
        public static Label[] AddDoubleLabelBase(this FrameworkElement parent, string label, string value, LabelDictionary labelDictionary = default)
        {
            return AddDoubleLabelBaseStyle(parent, label, value, labelDictionary, labelDictionary);
        }

        #endregion Home
    }
}
