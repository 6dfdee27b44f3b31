using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using LiveCharts;
using LiveCharts.Wpf;

namespace VisualApplicationFramework
{
    public static partial class CiD
    {
        #region Charts

        /// <summary>
        /// Adds a column chart of <paramref name="series"/>: one column per label of
        /// <paramref name="labels"/> (turned by <paramref name="labelsRotation"/> degrees), the Y
        /// axis from zero with its values shown by <paramref name="labelFormatter"/> and a line
        /// every <paramref name="step"/>, the legend on the right.
        /// </summary>
        public static CartesianChart AddCharColumns(this FrameworkElement parent, SeriesCollection series, string[] labels,
            Func<double, string> labelFormatter, double step, double labelsRotation = 0)
        {
            CartesianChart chart = new CartesianChart
            {
                Series = series,
                LegendLocation = LegendLocation.Right,
                AxisY = new AxesCollection
                {
                    new Axis
                    {
                        MinValue = 0,
                        LabelFormatter = labelFormatter,
                        Separator = new LiveCharts.Wpf.Separator { Step = step, StrokeThickness = 2, Stroke = new SolidColorBrush(Colors.Gray) }
                    }
                },
                AxisX = new AxesCollection
                {
                    new Axis
                    {
                        LabelsRotation = labelsRotation,
                        Labels = labels,
                        ShowLabels = true,
                        Separator = new LiveCharts.Wpf.Separator { Stroke = new SolidColorBrush(Colors.Transparent), StrokeThickness = 0 }
                    }
                }
            };
            addToParent(parent, chart);
            return chart;
        }

        /// <summary>
        /// Adds a chart of <paramref name="series"/> (lines or columns) on the X labels
        /// <paramref name="labels"/>, the Y values shown by <paramref name="labelFormatter"/>. It has
        /// no legend of its own: the caller adds one with <see cref="AddCharLegendItem"/>.
        /// </summary>
        public static CartesianChart AddCharCartesian(this FrameworkElement parent, SeriesCollection series, string[] labels,
            Func<double, string> labelFormatter)
        {
            CartesianChart chart = new CartesianChart
            {
                Series = series,
                LegendLocation = LegendLocation.None,
                AxisY = new AxesCollection { new Axis { LabelFormatter = labelFormatter } },
                AxisX = new AxesCollection { new Axis { Labels = labels, ShowLabels = true } }
            };
            addToParent(parent, chart);
            return chart;
        }

        /// <summary>
        /// Adds a pie whose slices are the PieSeries of <paramref name="series"/>. It has no
        /// legend of its own: the caller adds one with <see cref="AddCharLegendItem"/>.
        /// </summary>
        public static PieChart AddCharPie(this FrameworkElement parent, SeriesCollection series)
        {
            PieChart chart = new PieChart { Series = series, LegendLocation = LegendLocation.None };
            addToParent(parent, chart);
            return chart;
        }

        /// <summary>
        /// Adds one line of a chart's legend: a square of the series' colour
        /// <paramref name="brush"/> followed by <paramref name="text"/>.
        /// </summary>
        public static StackPanel AddCharLegendItem(this FrameworkElement parent, Brush brush, string text)
        {
            StackPanel item = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(3) };
            item.Children.Add(new Rectangle { Width = 12, Height = 12, Fill = brush, Margin = new Thickness(0, 0, 6, 0), VerticalAlignment = VerticalAlignment.Center });
            item.Children.Add(new TextBlock { Text = text, VerticalAlignment = VerticalAlignment.Center });
            addToParent(parent, item);
            return item;
        }

        #endregion Charts
    }
}
