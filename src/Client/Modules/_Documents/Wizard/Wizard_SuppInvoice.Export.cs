/*
 * Builds the supplier invoice's printout and opens it in a report window. Each line of the current
 * model becomes a report line; a packing-slip line with a nonzero DocumentRef ID also has its slip
 * fetched from the service, and the slip's lines are inserted after it, closed by a separator
 * line. VAT rows are summed per rate from the lines that carry the amounts, then listed by
 * ascending rate with the net worked back out of the gross. Any exception along the way is logged,
 * and no report is opened.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Common.Enum;
using Common.Helper;
using Common.Model;
using Common.StringFormat;
using ReportManager;
using ReportManager.Enum;
using ReportManager.ReportModel.ReportModel;

namespace Client.Modules._Documents.Wizard
{
    /// <summary>
    /// The Export button of the supplier invoice: the invoice printed on the headed layout, like
    /// the other document wizards print theirs. A line that points at a packing slip is followed by
    /// the slip's lines.
    /// </summary>
    public partial class Wizard_SuppInvoice
    {
        private void export_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ReportsLayout reportLayout = ReportsLayout.BlankIntestatedA4;
                List<DocumentLinesReportModel> lines = new List<DocumentLinesReportModel>();
                // Keys are the lines' VatValue exactly as stored, with no rounding, so two rates
                // that differ only slightly produce separate VAT rows.
                Dictionary<double, double> vats = new Dictionary<double, double>();

                // Gross line totals are summed per VAT rate; the net comes back out of them below.
                void addVat(DocumentLinesModel line)
                {
                    if (!vats.ContainsKey(line.VatValue))
                        vats.Add(line.VatValue, 0);
                    vats[line.VatValue] += line.TotalLineVat;
                }

                foreach (DocumentLinesModel line in _currModel.DocLinesModel ?? new List<DocumentLinesModel>())
                {
                    lines.Add(new DocumentLinesReportModel(line, reportLayout));
                    // The slip line itself stays out of the VAT totals; the slip's own lines are
                    // counted in its place.
                    if (line._isPackingSlip && line.DocumentRef != null && line.DocumentRef.ID != 0)
                    {
                        // If the service returns no document, no slip lines are added, but the
                        // separator is still written and the slip line still adds nothing to the
                        // VAT.
                        DocumentsModel slip = _service.GetDocument(line.DocumentRef.ID, true)?.DocumentModel;
                        foreach (DocumentLinesModel slipLine in slip?.DocLinesModel ?? new List<DocumentLinesModel>())
                        {
                            lines.Add(new DocumentLinesReportModel(slipLine, reportLayout));
                            addVat(slipLine);
                        }
                        // A line with only DocLineType "--" marks where the slip's lines end.
                        lines.Add(new DocumentLinesReportModel() { DocLineType = "--" });
                    }
                    else
                    {
                        addVat(line);
                    }
                }

                List<DocumentVatsReportModel> vatLines = new List<DocumentVatsReportModel>();
                foreach (KeyValuePair<double, double> vat in vats.OrderBy(o => o.Key))
                {
                    // The rate is treated as a fraction: a gross of 122.00 under key 0.22 gives
                    // 122 / 1.22 = 100.00 net and 22.00 tax, and tax is gross minus the rounded
                    // net, so the two always add up to the gross.
                    double noVat = Math.Round(vat.Value / (1 + vat.Key), 2);
                    vatLines.Add(new DocumentVatsReportModel() { VatCode = vat.Key.ToString(LR_StringFormat.Percentage), ValueNoVat = noVat.ToString(LR_StringFormat.CurrencyToString), Tax = (vat.Value - noVat).ToString(LR_StringFormat.CurrencyToString), ValueTotal = vat.Value.ToString(LR_StringFormat.CurrencyToString) });
                }

                // The report's Header parameter carries the supplier invoice label, and each data
                // source below is named after its Datasets member.
                List<Microsoft.Reporting.WinForms.ReportParameter> parameters = new List<Microsoft.Reporting.WinForms.ReportParameter>
                {
                    new Microsoft.Reporting.WinForms.ReportParameter("Header", NerpLabels._Labels.Labels.SuppInvoice)
                };
                List<Microsoft.Reporting.WinForms.ReportDataSource> sources = new List<Microsoft.Reporting.WinForms.ReportDataSource>
                {
                    new Microsoft.Reporting.WinForms.ReportDataSource(Datasets.Documents.ToString(), new List<DocumentsReportModel>() { new DocumentsReportModel(_currModel) }),
                    new Microsoft.Reporting.WinForms.ReportDataSource(Datasets.DocumentsLines.ToString(), lines),
                    new Microsoft.Reporting.WinForms.ReportDataSource(Datasets.DocumentsVats.ToString(), vatLines),
                    new Microsoft.Reporting.WinForms.ReportDataSource(Datasets.Owner.ToString(), new List<OwnerReportModel>() { new OwnerReportModel(_serverConfigModel) }),
                    new Microsoft.Reporting.WinForms.ReportDataSource(Datasets.Suppliers.ToString(), new List<SuppliersReportModel>() { new SuppliersReportModel(_currModel.Supplier) })
                };

                new ReportForm(reportLayout, parameters, sources.ToArray()).Show();
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }
    }
}
