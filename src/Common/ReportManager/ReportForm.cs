using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Common.GlobalProperties;
using Microsoft.Reporting.WinForms;
using ReportManager.Enum;

namespace ReportManager
{
    /// <summary>
    /// The window that shows a report: a report viewer given the layout file, the parameters and
    /// the data sources. Layouts are read from the client's ReportModel\Layout folder, named after
    /// the layout (a path under that folder for the label templates).
    /// </summary>
    public class ReportForm : Form
    {
        #region Members

        private readonly ReportViewer _reportViewer;

        #endregion Members

        #region Constructors

        /// <param name="layout">The layout to show.</param>
        /// <param name="parameters">The layout's parameters.</param>
        /// <param name="dataSources">The data sources, each under its data set's name.</param>
        public ReportForm(ReportsLayout layout, IEnumerable<ReportParameter> parameters, ReportDataSource[] dataSources)
            : this(layout.ToString(), parameters, dataSources)
        {
        }

        /// <summary>
        /// A report whose layout reads one data set, filled with rows.
        /// </summary>
        public ReportForm(ReportsLayout layout, Datasets dataset, IEnumerable<ReportParameter> parameters, IEnumerable rows)
            : this(layout.ToString(), dataset, parameters, rows)
        {
        }

        /// <summary>
        /// A report whose layout, named by its path under the layout folder, reads one data set,
        /// filled with rows.
        /// </summary>
        public ReportForm(string layout, Datasets dataset, IEnumerable<ReportParameter> parameters, IEnumerable rows)
            : this(layout, parameters, new[] { new ReportDataSource(dataset.ToString(), rows) })
        {
        }

        private ReportForm(string layout, IEnumerable<ReportParameter> parameters, ReportDataSource[] dataSources)
        {
            Text = layout;
            Width = 1000;
            Height = 750;
            StartPosition = FormStartPosition.CenterScreen;

            _reportViewer = new ReportViewer { Dock = DockStyle.Fill };
            _reportViewer.LocalReport.ReportPath = layoutPath(layout);
            foreach (ReportDataSource dataSource in dataSources ?? new ReportDataSource[0])
                _reportViewer.LocalReport.DataSources.Add(dataSource);
            if (parameters != null)
                _reportViewer.LocalReport.SetParameters(parameters);
            Controls.Add(_reportViewer);

            Load += (sender, e) => _reportViewer.RefreshReport();
        }

        #endregion Constructors

        #region Private

        private static string layoutPath(string layout)
        {
            string basePath = GlobalProperty.Instance().ClientBasePath ?? AppContext.BaseDirectory;
            return Path.Combine(basePath, "ReportModel", "Layout", layout + ".rdl");
        }

        #endregion Private
    }
}
