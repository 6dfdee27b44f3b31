using System.Windows.Controls;

namespace VisualApplicationFramework.Controls.CustomControl
{
    /// <summary>
    /// The framework's button: an image, optionally followed by a caption. Image is the image
    /// control itself, so a page can change the picture the button shows (e.g. a record's image).
    /// </summary>
    public class ButtonCust : Button
    {
        /// <summary>
        /// The look of a button docked at the right end of a row.
        /// </summary>
        public const ButtonDictionary Right = ButtonDictionary.Right;

        public ButtonCust(Image image, Label label)
        {
            Image = image;
            Label = label;

            StackPanel content = new StackPanel { Orientation = Orientation.Horizontal };
            content.Children.Add(image);
            if (label != null)
                content.Children.Add(label);
            Content = content;
        }

        /// <summary>
        /// The image the button shows.
        /// </summary>
        public Image Image { get; private set; }

        /// <summary>
        /// The caption after the image; null for an image-only button.
        /// </summary>
        public Label Label { get; private set; }
    }
}
