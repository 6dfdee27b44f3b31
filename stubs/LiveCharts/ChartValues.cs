// Stands in for LiveCharts.ChartValues<T> of the LiveCharts chart library (not served by NuGet
// for this target): the values of one series, held as they are.

using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace LiveCharts
{
    /// <summary>
    /// The values of one series, one per point, in order.
    /// </summary>
    public class ChartValues<T> : ObservableCollection<T>
    {
        public ChartValues()
        {
        }

        public ChartValues(IEnumerable<T> values)
            : base(values)
        {
        }
    }
}
