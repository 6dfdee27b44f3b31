// Stands in for LiveCharts.Wpf.Series of the LiveCharts chart library (not served by NuGet for
// this target): a renderer, so this only holds what the series is given.

using System;
using System.Windows.Media;

namespace LiveCharts.Wpf
{
    /// <summary>
    /// One series of a chart: its title, its values and how they are painted.
    /// </summary>
    public abstract class Series
    {
        public string Title { get; set; }

        public ChartValues<double> Values { get; set; }

        /// <summary>
        /// When true each point shows its value as a label.
        /// </summary>
        public bool DataLabels { get; set; }

        public Brush Fill { get; set; }

        public Brush Stroke { get; set; }

        public double StrokeThickness { get; set; }

        /// <summary>
        /// Gives the text of a point's label.
        /// </summary>
        public Func<ChartPoint, string> LabelPoint { get; set; }
    }
}
