// Stands in for LiveCharts.Wpf.AxesCollection of the LiveCharts chart library (not served by
// NuGet for this target): the axes a chart is given, held as they are.

using System.Collections.ObjectModel;

namespace LiveCharts.Wpf
{
    /// <summary>
    /// The axes of one direction (X or Y) of a cartesian chart.
    /// </summary>
    public class AxesCollection : ObservableCollection<Axis>
    {
    }
}
