/*
 * Imports a received supplier invoice from an electronic invoice file into the current document,
 * which must be empty and unconfirmed. The click handler reads the file, picks one invoice and
 * resolves its supplier. It rejects a second supplier or an invoice already loaded, links packing
 * slips and picks a warehouse. It then parks an XmlImportState in _xmlImport and starts a
 * progress-bar worker. The worker matches goods lines to supplier references in the background.
 * The completion handler takes the state back, lets the user attach references or pick items in
 * Discovery, and hands everything to fillFromXml, which writes header and lines and shows one
 * summary.
 */
using ClientModule.CS_ObjectProviders.Discovery;
using Common.Enum;
using Common.Helper;
using Common.Helper.Extention;
using Common.Model;
using Common.Model.View;
using Common.StringFormat;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using VisualApplicationFramework;
using VisualApplicationFramework.Controls.CustomControl;
using VisualApplicationFramework.Progress_Bar;
using _Labels = NerpLabels._Labels.Labels;

namespace Client.Modules._Documents.Wizard
{
    /// <summary>
    /// Carica una fattura ricevuta sotto forma di fattura elettronica xml o p7m:
    /// fornitore, righe, imposte e pagamento compilati in automatico.
    /// Le righe si abbinano agli articoli tramite i riferimenti del fornitore:
    /// se una riga non e' abbinata si apre la Discovery per sceglierne l'articolo.
    /// </summary>
    public partial class Wizard_SuppInvoice
    {
        /// <summary>
        /// Stato di una importazione in corso: la fattura elettronica gia' letta,
        /// il fornitore e tutto quello che serve per compilare il documento quando
        /// l'abbinamento con gli articoli e' concluso. Nessun campo della pagina
        /// viene modificato prima di quel momento, cosi' l'utente puo' annullare.
        /// </summary>
        private sealed class XmlImportState
        {
            /// <summary>
            /// The single invoice chosen from the file; its lines, VAT summaries, number, date and
            /// total drive everything written later.
            /// </summary>
            public Common.Helper.ElectronicInvoice Invoice;
            public Common.Model.SupplierModel Supplier;
            /// <summary>
            /// Passed on to selectXmlSupplier together with Supplier when the document is finally
            /// filled.
            /// </summary>
            public bool SupplierCreated;

            /// <summary>DDT collegati alla fattura.</summary>
            public readonly List<(ElectronicInvoiceDdt Ddt, DocumentsModel Document)> Linked
                = new List<(ElectronicInvoiceDdt, DocumentsModel)>();

            /// <summary>DDT indicati dalla fattura ma non trovati fra quelli del fornitore.</summary>
            public readonly List<ElectronicInvoiceDdt> Missing = new List<ElectronicInvoiceDdt>();

            /// <summary>Righe effettivamente da importare.</summary>
            public List<ElectronicInvoiceLine> LinesToImport;

            /// <summary>Riferimento scelto per ogni riga.</summary>
            public readonly Dictionary<ElectronicInvoiceLine, ViewItemReferenceModel> Matched
                = new Dictionary<ElectronicInvoiceLine, ViewItemReferenceModel>();

            /// <summary>Articoli trovati ma senza riferimento del fornitore.</summary>
            public readonly Dictionary<ElectronicInvoiceLine, ViewItemModel> WithoutReference
                = new Dictionary<ElectronicInvoiceLine, ViewItemModel>();

            /// <summary>-1 per le note di credito (TD04), +1 per le fatture.</summary>
            public int Sign = 1;
            /// <summary>
            /// Resolved in the click handler. It is passed to every Discovery opened for unmatched
            /// lines and is copied to the document only when it is not zero.
            /// </summary>
            public long WarehouseId;
            /// <summary>
            /// Read only in fillFromXml, where it switches the message that lists packing slips the
            /// invoice names but which were not found.
            /// </summary>
            public bool Ambiguous;
        }

        /// <summary>
        /// Entry point of the import; every validation here runs on the UI thread before any
        /// background work, and any unexpected exception ends in a generic failure popup.
        /// </summary>
        private void btnImportXml_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // A confirmed document is left untouched without any message.
                if (_currModel.Confirmed) return;
                // Import only fills an empty grid; a single existing line is enough to refuse, so
                // imported lines are never mixed with manual ones.
                if (_dtgLine.ItemsSource != null &&
                    _dtgLine.ItemsSource.Cast<DocumentLinesModel>().Any())
                {
                    attention(_Labels.XmlImportOnlyEmptyInvoice);
                    return;
                }

                string filePath;
                using (OpenFileDialog openDialog = new OpenFileDialog())
                {
                    openDialog.Filter = "Fattura elettronica (*.xml;*.p7m)|*.xml;*.p7m|All files (*.*)|*.*";
                    openDialog.FilterIndex = 1;
                    openDialog.RestoreDirectory = false;
                    // Closing the dialog without OK ends the import silently.
                    if (openDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK) return;
                    filePath = openDialog.FileName;
                }

                ElectronicInvoiceFile file;
                // Parsing errors of any kind are logged and reported as an unreadable invoice
                // instead of reaching the outer generic handler.
                try
                {
                    file = ElectronicInvoiceReader.Read(filePath);
                }
                catch (Exception exc)
                {
                    Logger.Error(exc);
                    attention(_Labels.XmlInvoiceNotReadable);
                    return;
                }

                // Null means the file held no invoice or the user cancelled the choice; in both
                // cases chooseXmlInvoice already handled the feedback.
                ElectronicInvoice invoice = chooseXmlInvoice(file);
                if (invoice == null) return;

                // Document types outside _xmlSupportedTypes are refused, quoting the type code in
                // the message.
                if (!_xmlSupportedTypes.Contains(invoice.DocumentType))
                {
                    attention(string.Format(_Labels.XmlDocTypeNotSupported, invoice.DocumentType));
                    return;
                }

                bool supplierCreated;
                // A null supplier stops the import; supplierCreated travels in the state so the
                // final fill knows how the supplier was obtained.
                SupplierModel supplier = findOrCreateXmlSupplier(file.Supplier, invoice, out supplierCreated);
                if (supplier == null) return;

                // A _suppId of 0 means no supplier is chosen yet; otherwise the invoice must
                // belong to that same supplier.
                if (_currModel._suppId != 0 && _currModel._suppId != supplier.ID)
                {
                    attention(string.Format(_Labels.XmlOtherSupplier, supplier.Society));
                    return;
                }

                // Lo stesso documento non deve essere caricato due volte.
                if (xmlInvoiceAlreadyPresent(supplier, invoice)) return;

                // Sign flips amounts for TD04 credit notes, so invoice taxable amounts and the
                // expected total are compared with negative document values.
                XmlImportState state = new XmlImportState
                {
                    Invoice = invoice,
                    Supplier = supplier,
                    SupplierCreated = supplierCreated,
                    Sign = invoice.DocumentType == "TD04" ? -1 : 1
                };

                // A false result from packing-slip linking stops the import before any background
                // work starts.
                if (!linkXmlPackingSlips(state)) return;

                // If all linked slips share one warehouse it is used. With no linked slips
                // Distinct().Count() is 0, so the chain falls back to the document's warehouse,
                // then the server default, then 0. Example: slips in warehouses 3 and 3 give 3;
                // slips in 3 and 5 fall back.
                state.WarehouseId = state.Linked
                    .Select(s => s.Document._warehouseId).Distinct().Count() == 1
                        ? state.Linked.First().Document._warehouseId
                        : (_currModel._warehouseId != 0
                            ? _currModel._warehouseId
                            : ((_serverConfigModel ??
                                    _service.GetServerConfig(new Common.Model.Filter.ServerConfigFilter(false)))?
                                .DefaultWarehouse ?? 0));

                // The worker and the completion handler read the state from this field, so it must
                // be set before StartWorker.
                _xmlImport = state;

                _progressBarRole = new PopUpProgressBar(_Labels.ImportXmlInvoice,
                    _Labels.Import_Img.ToBitmap(), true);
                // Both handlers are attached before StartWorker so completion, including
                // cancellation, always reaches xmlMatchCompleted.
                _progressBarRole.DoWork += xmlMatchDoWork;
                _progressBarRole.RunWorkerCompleted += xmlMatchCompleted;
                _progressBarRole.StartWorker(null);
            }
            catch (Exception exc)
            {
                Logger.Error(exc);
                new PopUp(TypePopUp.error, _Labels.OperationFailed).ShowEx();
            }
        }

        /// <summary>
        /// Cerca, per ogni riga di merce, il riferimento fra quelli del fornitore.
        /// Qui non si crea ancora nulla: i riferimenti mancanti si scrivono alla
        /// fine, dopo la conferma dell'utente.
        /// </summary>
        private void xmlMatchDoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on the worker thread; it only fills Matched and WithoutReference of the shared
            // state and touches no UI field of the document.
            XmlImportState state = _xmlImport;
            // Only goods lines are matched; other lines go straight through to fillFromXml.
            List<ElectronicInvoiceLine> lines = state.LinesToImport.Where(isXmlGoodsLine).ToList();
            // Each goods line advances the bar by an equal share: 4 lines give 25 each. With no
            // lines the loop never runs, so the 100 is never used.
            double step = lines.Count == 0 ? 100 : 100.0 / lines.Count;
            foreach (ElectronicInvoiceLine line in lines)
            {
                // Cancellation is checked before each line. Setting e.Cancel makes the completion
                // handler see Cancelled and drop the whole import.
                if (_progressBarRole.CancellationPending)
                {
                    e.Cancel = true;
                    return;
                }
                // A failure on one line is logged and leaves that line unmatched, so the remaining
                // lines are still processed.
                try
                {
                    ViewItemModel noReference;
                    ViewItemReferenceModel reference = matchXmlLine(line, state, out noReference);
                    // A reference wins; an item found without this supplier's reference is kept
                    // aside so the user can attach one later.
                    if (reference != null) state.Matched[line] = reference;
                    else if (noReference != null) state.WithoutReference[line] = noReference;
                }
                catch (Exception exc)
                {
                    Logger.Error(exc);
                }
                // The bar advances even after a failed line, so it still reaches the end.
                _progressBarRole.Inc(step, line.Description);
            }
        }

        private void xmlMatchCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                // The field is cleared before anything else, so no later import can find a stale
                // state even when this one is cancelled or fails.
                XmlImportState state = _xmlImport; _xmlImport = null;
                // Cancelled or missing state ends here, before any document field is written.
                if (e.Cancelled || state == null) return;
                if (e.Error != null)
                {
                    Logger.Error(e.Error);
                    new PopUp(TypePopUp.error, _Labels.OperationFailed).ShowEx();
                    return;
                }

                // Un articolo gia' in anagrafica ma senza riferimento da questo
                // fornitore: si puo' ancorargli il codice della sua fattura cosi' da
                // abbinarlo automaticamente d'ora in poi.
                if (state.WithoutReference.Any())
                {
                    // One confirmation covers all items found without a reference; declining
                    // leaves those lines for the Discovery step below.
                    PopUp attach = new PopUp(TypePopUp.confirm,
                        string.Format(_Labels.XmlCreateReferences, state.WithoutReference.Count), this);
                    attach.ShowEx();
                    if (attach.DialogResult == true)
                    {
                        // The loop walks a copy of the dictionary, so calls made inside it cannot
                        // break the enumeration.
                        foreach (KeyValuePair<ElectronicInvoiceLine, ViewItemModel> item
                                 in state.WithoutReference.ToList())
                        {
                            ViewItemReferenceModel reference = referenceForItem(item.Key, item.Value, state);
                            // A null reference leaves the line out of Matched, so it shows up in
                            // the unmatched list computed next.
                            if (reference != null) state.Matched[item.Key] = reference;
                        }
                    }
                }

                // Righe che non corrispondono a nessun articolo: l'articolo si sceglie
                // dalla Discovery, filtrata con i dati della riga, e l'abbinamento si
                // salva cosi' da non doverlo rifare la prossima volta.
                List<ElectronicInvoiceLine> unmatched = state.LinesToImport
                    .Where(w => isXmlGoodsLine(w) && !state.Matched.ContainsKey(w)).ToList();
                // Unmatched is computed after references were attached, so lines settled in the
                // previous step are not asked again.
                if (unmatched.Any())
                {
                    PopUp answer = new PopUp(TypePopUp.confirm,
                        string.Format(_Labels.XmlMatchNow, unmatched.Count), this);
                    answer.ShowEx();
                    if (answer.DialogResult == true)
                    {
                        foreach (ElectronicInvoiceLine line in unmatched)
                        {
                            // One Discovery per unmatched line, single selection, started from a
                            // filter built from the line and limited to the chosen warehouse.
                            DiscoveryItem discovery = new DiscoveryItem(
                                System.Windows.Controls.SelectionMode.Single,
                                _client, discoveryStartFilter(line),
                                null, state.WarehouseId);
                            discovery.ShowEx();
                            if (discovery.DialogResult == true && discovery.SelectedItem != null)
                            {
                                ViewItemReferenceModel reference = referenceForItem(line, discovery.SelectedItem, state);
                                if (reference != null) state.Matched[line] = reference;
                            }
                            else
                            {
                                // Closing Discovery without a pick asks whether to go on.
                                // Declining breaks the loop, and the remaining lines stay
                                // unmatched, but fillFromXml still runs.
                                PopUp askStop = new PopUp(TypePopUp.confirm,
                                    _Labels.XmlMatchContinue, this);
                                askStop.ShowEx();
                                if (askStop.DialogResult != true) break;
                            }
                        }
                    }
                }

                // Reached whether or not the user matched anything; lines still unmatched end up
                // as item lines without an item.
                fillFromXml(state);
            }
            catch (Exception exc)
            {
                Logger.Error(exc);
                new PopUp(TypePopUp.error, _Labels.OperationFailed).ShowEx();
            }
        }

        /// <summary>
        /// Da qui in poi non serve dialogare con l'utente: il resoconto finale
        /// e' l'unica segnalazione.
        /// </summary>
        private void fillFromXml(XmlImportState state)
        {
            ElectronicInvoice invoice = state.Invoice;

            // The supplier is applied first, and the invoice fields are written after it.
            selectXmlSupplier(state.Supplier, state.SupplierCreated);

            _currModel.DocumentCode = invoice.Number;
            // The document code comes from the invoice number, so no numeration is kept.
            _currModel.NumerationID = null;
            if (invoice.Date.HasValue) _currModel.Date = invoice.Date.Value;
            if (state.WarehouseId != 0) _currModel._warehouseId = state.WarehouseId;
            // An existing payment type is kept; the supplier's default is used only when the
            // document has none.
            if (!_currModel.PaymentTypeId.HasValue)
            {
                if (state.Supplier.DefaultPayment.HasValue)
                    _currModel.PaymentTypeId = state.Supplier.DefaultPayment;
            }
            _currModel.DataChanged();

            List<DocumentLinesModel> itemLines = new List<DocumentLinesModel>();
            List<DocumentLinesModel> otherLines = new List<DocumentLinesModel>();
            int skipped = 0;
            List<string> mixedLotLines = new List<string>();
            foreach (ElectronicInvoiceLine invoiceLine in state.LinesToImport)
            {
                // Lines the conversion returns as null are counted and reported, not added.
                DocumentLinesModel line = xmlLineToDocLine(invoiceLine, state);
                if (line == null) { skipped++; continue; }

                // Mixed lots are reported only for item-type lines, by description.
                if (invoiceLine.MixedLots && line.DocLineType.GetUDocLineTypesAtt().IsItemsType)
                    mixedLotLines.Add(line.Description);

                // Item-type lines with no item are the unmatched ones. They are counted in the
                // summary and placed first in the grid; all other lines go to otherLines.
                if (line.DocLineType.GetUDocLineTypesAtt().IsItemsType && !line.ItemId.HasValue)
                    itemLines.Add(line);
                else
                    otherLines.Add(line);
            }
            // Dopo le righe della fattura si aggiunge una riga di collegamento per
            // ogni DDT.
            foreach ((ElectronicInvoiceDdt Ddt, DocumentsModel Document) linked in state.Linked)
            {
                // One link line per packing slip, appended after the invoice lines.
                DocumentLinesModel packingLink = new DocumentLinesModel
                {
                    DocLineType = DocumentLineType.PackingSlipRef
                };
                updateLineFromSuppPackingSlip(packingLink, linked.Document);
                otherLines.Add(packingLink);
            }

            // Con i DDT collegati l'imponibile della fattura per aliquota si confronta
            // con quello dei DDT e delle righe importate: le differenze diventano
            // righe di rettifica.
            double packingTaxesTotal = 0;
            int packingTaxLines = 0;
            // Rectification only applies with linked slips. Invoice taxables go in at their sign
            // and rate divided by 100; slip lines and imported lines go in negated, so the
            // per-rate residue is what they leave uncovered.
            if (state.Linked.Any())
            {
                VatBalance vatBalance = new VatBalance();
                vatBalance.diff = new Dictionary<double, double>();
                foreach (ElectronicInvoiceVatSummary summary in invoice.VatSummaries)
                    addToVatBalance(summary.VatRate / 100.0, summary.Taxable * state.Sign, ref vatBalance);

                foreach ((ElectronicInvoiceDdt Ddt, DocumentsModel Document) linked in state.Linked)
                {
                    List<DocumentLinesModel> ddtLines =
                        _service.GetDocument(linked.Document.ID, true)?.DocumentModel?.DocLinesModel
                        ?? new List<DocumentLinesModel>();
                    // A slip that cannot be loaded contributes no lines instead of failing the
                    // import.
                    foreach (DocumentLinesModel ddtLine in ddtLines)
                        addToVatBalance(ddtLine.VatValue, -ddtLine.TotalLineNoVat, ref vatBalance);
                }

                // Link lines just added are excluded, so only real document lines are subtracted.
                foreach (DocumentLinesModel line in itemLines.Concat(otherLines).Where(w =>
                             w.DocLineType != DocumentLineType.PackingSlipRef))
                    addToVatBalance(line.VatValue, -line.TotalLineNoVat, ref vatBalance);

                // Residues are rounded to cents and ignored below 0.01. Example: -15.004 at key
                // 0.1 rounds to -15.00, so it becomes an AInDetraibiliDa line of 15.00 labelled
                // with rate 10.
                foreach (KeyValuePair<double, double> rectification in vatBalance.diff
                    .Where(w => Math.Abs(Math.Round(w.Value, 2)) >= 0.01))
                {
                    DocumentLinesModel taxLine = new DocumentLinesModel
                    {
                        DocLineType = rectification.Value > 0
                            ? DocumentLineType.AInDetraibiliVerso
                            : DocumentLineType.AInDetraibiliDa,
                        Quantity = 1,
                        BaseUnitPrice = Math.Round(Math.Abs(rectification.Value), 2),
                        VatValue = rectification.Key,
                        Description = string.Format(_Labels.XmlRectificationLine,
                            Math.Round(rectification.Key * 100, 2))
                    };
                    // updateRow runs before TotalLineNoVat is read into the rectification total.
                    updateRow(taxLine);
                    otherLines.Add(taxLine);
                    packingTaxesTotal += taxLine.TotalLineNoVat;
                    packingTaxLines++;
                }
            }

            // Final order: unmatched item lines, then matched and other lines, slip links and
            // rectifications.
            _currModel.DocLinesModel = itemLines.Concat(otherLines).ToList();

            // Il DataGrid va riassegnato per mostrare la nuova lista di righe.
            _dtgLine.ItemsSource = null;
            _dtgLine.ItemsSource = _currModel.DocLinesModel;
            updateHeader();
            _currModel.DataChanged();

            // The first summary line always holds number, date and line count; the others are
            // added only when their condition holds.
            List<string> summaryLines = new List<string>
            {
                string.Format(_Labels.XmlImportResult,
                    invoice.Number, invoice.Date?.ToString("d") ?? "", _currModel.DocLinesModel.Count)
            };
            if (itemLines.Any()) summaryLines.Add(string.Format(_Labels.XmlImportUnmatched, itemLines.Count));
            if (state.Linked.Any())
                summaryLines.Add(string.Format(_Labels.XmlImportPackingSlips,
                    string.Join(", ", state.Linked.Select(s => s.Document.DocumentCode))));
            if (state.Missing.Any())
                summaryLines.Add(string.Format(state.Ambiguous
                        ? _Labels.XmlImportMissingDdtNoLines
                        : _Labels.XmlImportMissingDdt,
                    string.Join(", ", state.Missing.Select(ddtText))));
            if (packingTaxLines > 0)
                summaryLines.Add(string.Format(_Labels.XmlImportRectification,
                    packingTaxesTotal.ToString(LR_StringFormat.CurrencyToString)));
            if (skipped > 0) summaryLines.Add(string.Format(_Labels.XmlImportSkippedLines, skipped));
            // Counts every final line with a lot or an expiration, including lines not created
            // from the invoice.
            int linesWithLot = _currModel.DocLinesModel.Count(c =>
                !string.IsNullOrEmpty(c.Lot) || c.Expiration.HasValue);
            if (linesWithLot > 0) summaryLines.Add(string.Format(_Labels.XmlImportLots, linesWithLot));
            if (mixedLotLines.Any())
                summaryLines.Add(string.Format(_Labels.XmlImportMixedLots, string.Join(", ", mixedLotLines)));

            // Without a declared total, taxable plus tax of every VAT summary is used. The Sign
            // then applies: a TD04 total of 122 is compared as -122.
            double invoiceTotal = invoice.Total ??
                invoice.VatSummaries.Sum(s => s.Taxable + s.Tax);
            invoiceTotal *= state.Sign;
            if (Math.Abs(Math.Round(_currModel.Total - invoiceTotal, 2)) >= 0.01)
                summaryLines.Add(string.Format(_Labels.XmlImportTotalDifference,
                    _currModel.Total.ToString(LR_StringFormat.CurrencyToString),
                    invoiceTotal.ToString(LR_StringFormat.CurrencyToString)));

            // A document still without a payment type gets a reminder to check it.
            if (!_currModel.PaymentTypeId.HasValue)
                summaryLines.Add(_Labels.XmlImportCheckPayment);

            // The popup is info when something needs attention (unmatched lines, missing slips,
            // rectifications or mixed lots), otherwise OK.
            new PopUp(itemLines.Any() || state.Missing.Any() || packingTaxLines > 0 || mixedLotLines.Any()
                    ? TypePopUp.info : TypePopUp.OK,
                string.Join(Environment.NewLine, summaryLines), this).ShowEx();
        }

        /// <summary>
        /// Sceglie la fattura da importare quando il file ne contiene piu' di una.
        /// </summary>
        private ElectronicInvoice chooseXmlInvoice(ElectronicInvoiceFile file)
        {
            // A file that parsed but holds no invoice is reported as unreadable.
            if (!file.Invoices.Any())
            {
                attention(_Labels.XmlInvoiceNotReadable);
                return null;
            }
            // With a single invoice no choice is shown.
            if (file.Invoices.Count == 1) return file.Invoices[0];

            PopUp popUp = new PopUp(TypePopUp.NewItemDocument, _Labels.XmlChooseInvoice, this);
            System.Windows.Controls.ComboBox cmbInvoices = CiD.AddComboBox(popUp.ControlWrapPanel, _Labels.DocumentCode,
                comboboxDictionary: ComboboxDictionary.None);
            // Combo values are positions in file.Invoices. Text is number and date; a missing date
            // leaves the number followed by " - ".
            CiD.AddSource(cmbInvoices, file.Invoices.Select((s, i) =>
                new { Index = i, Text = s.Number + " - " + s.Date?.ToString("d") }).ToList(), "Index", "Text");
            popUp.ShowEx();
            // Cancelling or confirming with no selection returns null, which ends the import.
            if (popUp.DialogResult != true || cmbInvoices.SelectedValue == null) return null;
            // The selected value is the list position, so it indexes file.Invoices directly.
            return file.Invoices[Common.Helper.Extention.EnumsExtend.ToInt(cmbInvoices.SelectedValue)];
        }
    }
}
