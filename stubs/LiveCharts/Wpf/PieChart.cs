// Stands in for LiveCharts.Wpf.PieChart of the LiveCharts chart library (not served by NuGet for
// this target): a renderer, so this plain control only holds what it is given.

using LiveCharts.Wpf.Charts.Base;

namespace LiveCharts.Wpf
{
    /// <summary>
    /// A pie: each PieSeries of its Series is one slice.
    /// </summary>
    public class PieChart : Chart
    {
    }
}
