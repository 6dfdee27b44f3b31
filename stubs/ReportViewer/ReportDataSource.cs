// Stands in for Microsoft.Reporting.WinForms.ReportDataSource of the report viewer (not served by
// NuGet for this target): the rows of one data set of a report layout.

namespace Microsoft.Reporting.WinForms
{
    /// <summary>
    /// The rows (value) a report layout reads under a data set's name.
    /// </summary>
    public class ReportDataSource
    {
        public ReportDataSource(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; set; }

        public object Value { get; set; }
    }
}
