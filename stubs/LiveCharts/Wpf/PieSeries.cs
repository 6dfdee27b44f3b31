// Stands in for LiveCharts.Wpf.PieSeries of the LiveCharts chart library (not served by NuGet
// for this target): a renderer, so this only holds what the series is given.

namespace LiveCharts.Wpf
{
    /// <summary>
    /// One slice of a pie: the series' value is the slice's size.
    /// </summary>
    public class PieSeries : Series
    {
    }
}
