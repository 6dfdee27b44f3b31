// Stands in for LiveCharts.Wpf.Charts.Base.Chart of the LiveCharts chart library (not served by
// NuGet for this target): a renderer, so this plain control only holds what it is given.

using System.Windows.Controls;

namespace LiveCharts.Wpf.Charts.Base
{
    /// <summary>
    /// A chart: the control that shows its series and legend.
    /// </summary>
    public abstract class Chart : Control
    {
        public SeriesCollection Series { get; set; }

        public LegendLocation LegendLocation { get; set; }
    }
}
