// Stands in for Microsoft.Reporting.WinForms.LocalReport of the report viewer (not served by
// NuGet for this target): holds the layout, the parameters and the data sources of a report; it
// renders nothing.

using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Reporting.WinForms
{
    /// <summary>
    /// A report to show: the layout file, its parameters and its data sources.
    /// </summary>
    public class LocalReport
    {
        private readonly List<ReportParameter> _parameters = new List<ReportParameter>();

        /// <summary>
        /// The layout file of the report.
        /// </summary>
        public string ReportPath { get; set; }

        public IList<ReportDataSource> DataSources { get; } = new List<ReportDataSource>();

        /// <summary>
        /// Sets the parameters; one given again under the same name replaces the earlier value.
        /// </summary>
        public void SetParameters(IEnumerable<ReportParameter> parameters)
        {
            foreach (ReportParameter parameter in parameters ?? Enumerable.Empty<ReportParameter>())
            {
                _parameters.RemoveAll(r => r.Name == parameter.Name);
                _parameters.Add(parameter);
            }
        }

        /// <summary>
        /// The parameters set so far.
        /// </summary>
        public IList<ReportParameter> GetParameters()
        {
            return _parameters.ToList();
        }
    }
}
