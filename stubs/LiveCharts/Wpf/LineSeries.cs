// Stands in for LiveCharts.Wpf.LineSeries of the LiveCharts chart library (not served by NuGet
// for this target): a renderer, so this only holds what the series is given.

namespace LiveCharts.Wpf
{
    /// <summary>
    /// A series drawn as a line through its points.
    /// </summary>
    public class LineSeries : Series
    {
        /// <summary>
        /// 0 draws straight segments, 1 the smoothest curve.
        /// </summary>
        public double LineSmoothness { get; set; }

        /// <summary>
        /// Size of the mark on each point; 0 draws none.
        /// </summary>
        public double PointGeometrySize { get; set; }
    }
}
