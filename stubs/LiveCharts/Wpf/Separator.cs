// Stands in for LiveCharts.Wpf.Separator of the LiveCharts chart library (not served by NuGet for
// this target): a renderer, so this only holds what it is given.

using System.Windows.Media;

namespace LiveCharts.Wpf
{
    /// <summary>
    /// The lines drawn across a chart from an axis, one every <see cref="Step"/> units.
    /// </summary>
    public class Separator
    {
        public double Step { get; set; }

        public double StrokeThickness { get; set; }

        public Brush Stroke { get; set; }
    }
}
