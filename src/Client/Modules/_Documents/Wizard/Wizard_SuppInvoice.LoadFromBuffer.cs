/*
 * Handles the discount and packing-slip import buttons of a supplier invoice page. The import
 * button checks the supplier and warehouse, lets the user pick one imported packing slip and
 * choose check mode or load mode, then starts a progress-bar worker. The worker turns each
 * buffered row into a document line by resolving its barcode, either directly or through an
 * association the user confirms. In load mode it appends those lines; in check mode it compares
 * read quantities with the lines already present. The completion handler then reports failure,
 * errors or differences and offers to delete the buffer, using fields the worker filled
 * (_bufferLoadFailed, _errors, _checkNotFound, _newDocLineModels and the two quantity
 * dictionaries).
 */
using ClientModule.CS_ObjectProviders.Discovery;
using Common;
using MessageDictionary = Common.MessageDictionary;
using Common.Enum;
using Common.Helper;
using Common.Helper.Extention;
using Common.Model;
using Common.Model.Filter;
using Common.Model.Imports;
using Common.Model.View;
using NerpLabels._Labels;
using ReportManager.ReportModel.ReportModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using VisualApplicationFramework;
using VisualApplicationFramework.Progress_Bar;
using PopUp = VisualApplicationFramework.PopUp;
using TextBoxDictionary = VisualApplicationFramework.TextBoxDictionary;

namespace Client.Modules._Documents.Wizard
{
    /// <summary>
    /// Logica di interazione per Wizard_SuppInvoice.xaml
    /// </summary>
    public partial class Wizard_SuppInvoice : VisualApplicationFramework.PageAncestralHeaderDetail, IDestinazioneLetturaIa
    {
        /// <summary>
        /// Asks for a discount and validates it. If the user confirms, it writes the discount to
        /// every Row-type line, recalculates each line and then refreshes the header once after the
        /// loop.
        /// </summary>
        private void btnSetDiscount_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                PopUp popup = new PopUp(TypePopUp.Prompt, Labels.SetDiscountRows, this, TextBlockDictionary.Label_SetDiscountRows, LabelDictionary.Label_OK, WindowsDictionary.OK_CANCEL_b, Labels.SetDiscountRows_Img);
                TextBox txtDiscount = popup.ControlWrapPanel.AddTextBox(Labels.Discount, TextBoxDictionary.Discount, LabelDictionary.Discount);

                popup.Loaded += (s, ee) => { txtDiscount.Focus(); };

                popup.ShowEx();

                if (popup.DialogResult == true)
                {
                    // A comma becomes a dot, so "12,5" is validated as "12.5". The value is stored
                    // before validation, which is why the catch block clears it.
                    _defaultDiscount = txtDiscount.Text.Trim().Replace(",", ".");

                    if (!DocumentLinesModel.AppliedDiscountValidation(_defaultDiscount))
                    {
                        // Throwing sends invalid input to the catch block, which clears
                        // _defaultDiscount and shows a validation error instead of touching any
                        // line.
                        throw new Exception("Discount not valid");
                    }

                    // If the user declines here, _defaultDiscount keeps the validated value but no
                    // line is changed.
                    popup = new PopUp(TypePopUp.Confirm, Labels.DoYouWantApplyToAllLine, this);
                    popup.ShowEx();
                    if (popup.DialogResult == true)
                    {
                        foreach (var row in _currModel.DocLinesModel)
                        {
                            if (row.DocLineType == DocumentLineType.Row)
                            {
                                row.DiscountApplyed = _defaultDiscount;
                            }
                            // updateRow is called for every line, including lines that are not Row
                            // type and so did not receive the discount.
                            updateRow(row);
                        }

                        updateHeader();
                    }
                }
            }
            catch (Exception ex)
            {
                // Cleared so a rejected or failed discount is not kept for later use.
                _defaultDiscount = "";
                Logger.Error(ex, 1000, "btnSetDiscount_Click");

                new PopUp(TypePopUp.Error, Labels.ErrorValidation).ShowEx();
            }
        }

        private void btnLoadFromBuffer_Click(object sender, RoutedEventArgs e)
        {
            // Both ids must be positive because the worker passes them to every item-reference
            // lookup and association.
            if (_currModel._suppId <= 0) { new PopUp(TypePopUp.Error, Labels.SupplierNotValid, this).ShowEx(); return; }
            if (_currModel._warehouseId <= 0) { new PopUp(TypePopUp.Error, Labels.WarehouseNotValid, this).ShowEx(); return; }

            DiscoveryImportMobile discoveryPackingSlip = new DiscoveryImportMobile(SelectionMode.Single, _client, ImportType.PackingSlip);
            discoveryPackingSlip.ShowEx();

            if (discoveryPackingSlip.SelectedItem != null)
            {
                var res = new PopUp(TypePopUp.Confirm, Labels.CheckOrLoadPackingSlip, this);
                res.ShowEx();
                // Confirming selects check mode, where scanned quantities are compared with
                // existing lines and no lines are added. Declining selects load mode, where
                // resolved lines are appended.
                if (res.DialogResult == true){ _checkPackingSlip = true; }
                else{ _checkPackingSlip = false; }

                // Kept in a field because both the worker and the completion handler read its
                // DocumentNumber.
                _importDocumentModel = discoveryPackingSlip.SelectedItem;
                _progressBarRole = new PopUpProgressBar(Labels.LoadFromImported, Labels.LoadDocLine_Img.ToBitmap(), false);

                // Each click creates a new progress bar and subscribes both handlers to that
                // instance.
                _progressBarRole.DoWork += progressBarDoWorkFromBuffer;
                _progressBarRole.RunWorkerCompleted += progressBarRole_RunWorkerCompleted;
                _progressBarRole.StartWorker();
            }
            else
            {
                new PopUp(TypePopUp.Error, Labels.OperationFailed).ShowEx();
            }
        }

        /// <summary>
        /// Worker body. It touches the UI only through Dispatcher.Invoke. Any exception is caught,
        /// flagged in _bufferLoadFailed and turned into a cancel.
        /// </summary>
        private void progressBarDoWorkFromBuffer(object sender, DoWorkEventArgs e)
        {
            try
            {
                // Reset on every run so the completion handler reacts only to this run's failure.
                _bufferLoadFailed = false;
                Common.Model.Imports.ImportModel[] list = _service.GetImportedBuffers(new ImportModelFilter(ImportType.PackingSlip, false, true) 
                { 
                    DocumentCode = _importDocumentModel.DocumentNumber
                });

                // An empty buffer shows an alert, but processing continues and ends by rebinding
                // the unchanged lines and refreshing the header.
                if (list.Length == 0)
                {
                    Dispatcher.Invoke(new Action(() => new PopUp(TypePopUp.Alert, Labels.OperationFailed, this).ShowEx()));
                }

                // Progress step per row. For example, 4 rows advance by 25 each. An empty list
                // uses 100 to avoid dividing by zero.
                double inc = (list.Length == 0) ? 100d : 100d / list.Length;

                // These collections are rebuilt on every run and are read later by the completion
                // handler.
                _newDocLineModels = new List<DocumentLinesModel>();
                var dicMsg = MessageDictionary.MessageDictonaryManager.Instance();
                var items = new List<DocumentLinesModel>();
                _errors = new List<string>();
                _checkNotFound = new List<CheckDifferencesReportModel>();
                // Rows that have no supplier reference but match an item by barcode are queued
                // here. They can be associated only after the loop, because that step needs a UI
                // prompt.
                var senzaCodice = new List<(Common.Model.Imports.ImportDocumentModel, Common.Model.View.ViewItemModel)>();

                foreach (var row in list)
                {
                    // Rows that are not ImportDocumentModel are skipped without advancing the
                    // progress bar.
                    ImportDocumentModel importRowModel = row as ImportDocumentModel;

                    if (importRowModel != null)
                    {
                        // Once cancellation is requested, the remaining rows are skipped and
                        // e.Cancel is set, but the loop still runs to the end.
                        if (!_progressBarRole.CancellationPending)
                        {
                            var logMsg = importRowModel.Barcode + " - " + importRowModel.Description;

                            var model = new DocumentLinesModel();
                            // The sign picks the line type and the stored quantity is absolute.
                            // For example, -3 becomes a Refund of 3 and 0 becomes a Refund of 0.
                            model.DocLineType = importRowModel.Quantity > 0 ? DocumentLineType.Row : DocumentLineType.Refund;

                            var reference_it = _service.GetViewItemReference(_currModel._suppId, _currModel._warehouseId, null, null, importRowModel.Barcode, null);
                            if (reference_it != null)
                            {
                                updateLineFromItem(model, reference_it);
                                model.Quantity = Math.Abs(importRowModel.Quantity);
                                model.Lot = importRowModel.Lot;
                                model.Expiration = importRowModel.Expiration;

                                updateRow(model);
                                items.Add(model);
                            }
                            else
                            {
                                // Fallback lookup of the item by barcode alone, used when there is
                                // no supplier-specific reference.
                                var item = CodiciFornitore.ArticoloDalBarcode(_service, importRowModel.Barcode);
                                if (item != null)
                                {
                                    senzaCodice.Add((importRowModel, item));
                                }
                                else
                                {
                                    // Unresolved rows are logged as "barcode - description". In
                                    // check mode they also go to the report with their signed
                                    // quantity.
                                    _errors.Add(logMsg);
                                    if (_checkPackingSlip)
                                    {
                                        _checkNotFound.Add(new CheckDifferencesReportModel(importRowModel.Barcode, importRowModel.Description, importRowModel.Quantity));
                                    }
                                }
                            }

                            _progressBarRole.Inc(inc, logMsg);
                        }
                        else
                        {
                            e.Cancel = true;
                        }
                    }
                }

                // The association prompt appears only when rows are queued and the worker was not
                // cancelled.
                if (senzaCodice.Any() && !_progressBarRole.CancellationPending)
                {
                    bool associa = false;
                    // The prompt runs synchronously on the UI thread, so associa holds the user's
                    // answer before the loop below starts.
                    Dispatcher.Invoke(new Action(() =>
                    {
                        associa = CodiciFornitore.ChiediAssociazione(this, senzaCodice.Select(s => s.Item2).ToList());
                    }));

                    // The cache is keyed by item ID, so several scanned rows of the same item
                    // create only one association. A null result is cached too, and later rows of
                    // that item then become errors. If associa is false, reference_it stays null
                    // and every queued row is recorded as an error.
                    var cacheItems = new Dictionary<long, ViewItemReferenceModel>();
                    foreach (var iii in senzaCodice)
                    {
                        ViewItemReferenceModel reference_it = null;
                        if (associa && !cacheItems.TryGetValue(iii.Item2.ID, out reference_it))
                        {
                            reference_it = CodiciFornitore.Associa(_service, _currModel._suppId, _currModel._warehouseId, iii.Item2, null);
                            cacheItems[iii.Item2.ID] = reference_it;
                        }

                        if (reference_it != null)
                        {
                            var model = new DocumentLinesModel();
                            model.DocLineType = iii.Item1.Quantity > 0 ? DocumentLineType.Row : DocumentLineType.Refund;

                            updateLineFromItem(model, reference_it);
                            model.Quantity = Math.Abs(iii.Item1.Quantity);
                            model.Lot = iii.Item1.Lot;
                            model.Expiration = iii.Item1.Expiration;

                            updateRow(model);
                            items.Add(model);
                        }
                        else
                        {
                            _errors.Add(iii.Item1.Barcode + " - " + iii.Item1.Description);
                            if (_checkPackingSlip)
                            {
                                _checkNotFound.Add(new CheckDifferencesReportModel(iii.Item1.Barcode, iii.Item1.Description, iii.Item1.Quantity));
                            }
                        }
                    }
                }

                // Check mode builds the expected-versus-read comparison and leaves the line list
                // itself unchanged.
                if (_checkPackingSlip)
                {
                    DocumentLineType[] acceptedType = new DocumentLineType[] { DocumentLineType.Row, DocumentLineType.Refund };
                    // Starts from the existing Row and Refund lines grouped by type and item, with
                    // summed quantities. For example, two lines of one item with 2 and 3 give one
                    // entry of 5. Each read item is then subtracted, so what remains is the
                    // difference: 5 documented and 3 read leaves 2.
                    _newDocLineModels = _currModel.DocLinesModel
                        .Where(w => acceptedType.Contains(w.DocLineType))
                        .GroupBy(g => new { g.DocLineType, g.ItemId })
                        .Select(s => new DocumentLinesModel
                        {
                            DocLineType = s.Key.DocLineType,
                            ItemId = s.Key.ItemId,
                            ItemReference = s.FirstOrDefault().ItemReference,
                            ItemCode = s.FirstOrDefault().ItemCode,
                            Description = s.FirstOrDefault().Description,
                            Quantity = s.Sum(ss => ss.Quantity)
                        })
                        .ToList();

                    _checkQuantityDocument = new Dictionary<string, double>();
                    _checkQuantityRead = new Dictionary<string, double>();

                    foreach (var m in _newDocLineModels)
                    {
                        var k = checkQuantityKey(m.DocLineType, m.ItemId);
                        _checkQuantityDocument[k] = m.Quantity;
                    }

                    foreach (var item in items)
                    {
                        var k = checkQuantityKey(item.DocLineType, item.ItemId);
                        // Adds up the read quantity per key, starting from 0 the first time a key
                        // is seen.
                        _checkQuantityRead[k] = (_checkQuantityRead.ContainsKey(k) ? _checkQuantityRead[k] : 0) + item.Quantity;

                        var newDocLineModel = _newDocLineModels.Where(w => w.ItemId == item.ItemId && w.DocLineType == item.DocLineType).FirstOrDefault();
                        // An item that was read but not documented gets a new entry with a
                        // negative quantity. For example, reading 4 gives -4.
                        if (newDocLineModel == null)
                        {
                            _newDocLineModels.Add(new DocumentLinesModel()
                            {
                                DocLineType = item.DocLineType,
                                ItemId = item.ItemId,
                                ItemReference = item.ItemReference,
                                ItemCode = item.ItemCode,
                                Description = item.Description,
                                Quantity = -item.Quantity,
                            });
                        }
                        else
                        {
                            newDocLineModel.Quantity -= item.Quantity;

                            // Copies lot and expiration onto the first unselected existing line
                            // with the same item and type and exactly equal quantity. A line whose
                            // quantity differs from the scanned one is left untouched.
                            var modelloDaAggiornare = _currModel.DocLinesModel.Where(w => w.ItemId == item.ItemId && w.DocLineType == item.DocLineType && !w.Selected && w.Quantity == item.Quantity).FirstOrDefault();
                            if (modelloDaAggiornare != null)
                            {
                                // The lot is filled only when the existing one is empty and the
                                // scanned one is not, so a present lot is never replaced.
                                if (string.IsNullOrEmpty(modelloDaAggiornare.Lot) && !string.IsNullOrEmpty(item.Lot))
                                {
                                    modelloDaAggiornare.Lot = item.Lot;
                                }

                                // An existing expiration is never overwritten, and an empty
                                // scanned expiration is never written.
                                if (!modelloDaAggiornare.Expiration.HasValue)
                                {
                                    if (item.Expiration.HasValue)
                                    {
                                        modelloDaAggiornare.Expiration = item.Expiration;
                                    }
                                }
                            }
                        }
                    }
                }

                Dispatcher.Invoke(new Action(() =>
                {
                    if (!_checkPackingSlip)
                    {
                        // Load mode only. Concat builds a new list that replaces DocLinesModel, so
                        // ItemsSource is rebound on the next line.
                        _currModel.DocLinesModel = _currModel.DocLinesModel.Concat(items).ToList();
                    }
                    _dtgLine.ItemsSource = _currModel.DocLinesModel;
                    _currModel.DataChanged();
                    updateHeader();
                }));
            }
            catch (Exception ex) 
            {
                // The error is logged and the flag is set. Setting e.Cancel alone would not tell
                // the completion handler that the load failed.
                Logger.Error(ex, 1000, "progressBarDoWorkFromBuffer");
                _bufferLoadFailed = true;
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Builds a dictionary key as the line type's integer value and the item id joined by "|".
        /// For example, integer value 2 and item 42 give "2|42", and a null item id gives "2|".
        /// </summary>
        private static string checkQuantityKey(DocumentLineType docLineType, long? itemId) => $"{(int)docLineType}|{itemId}";

        /// <summary>
        /// Written by the worker and read by the completion handler to choose the failure path.
        /// </summary>
        private bool _bufferLoadFailed;

        /// <summary>
        /// Runs after the worker finishes. It handles failure first, then load-mode errors, then
        /// check-mode differences, and finally offers to delete the imported buffer.
        /// </summary>
        private void progressBarRole_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                // The early return also skips the offer to delete the import, so the buffer
                // remains after a failed load.
                if (_bufferLoadFailed)
                {
                    new PopUp(TypePopUp.Error, Labels.OperationFailed, this).ShowEx();
                    return;
                }

                // In check mode, unresolved rows reach the difference report through
                // _checkNotFound, so the error file is offered only in load mode.
                if (_errors.Any() && !_checkPackingSlip)
                {
                    new PopUp(TypePopUp.Alert, Labels.OperationCompletedWithErrors, this).ShowEx();

                    var res = new PopUp(TypePopUp.Confirm, Labels.DoYouWantSaveErrors, this);
                    res.ShowEx();
                    if (res.DialogResult == true)
                    {
                        using (System.Windows.Forms.SaveFileDialog saveFileDialog1 = new System.Windows.Forms.SaveFileDialog())
                        {
                            saveFileDialog1.Filter = "Text (*.txt)|*.txt; |All files (*.*)|*.*";
                            saveFileDialog1.RestoreDirectory = false;
                            saveFileDialog1.FileName = "Errors";
                            if (saveFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                            {
                                // Each error entry becomes one line of the chosen text file.
                                File.WriteAllLines(saveFileDialog1.FileName, _errors);
                            }
                        }
                        // Shown after the user agrees to save, whether or not the file dialog was
                        // confirmed.
                        new PopUp(TypePopUp.Info, Labels.OperationDone, this).ShowEx();
                    }
                }
                else
                {
                    new PopUp(TypePopUp.Info, Labels.OperationDone, this).ShowEx();
                }

                if (_checkPackingSlip)
                {
                    var dicMsg = MessageDictionary.MessageDictonaryManager.Instance();
                    var toShow = new List<CheckDifferencesReportModel>();
                    foreach (var m in _newDocLineModels)
                    {
                        // A zero remainder means read and documented quantities match, so only
                        // nonzero entries are reported. Missing keys count as 0 on either side.
                        if (m.Quantity != 0)
                        {
                            var k = checkQuantityKey(m.DocLineType, m.ItemId);                            
                            var read = _checkQuantityRead.ContainsKey(k) ? _checkQuantityRead[k] : 0;
                            var document = _checkQuantityDocument.ContainsKey(k) ? _checkQuantityDocument[k] : 0;
                            toShow.Add(new CheckDifferencesReportModel(dicMsg, m, read, document));
                        }
                    }
                    // Barcodes that could not be resolved are added after the quantity
                    // differences.
                    toShow.AddRange(_checkNotFound);

                    if (toShow.Any())
                    {
                        new PopUp(TypePopUp.Alert, Labels.DifferenceWereFound, this).ShowEx();

                        // The supplier is shown by the Society of the selected SupplierModel, or
                        // by the combo text when no SupplierModel is selected.
                        CheckDifferencesReportModel.ShowReport(
                           Labels.CheckInvoiceDifferences,
                           (_cmbSupplier.SelectedItem as SupplierModel)?.Society ?? _cmbSupplier.Text,
                           _txtSuppInvoiceCode.Text,
                           _dtpDate.SelectedDate,
                           _importDocumentModel?.DocumentNumber,
                           toShow);
                    }
                    else
                    {
                        new PopUp(TypePopUp.Info, Labels.DifferenceWereNotFound, this).ShowEx();
                    }
                }

                // Offers to delete the buffered rows of the selected document number after the
                // reports, in either mode.
                if (_importDocumentModel != null)
                {
                    var res = new PopUp(TypePopUp.Confirm, Labels.DoYouWantDeleteImport, this);
                    res.ShowEx();
                    if (res.DialogResult == true) 
                    {
                        if (_service.DeleteImportedBuffersFromFilter(new ImportModelFilter(ImportType.PackingSlip, false, false) 
                        { 
                            DocumentCode = _importDocumentModel.DocumentNumber 
                        }))
                        {
                            new PopUp(TypePopUp.Info, Labels.OperationDone, this).ShowEx();
                        }
                        else
                        {
                            new PopUp(TypePopUp.Error, Labels.OperationFailed, this).ShowEx();
                        }
                    }
                }
            }
            catch (Exception ex){
                // A failure in any step here, including the deletion call, is shown to the user
                // and logged.
                new PopUp(TypePopUp.Error, Labels.OperationFailed, this).ShowEx();
                Logger.Error(ex, 1000, "progressBarRole_RunWorkerCompleted");
            }
        }

        /// <summary>
        /// Both overrides are empty, so nothing is released on dispose or finalize here.
        /// </summary>
        protected override void OnDispose()
        {
        }
        protected override void OnFinalize()
        {
        }
    }
}
