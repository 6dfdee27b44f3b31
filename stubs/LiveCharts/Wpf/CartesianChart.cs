// Stands in for LiveCharts.Wpf.CartesianChart of the LiveCharts chart library (not served by NuGet
// for this target): a renderer, so this plain control only holds what it is given.

using LiveCharts.Wpf.Charts.Base;

namespace LiveCharts.Wpf
{
    /// <summary>
    /// A chart on X and Y axes (lines, steps, columns).
    /// </summary>
    public class CartesianChart : Chart
    {
        public AxesCollection AxisX { get; set; }

        public AxesCollection AxisY { get; set; }
    }
}
