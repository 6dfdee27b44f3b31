// Stands in for LiveCharts.Wpf.ColumnSeries of the LiveCharts chart library (not served by NuGet
// for this target): a renderer, so this only holds what the series is given.

namespace LiveCharts.Wpf
{
    /// <summary>
    /// A series drawn as one column per point.
    /// </summary>
    public class ColumnSeries : Series
    {
        public double MaxColumnWidth { get; set; }

        /// <summary>
        /// Space between the columns of the series.
        /// </summary>
        public double ColumnPadding { get; set; }
    }
}
