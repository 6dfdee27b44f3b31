// Stands in for LiveCharts.SeriesCollection of the LiveCharts chart library (not served by NuGet
// for this target): the series a chart is given, held as they are.

using System.Collections.ObjectModel;
using LiveCharts.Wpf;

namespace LiveCharts
{
    /// <summary>
    /// The series of a chart, in the order they were added.
    /// </summary>
    public class SeriesCollection : ObservableCollection<Series>
    {
    }
}
