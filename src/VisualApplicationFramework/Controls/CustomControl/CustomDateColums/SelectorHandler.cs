using System.Windows;

namespace VisualApplicationFramework.Controls.CustomControl.CustomDateColums
{
    /// <summary>
    /// Called by a DataGridCheckBoxColumnCustom after the user ticks or unticks a row, or the
    /// check-all box in its header; sender is the check box that was clicked.
    /// </summary>
    public delegate void SelectorHandler(object sender, RoutedEventArgs e);
}
