// Stands in for LiveCharts.Wpf.Axis of the LiveCharts chart library (not served by NuGet for this
// target): a renderer, so this only holds what the axis is given.

using System;
using System.Collections.Generic;

namespace LiveCharts.Wpf
{
    /// <summary>
    /// One axis of a cartesian chart: its range, its labels (one per point index, or made from the
    /// value by <see cref="LabelFormatter"/>) and its separator lines.
    /// </summary>
    public class Axis
    {
        public double MinValue { get; set; } = double.NaN;

        public Func<double, string> LabelFormatter { get; set; }

        public Separator Separator { get; set; }

        /// <summary>
        /// Angle of the labels in degrees.
        /// </summary>
        public double LabelsRotation { get; set; }

        public IList<string> Labels { get; set; }

        public bool ShowLabels { get; set; } = true;
    }
}
