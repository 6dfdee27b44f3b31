// Stands in for Microsoft.Reporting.WinForms.ReportViewer, the report viewer control (not served
// by NuGet for this target). It is a renderer, so this plain stand-in holds the report it is
// given (LocalReport) and shows its layout's name in place of the rendered pages.

using System.IO;
using System.Windows.Forms;

namespace Microsoft.Reporting.WinForms
{
    /// <summary>
    /// The control that shows LocalReport.
    /// </summary>
    public class ReportViewer : UserControl
    {
        private readonly Label _lblReport;

        public ReportViewer()
        {
            _lblReport = new Label { Dock = DockStyle.Fill };
            Controls.Add(_lblReport);
        }

        public LocalReport LocalReport { get; } = new LocalReport();

        /// <summary>
        /// Shows the report as it is set now.
        /// </summary>
        public void RefreshReport()
        {
            _lblReport.Text = Path.GetFileNameWithoutExtension(LocalReport.ReportPath ?? string.Empty);
        }
    }
}
