// Stands in for LiveCharts.Wpf.StepLineSeries of the LiveCharts chart library (not served by
// NuGet for this target): a renderer, so this only holds what the series is given.

namespace LiveCharts.Wpf
{
    /// <summary>
    /// A series drawn as steps: each value holds until the next point.
    /// </summary>
    public class StepLineSeries : Series
    {
    }
}
