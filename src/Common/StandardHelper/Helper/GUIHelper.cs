using System.Windows;
using System.Windows.Controls;

namespace StandardHelper.Helper
{
    /// <summary>
    /// Sizes of controls, measured as WPF lays them out.
    /// </summary>
    public static class GUIHelper
    {
        /// <summary>
        /// The width the text block needs to show its whole text, as a grid column's width.
        /// </summary>
        public static DataGridLength GetWidhtOfTextBlock(TextBlock textBlock)
        {
            textBlock.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            return new DataGridLength(textBlock.DesiredSize.Width, DataGridLengthUnitType.Pixel);
        }
    }
}
