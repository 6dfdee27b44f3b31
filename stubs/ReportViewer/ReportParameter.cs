// Stands in for Microsoft.Reporting.WinForms.ReportParameter of the report viewer (not served by
// NuGet for this target): a named parameter a report layout reads.

using System.Collections.Generic;

namespace Microsoft.Reporting.WinForms
{
    /// <summary>
    /// A report parameter: its name and its value.
    /// </summary>
    public class ReportParameter
    {
        public ReportParameter(string name, string value)
        {
            Name = name;
            Values = new List<string> { value };
        }

        public string Name { get; set; }

        public List<string> Values { get; }
    }
}
