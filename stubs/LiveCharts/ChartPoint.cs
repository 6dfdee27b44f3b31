// Stands in for LiveCharts.ChartPoint of the LiveCharts chart library (not served by NuGet for
// this target): one point of a series as handed to a label formatter.

namespace LiveCharts
{
    /// <summary>
    /// One point of a series; <see cref="Participation"/> is its share of the total of a pie
    /// (0..1).
    /// </summary>
    public class ChartPoint
    {
        public double Participation { get; set; }
    }
}
