/*
 * Backs the supplier-invoice wizard: it checks each grid row as its edit ends, recomputes the
 * header totals from the grid, and saves, deletes, confirms or loads the document through
 * `_service`. The methods share `_currModel` and the line list behind `_dtgLine.ItemsSource`.
 * `updateHeader` copies the grid rows back into `_currModel.DocLinesModel`, so it runs after row
 * edits and line loads. `save` replaces `_currModel` with the server's copy and clears its change
 * flags, which the close and cost-check buttons rely on. The load button opens a choice menu whose
 * chosen handler runs only after the menu closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Client.Services;
using Common;
using Common.Enum;
using Common.GlobalProperties;
using Common.Helper.Extention;
using Common.Model;
using Common.Service.ServiceHelper;
using Common.Service.ServiceModel.Documents;
using System.Windows;
using System.Windows.Controls;
using Common;
using Common.Helper;
using Common.MessageDictionary;
using CynerenLabels._Labels;
using VisualApplicationFramework;
using VisualApplicationFramework.Controls.CustomControl;

namespace Client.Modules._Documents.Wizard
{
    /// <summary>
    /// Interaction logic for Wizard_SuppInvoice.xaml
    /// </summary>
    public partial class Wizard_SuppInvoice : VisualApplicationFramework.PageAncestralHeaderDetail, IDestinazioneLetturaIa
    {
        /// <summary>
        /// Aggiorna l'heder
        /// </summary>
        private void updateHeader()
        {
            // The totals are rebuilt from the grid on every call rather than adjusted per row, so
            // added, removed or edited lines are all reflected. For example, two lines with
            // TotalLineVat 12.2 and 24.4 and Quantity 2 and 3 give Total 36.6, TotalRow 2 and
            // TotalItems 5.
            var amount = 0.0;
            var amountNoVat = 0.0;
            var nRow = 0;
            var nItems = 0;

            foreach (var item in _dtgLine.ItemsSource)
            {
                if (item is DocumentLinesModel model)
                {
                    // Only `DocumentLinesModel` items are counted; anything else in the grid
                    // source is skipped.
                    amountNoVat += model.TotalLineNoVat;
                    amount += model.TotalLineVat;
                    nRow += 1;
                    // Quantity is converted with `ToInt` before it is summed, so the item count is
                    // a whole number.
                    nItems += model.Quantity.ToInt();
                }
            }

            _currModel.TotalItems = nItems;
            _currModel.TotalRow = nRow;
            _currModel.TotalNoVat = amountNoVat;
            _currModel.Total = amount;
            // The amount to pay is set equal to the gross total each time, so any other value in
            // it is overwritten.
            _currModel.TotalToPaid = amount;
            // The model's line list is rebuilt from the grid here, so rows added or removed in the
            // grid reach the model only through this call.
            _currModel.DocLinesModel = _dtgLine.ItemsSource.Cast<DocumentLinesModel>().ToList();

            // `DataChanged` is called once, after every total has been set.
            _currModel.DataChanged();
        }

        /// <summary>
        /// Evento di fine linea
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dtgLine_RowEditEnding(object sender, DataGridRowEditEndingEventArgs e)
        {
            // Only a committed edit is validated. A cancelled edit removes its row in the `else`
            // branch below.
            if (e.EditAction == DataGridEditAction.Commit)
            {
                var newRow = e.Row.Item;
                if (newRow is DocumentLinesModel line)
                {
                    // Each line type has its own minimum content. Setting `e.Cancel` and returning
                    // keeps the row in edit mode and skips the header update.
                    switch (line.DocLineType)
                    {
                        case DocumentLineType.Items:
                        case DocumentLineType.DiscountOnAmount:
                        case DocumentLineType.DiscountPercentage:
                            var retDoc = new DocumentsModel(DocumentType.SaleOrder);
                            // Item and discount lines must point to an item; a null or zero
                            // `ItemId` rejects the row.
                            if (line.ItemId == null ||
                                line.ItemId == 0)
                            {
                                new PopUp(TypePopUp.Warning, Labels.LineNotValid).ShowEx();
                                e.Cancel = true;
                                return;
                            }
                            break;
                        case DocumentLineType.FreeComment:
                        case DocumentLineType.FreeLine:
                            // Free lines carry no item, so the item fields are cleared before the
                            // check. A zero quantity or a zero unit price rejects the row.
                            line.ItemId = null;
                            line.ItemCode = null;
                            if (line.Quantity == 0 || line.UnitPrice == 0)
                            {
                                new PopUp(TypePopUp.Warning, Labels.LineNotValid).ShowEx();
                                e.Cancel = true;
                                return;
                            }
                            break;
                        case DocumentLineType.PackingSlipRef:
                            line.ItemId = null;
                            line.ItemCode = null;
                            // A packing-slip reference needs a referenced document with a non-zero
                            // ID and a non-empty reference code.
                            if (line.DocumentRef == null || line.DocumentRef.ID == 0 || line._referenceCode.IsNullOrEmpties())
                            {
                                new PopUp(TypePopUp.Warning, Labels.LineNotValid).ShowEx();
                                e.Cancel = true;
                                return;
                            }

                            // The count includes the row being edited, so a value above 1 means
                            // another row already references the same document.
                            if (_dtgLine.ItemsSource.Cast<DocumentLinesModel>()?.Count(c => c.DocumentRef != null && c.DocumentRef.ID == line.DocumentRef.ID) > 1)
                            {
                                new PopUp(TypePopUp.Warning, Labels.PackingSlipYetInser).ShowEx();
                                e.Cancel = true;
                                return;
                            }
                            break;
                        case DocumentLineType.InvoiceRef:
                            // Invoice references only have their item fields cleared; no other
                            // content is checked.
                            line.ItemId = null;
                            line.ItemCode = null;
                            break;
                        default:
                            // Any line type not listed above is rejected.
                            new PopUp(TypePopUp.Warning, Labels.LineNotValid).ShowEx();
                            e.Cancel = true;
                            return;
                    }

                    var quanteValidLineWithSameItem = _dtgLine.ItemsSource.Cast<DocumentLinesModel>()
                        .Count(c => c.ItemId != null && c.ItemId != 0 && c.ItemId == line.ItemId);


                    if (EnumHelper.GetUDocLineTypesAtt(line.DocLineType).IsItemsType && quanteValidLineWithSameItem > 1 && line.ItemId == 0)
                    {
                        new PopUp(TypePopUp.Warning, Labels.LineNotValid).ShowEx();
                        e.Cancel = true;
                        return;
                    }

                    // `line.DocumentRef?.ID` is null when the line has no reference, and then no
                    // row matches.
                    var quanteValidLineWithSameRefDoc = _dtgLine.ItemsSource.Cast<DocumentLinesModel>()
                        .Count(c => c.DocumentRef != null && c.DocumentRef.ID != 0 && c.DocumentRef.ID == line.DocumentRef?.ID);

                    if (line.DocLineType == DocumentLineType.PackingSlipRef && quanteValidLineWithSameRefDoc > 1)
                    {
                        if (line.DocumentRef.ID == 0)
                        {
                            new PopUp(TypePopUp.Warning, Labels.LineNotValid).ShowEx();
                            e.Cancel = true;
                            return;
                        }
                        // After the question popup the edit is cancelled whatever the answer.
                        new PopUp(TypePopUp.Question, Labels.SuppPsAlreadyInsert).ShowEx();
                        e.Cancel = true;
                        return;
                    }

                    // This is reached only when every check above has passed.
                    updateRow(null);
                }
            }
            else if (e.EditAction == DataGridEditAction.Cancel)
            {
                // The line whose edit was cancelled is removed from a list rebuilt from the grid,
                // and that list becomes both the model's line list and the grid's source.
                var currLine = e.Row.Item as DocumentLinesModel;
                if (currLine != null)
                {
                    _currModel.DocLinesModel = _dtgLine.ItemsSource.Cast<DocumentLinesModel>().ToList();
                    _currModel.DocLinesModel.Remove(currLine);
                    _dtgLine.ItemsSource = _currModel.DocLinesModel;
                }
            }
            // Totals are refreshed after an accepted commit or a cancel; rejected commits return
            // before reaching this line.
            updateHeader();
        }

        /// <summary>
        /// Salva
        /// </summary>
        private bool save()
        {
            try
            {
                // A document that is both confirmed and closed counts as saved without calling the
                // service.
                if (_currModel.Confirmed && _currModel.Closed)
                    return true;

                if (Validate())
                {
                    // The wait cursor is shown around the service call; the catch block also
                    // resets it if the call throws.
                    GlobalStaticMethods.MouseStateWait();
                    var request = _service.AddOrUpdateDocument(_currModel);
                    GlobalStaticMethods.MouseStateArrow();

                    if (request?.Result != true)
                    {
                        // A non-zero server message code is translated through the message
                        // dictionary together with its parameters. Otherwise a generic save error
                        // is shown.
                        if (request.MessageCode != 0)
                        {
                            var messageDictonaryManager = MessageDictonaryManager.Instance();
                            new PopUp(TypePopUp.Error, messageDictonaryManager.GetServerMsg(request.MessageCode, request.MessageParams)).ShowEx();
                        }
                        else
                        {
                            new PopUp(TypePopUp.Error, Labels.AddOrUpdateError).ShowEx();
                        }
                        return false;
                    }

                    // The server's copy replaces the local model, so values set by the server,
                    // such as the ID, are used from now on.
                    _currModel = request.DocumentsModel;
                    // The header controls are bound again to the server's copy, so later edits reach it.
                    CiD.AddBinding(_txtSuppInvoiceCode, nameof(DocumentsModel.DocumentCode), TextBox.TextProperty, _currModel);
                    CiD.AddBinding(_dtpDate, nameof(DocumentsModel.Date), DatePicker.SelectedDateProperty, _currModel);
                    CiD.AddBinding(_cmbWarehouse, nameof(DocumentsModel._warehouseId), ComboBox.SelectedValueProperty, _currModel, updateSourceTrigger: System.Windows.Data.UpdateSourceTrigger.LostFocus);
                    CiD.AddBinding(_cmbSupplier, nameof(DocumentsModel._suppId), ComboBox.SelectedValueProperty, _currModel, updateSourceTrigger: System.Windows.Data.UpdateSourceTrigger.LostFocus);
                    CiD.AddBinding(_cmbPaimentType, nameof(DocumentsModel.PaymentTypeId), ComboBox.SelectedValueProperty, _currModel);
                    CiD.AddBinding(_cmbOtherLocation, nameof(DocumentsModel.OtherLocationID), ComboBox.SelectedValueProperty, _currModel);
                    CiD.AddBinding(_txtInfo, nameof(DocumentsModel.Info), TextBox.TextProperty, _currModel);
                    CiD.AddBinding(_chkPaid, nameof(DocumentsModel.Paid), CheckBox.IsCheckedProperty, _currModel);
                    CiD.AddBinding(_chkConfirmed, nameof(DocumentsModel.Confirmed), CheckBox.IsCheckedProperty, _currModel);
                    CiD.AddBinding(_chkClose, nameof(DocumentsModel.Closed), CheckBox.IsCheckedProperty, _currModel);
                    CiD.AddBinding(_txtTotalToPay, nameof(DocumentsModel.TotalToPaid), TextBox.TextProperty, _currModel, Common.StringFormat.LR_StringFormat.Currency);
                    CiD.AddBinding(_txtTotalItem, nameof(DocumentsModel.TotalItems), TextBox.TextProperty, _currModel);
                    CiD.AddBinding(_txtTotalRow, nameof(DocumentsModel.TotalRow), TextBox.TextProperty, _currModel);
                    CiD.AddBinding(_txtTotalNoVat, nameof(DocumentsModel.TotalNoVat), TextBox.TextProperty, _currModel, Common.StringFormat.LR_StringFormat.Currency);
                    CiD.AddBinding(_txtTotalTax, nameof(DocumentsModel._totalTax), TextBox.TextProperty, _currModel, Common.StringFormat.LR_StringFormat.Currency);
                    CiD.AddBinding(_txtTotal, nameof(DocumentsModel.Total), TextBox.TextProperty, _currModel, Common.StringFormat.LR_StringFormat.Currency);
                    // The grid gets its own copy of the line list, so later row changes reach
                    // `_currModel.DocLinesModel` only through `updateHeader`.
                    _dtgLine.ItemsSource = _currModel.DocLinesModel.ToList();
                    _currModel.DataChanged();
                    // The model and every line are marked unchanged, so closing right after a save
                    // does not ask to save again.
                    _currModel.IsChanged = false;
                    _currModel.DocLinesModel.ToList().ForEach(f => f.IsChanged = false);
                    ClearAutosave();
                }
                else
                {
                    new PopUp(TypePopUp.Warning, Labels.ErrorValidation).ShowEx();
                    return false;
                }
                // The success popup appears only after a validated save has been applied.
                new PopUp(TypePopUp.Success, Labels.SaveDone).ShowEx();
                return true;
            }
            catch (Exception e)
            {
                // Errors are logged and reported as a failed save, so callers such as the close
                // and cost-check buttons stop.
                Logger.Error(e);
                GlobalStaticMethods.MouseStateArrow();
                return false;
            }
        }

        /// <summary>
        /// Cancella
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void delete_Click(object sender, RoutedEventArgs e)
        {
            // Confirmed or closed documents cannot be deleted.
            if (_currModel.Confirmed || _currModel.Closed)
            {
                new PopUp(TypePopUp.Warning, Labels.DocumentConfirmedOrCloseYet).ShowEx(); ;
                return;
            }

            var popUp = new PopUp(TypePopUp.Question, Labels.ConfirmDeleteDoc, this);
            popUp.ShowEx();
            // Only an explicit "no" stops here; a null dialog result goes on to delete.
            if (popUp.DialogResult == false)
                return;

            // With ID 0 no server delete is requested and the window just closes. A failed server
            // delete leaves the window open.
            if (_currModel.ID != 0 && !_service.DeleteDocuments(new long[] { _currModel.ID }).Result)
            {
                new PopUp(TypePopUp.Error, Labels.DeleteError).ShowEx();
                return;
            }
            Close();
        }

        /// <summary>
        /// Salva
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void save_Click(object sender, RoutedEventArgs e)
        {
            save();
        }

        private void btnConferm_Click(object sender, RoutedEventArgs e)
        {
            var popUpWant = new PopUp(TypePopUp.Question, Labels.WantConfirmDocument);
            popUpWant.ShowEx();
            // As in delete, only an explicit "no" stops the confirmation.
            if (popUpWant.DialogResult == false)
                return;

            // A false result from `ConfermaRighe` on the grid lines stops the confirmation before
            // any other check.
            if (!LetturaIaGriglia.ConfermaRighe(this, _dtgLine.ItemsSource?.Cast<DocumentLinesModel>()))
                return;

            // A document that is already confirmed and closed just closes the window.
            if (_currModel.Confirmed && _currModel.Closed)
            {
                Close();
                return;
            }

            if (Validate())
            {
                // The service confirms the current model. On failure the window stays open.
                if (_service.ConfirmDoc(_currModel).Result == false)
                {
                    new PopUp(TypePopUp.Error, Labels.ConfirmError).ShowEx();
                    return;
                }
                new PopUp(TypePopUp.Success, Labels.ConfirmDone).ShowEx();
            }
            else
            {
                new PopUp(TypePopUp.Warning, Labels.ErrorValidation).ShowEx();
                return;
            }
            // The window closes only after a successful confirmation.
            Close();
        }

        private void btnGenItemList_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var itemList = new List<long>();
                // Each grid item is cast to `DocumentLinesModel` in the loop header.
                foreach (DocumentLinesModel model in _dtgLine.ItemsSource)
                {
                    // Only lines whose type is marked as an item type and that have an `ItemId`
                    // add to the list.
                    if (EnumHelper.GetUDocLineTypesAtt(model.DocLineType).IsItemsType)
                    {
                        if (model.ItemId != null)
                            itemList.Add(model.ItemId.Value);
                    }
                }


                // Duplicates are removed, so ids [5, 5, 9] become [5, 9].
                var itemsStore = itemList.Distinct().ToArray();
                var locationInfo = _service.TakeItemPrefix(new NumerationsModel { NumerationType = NumerationType.ItemLists }).NumerationsModel.GetNumerationCode();

                var currUser = GlobalProperty.Instance().User;


                // The item list is created from the distinct ids, the current user and the
                // document code, and the new list opens in its own wizard.
                var request = _service.CreateItemListFromDoc(itemsStore, currUser, _currModel.DocumentCode);
                ShowWindows(typeof(Client.Modules._ItemList.Wizard.Wizard_ItemList), $"Wizard_ItemList{request.ItemListModel.ID}", _client, request.ItemListModel, Labels.EditItemList, Labels.itemlists_img.ToBitmap());
            }
            catch (Exception ex)
            {
                // Failures are only logged; no message is shown.
                Logger.Error(ex);
            }
        }

        private void btnCheckAddCost_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var popup = new PopUp(TypePopUp.Question, Labels.SaveToCheckCost, this, TextBlockDictionary.OrderError, LabelDictionary.OrderError, WindowsDictionary.History, Labels.CheckAddCost_Img);
                popup.ShowEx();
                // Unlike delete, this requires an explicit "yes"; a null result also stops.
                if (popup.DialogResult == null || popup.DialogResult == false)
                    return;

                // The document is saved first because the cost check is requested by the saved
                // document's ID. A failed save stops the check.
                if (!save())
                    return;

                var response = _service.GetCheckCostsDocument(new CheckCostsDocumentRequest(_currModel.ID));
                if (response.Result)
                {
                    // The amounts use the "0.00" format, so an estimate of 12.5 at 3.456 percent
                    // shows as "12.50 €" and "(3.46 %)".
                    var msg = Labels.EstimateCost + ": " + response.EstimateCost.ToString("0.00 €") + " (" + response.EstimateCostPerc.ToString("0.00") + " %) " + Environment.NewLine +
                              Labels.EffectiveCost + ": " + response.ActualAddCost.ToString("0.00 €") + " (" + response.ActualAddCostPerc.ToString("0.00") + " %) " + Environment.NewLine;
                    new PopUp(TypePopUp.Success, msg, this).ShowEx();
                }
                else
                    new PopUp(TypePopUp.Error, "Error: " + response.Ex?.Message, this).ShowEx();
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }


        private void btnLoadChoice_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Each option is a button of the menu: it closes the menu and the chosen load runs after it.
                PopUp menu = null;
                // `chosen` stays null unless an option button is clicked. `ux.load` is always
                // null, so closing the menu any other way runs nothing.
                RoutedEventHandler chosen = null;
                var ux = new
                {
                    load = (RoutedEventHandler)null,
                    popUp = menu = new PopUp(TypePopUp.ButtonChoice, Labels.ChooseLoadType, this, TextBlockDictionary.OrderError, LabelDictionary.OrderError, WindowsDictionary.History, Labels.LoadDocLine_Img),
                    dwi = (System.Func<string, byte[], RoutedEventHandler, Tuple<string, byte[], RoutedEventHandler>>)((string _label, byte[] _img,
                            RoutedEventHandler _btn_Click)
                        =>
                        {
                            // Each option button stores its handler and closes the menu. The
                            // returned tuple is not used by any caller in this method.
                            menu.ControlWrapPanel.AddButtonPopUp(_label, _img.ToBitmap()).Click += (_s, _ee) => { chosen = _btn_Click; menu.Close(); };
                            return new Tuple<string, byte[], RoutedEventHandler>(_label, _img, _btn_Click);
                        })
                };



                // For a confirmed document, only the load-from-imported option is offered.
                if (!_currModel.Confirmed)
                    ux.dwi(
                    Labels.LoadDocLine,
                    Labels.LoadDocLine_Img,
                    btnLoad_Click
                );

                ux.dwi(
                   Labels.LoadFromImported,
                   Labels.LoadDocLine_Img,
                   btnLoadFromBuffer_Click
               );

                if (!_currModel.Confirmed)
                    ux.dwi(
                   Labels.ImportXmlInvoice,
                   Labels.Import_Img,
                   btnImportXml_Click
               );

                if (!_currModel.Confirmed)
                    ux.dwi(
                   Labels.ReadWithAi,
                   Labels.LoadDocLine_Img,
                   btnLeggiIa_Click
               );

                // The Close button closes the menu without setting `chosen`.
                ux.popUp.ButtonStackPanel.AddButtonPopUp(Labels.Close, Labels.Close_Img.ToBitmap()).Click += (_sender, _e) =>
                {
                    ux.popUp.Close();
                };

                // The chosen handler receives the sender and arguments of the original click.
                ux.popUp.ShowEx();
                (chosen ?? ux.load)?.Invoke(sender, e);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        private void btnLoad_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Lines of a confirmed document are never reloaded.
                if (_currModel.Confirmed)
                    return;

                // A supplier must be chosen first, because it is part of the load request.
                if (_currModel._suppId == 0)
                {
                    new PopUp(TypePopUp.Warning, Labels.InsertSupplier, this).ShowEx();
                    return;
                }

                // Without a document code, the user picks one from the importable documents.
                // Cancelling the search leaves the code empty, and the check below ends the load.
                if (_currModel.DocumentCode.IsNullOrEmpties())
                {
                    var docsAll = _service.LoadDocToImport();

                    var popup = new PopUp(TypePopUp.Search, Labels.SelectDocument, this);
                    var cmb = popup.ControlWrapPanel.AddComboBox(Labels.DocumentCode, LabelDictionary.Default);
                    cmb.AddSource(docsAll.DocumentsNo);

                    popup.ShowEx();
                    if (popup.DialogResult == true)
                        _currModel.DocumentCode = cmb.SelectedValue.ToString();
                }

                if (_currModel.DocumentCode.IsNullOrEmpties())
                    return;


                // The date comes from the date picker, not from the model.
                var result = _service.LoadDocLine(_currModel.ID, _currModel._suppId, _currModel.DocumentCode, _dtpDate.SelectedDate);
                if (result.Result)
                {
                    // The loaded lines replace all current lines. The grid source is set to null
                    // first so the new list is taken up; here the grid and the model share the
                    // same list.
                    _currModel.DocLinesModel = result.DocumentLinesModels.ToList();
                    _dtgLine.ItemsSource = null;
                    _dtgLine.ItemsSource = _currModel.DocLinesModel;
                    updateHeader();
                    return;
                }
                // A load that returns no result shows a warning and leaves the current lines
                // unchanged.
                new PopUp(TypePopUp.Warning, Labels.LoadFailed).ShowEx();
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        private void _btnClose_Click(object sender, RoutedEventArgs e)
        {
            if (!_currModel.Confirmed)
            {
                // The save prompt appears only for unconfirmed documents where the header or any
                // line has changed.
                if (_currModel.IsChanged || _currModel.DocLinesModel.Any(w => w.IsChanged))
                {
                    var popup = new PopUp(TypePopUp.Question, Labels.SavingBeforeClose);
                    popup.ShowEx();
                    // A null dialog result counts as "yes". A failed save keeps the window open,
                    // while answering "no" closes it without saving.
                    if ((popup.DialogResult ?? true) && !save())
                        return;
                }
            }
            Close();
        }

        private void Wizard_SuppInvoice_Closing(object sender, CancelEventArgs e)
        {

        }

        /// <summary>
        /// Builds the two search entries of the line context menu. On an exception it logs the
        /// error and returns null, so callers receive null instead of a list.
        /// </summary>
        private IEnumerable<MenuItem> builderContextMenuItemRef()
        {
            try
            {
                var menuItems = new List<MenuItem>();
                var searchItem = new MenuItem();
                searchItem.Header = Labels.DiscoveryItems;
                // Each entry runs its search only when clicked.
                searchItem.Click += (sender, e) =>
                {
                    searchAndPopulateFromItem();
                };
                menuItems.Add(searchItem);

                searchItem = new MenuItem();
                searchItem.Header = Labels.DiscoverySupplierCodes;
                searchItem.Click += (sender, e) =>
                {
                    searchAndPopulateFromSuppRefOrSuppPackingSlip();
                };
                menuItems.Add(searchItem);
                return menuItems;
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                return null;
            }
        }
    }
}
