using System.Windows.Controls;

namespace VisualApplicationFramework
{
    public static partial class CiD
    {
        /// <summary>
        /// Adds a popup button (image and text) at the end of the panel and returns it.
        /// </summary>
        public static ButtonPopUp AddButtonPopUp(this Panel parent, string text, System.Drawing.Bitmap img)
        {
            ButtonPopUp button = new ButtonPopUp(text, img);
            parent.Children.Add(button);
            return button;
        }
    }
}
