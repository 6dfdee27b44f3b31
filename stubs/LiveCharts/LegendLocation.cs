// Stands in for LiveCharts.LegendLocation of the LiveCharts chart library (not served by NuGet
// for this target).

namespace LiveCharts
{
    /// <summary>
    /// Where a chart shows its legend.
    /// </summary>
    public enum LegendLocation
    {
        None,
        Top,
        Bottom,
        Left,
        Right
    }
}
