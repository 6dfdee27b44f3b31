/*
 * Builds a popup button whose content is a horizontal row: a 24-pixel image when a bitmap is
 * given, then the vertically centred text, with fixed margin and padding.
 */
using System.Windows;
using System.Windows.Controls;

namespace VisualApplicationFramework
{
    /// <summary>
    /// A button of a popup: its image, then its text.
    /// </summary>
    public class ButtonPopUp : Button
    {
        public ButtonPopUp(string text, System.Drawing.Bitmap img)
        {
            StackPanel content = new StackPanel { Orientation = Orientation.Horizontal };
            // With a null bitmap the button holds only its text, and no space is left for an
            // image.
            if (img != null)
            {
                content.Children.Add(new Image { Source = ImageSourceFactory.FromBitmap(img), Width = 24, Height = 24, Margin = new Thickness(0, 0, 6, 0) });
            }
            content.Children.Add(new TextBlock { Text = text, VerticalAlignment = VerticalAlignment.Center });
            Content = content;
            Margin = new Thickness(4);
            Padding = new Thickness(6, 2, 6, 2);
        }
    }
}
