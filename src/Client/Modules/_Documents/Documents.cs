/*
 * Builds and drives the customer packing slip view of the document list, with a filter builder for
 * inventories. The filter panel builder creates controls and stores them in shared fields. The
 * filter method later reads those fields on the UI thread into a DocumentsFilter, which the
 * summary loader and the navigator's searches use. Grid setup adds data columns, per-row action
 * buttons and status-based row colouring. The remaining handlers delete single or selected
 * documents, open wizard windows, reset the filter fields and fill the summary panel from a
 * background service call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using CR_ClientManagerService;
using Common.Helper.Extention;
using Client.ObjectProviders;
using Client.Services;
using Common.BindingConverter;
using Common.Enum;
using Common.GlobalProperties;
using Common.Helper;
using Common.MessageDictionary;
using Common.Model;
using Common.Model.Filter;
using Common.StringFormat;
using VisualApplicationFramework;
using VisualApplicationFramework.Controls.CustomControl;
using VisualApplicationFramework.Controls.CustomControl.CustomDateColums;
using VisualApplicationFramework.Controls.Virtualization;
using Common.Service.ServiceHelper;
using System.Drawing;
using STF = StandardHelper;

using NerpLabels._Labels;

namespace Client.Modules._Documents
{
    /// <summary>   List of Documents. </summary>
    public partial class Documents : PageAncestralNavigator
    {
        /// <summary>
        /// Creates the packing slip filter controls in the given panel and stores each one in a
        /// field that the filter, clear and search methods read later. Each call replaces the
        /// previous references. Date From starts at the first day of the year, as returned by the
        /// helper, and Date To starts empty.
        /// </summary>
        private void createFastTabFilterCustPackingSlip(WrapPanel wrapPanel)
        {
            //1st Line

            _txtDocumentCode = CiD.AddTextBox(wrapPanel, NerpLabels._Labels.Labels.DocumentCode, TextBoxDictionary.TXT_DEFAULT, LabelDictionary.LBL_DEFAULT);
            _dtpDateFrom = CiD.AddDatePicker(wrapPanel, NerpLabels._Labels.Labels.DateFrom, LabelDictionary.LBL_DEFAULT, DatePickerDictionary.DTP_DEFAULT);
            _dtpDateFrom.SelectedDate = STF::Helper.DateTimeHelper.GetFirstOfTheYears();
            _dtpDateTo = CiD.AddDatePicker(wrapPanel, NerpLabels._Labels.Labels.DateTo, LabelDictionary.LBL_DEFAULT, DatePickerDictionary.DTP_DEFAULT);
            // Each combo gets a provider built from the service and a filter callback. The strings
            // give the display path and the ID value path.
            _cmbWarehouse = CiD.AddVirtualComboBox(wrapPanel, NerpLabels._Labels.Labels.Warehouse, new WarehousesProvider(_service, getFilterWarehouse), 20, "Warehouse", "ID",
                                    LabelDictionary.LBL_DEFAULT, ComboboxDictionary.CMB_DEFAULT);
            _cmbCustomer = CiD.AddVirtualComboBox(wrapPanel, NerpLabels._Labels.Labels.Customer, new CustomersProvider(_service, getFilterCustomers), 20, "Customer", "ID",
                                LabelDictionary.LBL_DEFAULT, ComboboxDictionary.CMB_DEFAULT);
            _cmbNumeration = CiD.AddVirtualComboBox(wrapPanel, NerpLabels._Labels.Labels.Numerations, new NumerationsProvider(_service, getFilterNumerations), 20, "PrefixSuffix", "ID",
                                LabelDictionary.LBL_DEFAULT, ComboboxDictionary.CMB_DEFAULT);

            //the 4th line
            _chkAssociated = CiD.AddCheckBox(wrapPanel, NerpLabels._Labels.Labels.Associated, LabelDictionary.LBL_DEFAULT, CheckBoxDictionary.CKB_DEFAULT, true, false, false);
            _chkAssociated.IsThreeState = true;
            _chkAssociated.IsChecked = null;
            _chkConfirmed = CiD.AddCheckBox(wrapPanel, NerpLabels._Labels.Labels.Confirmed, LabelDictionary.LBL_DEFAULT, CheckBoxDictionary.CKB_DEFAULT, true, false, false);
            _chkConfirmed.IsThreeState = true;
            _chkConfirmed.IsChecked = null;
            _chkClose = CiD.AddCheckBox(wrapPanel, NerpLabels._Labels.Labels.Close, LabelDictionary.LBL_DEFAULT, CheckBoxDictionary.CKB_DEFAULT, true, false, false);
            _chkClose.IsThreeState = true;
            _chkClose.IsChecked = null;
        }

        /// <summary>
        /// Builds the packing slip grid in display order: a selection column, data columns, status
        /// check columns, then three fixed-width action buttons. It also hooks row colouring. Star
        /// widths share the space left after the fixed pixel columns (30 + 3 × 50 = 180 px). The
        /// data columns total 11 stars and the three status columns total 2.4, so the customer
        /// column at 3 stars gets 3 / 13.4, about 22%, of the rest.
        /// </summary>
        private void InitColumnsBindingCustPackingSlip(DataGrid gridView)
        {
            var messageDic = MessageDictonaryManager.Instance();

            #region CheckBox Columns
            // The selection column is bound to the row's Selected property and wired to
            // SelectorHandler. This appears to be what GetSelectedRow reads when several documents
            // are deleted at once.
            gridView.Columns.Add(new DataGridCheckBoxColumnCustom("Selected", "", new DataGridLength(30, DataGridLengthUnitType.Pixel), false, true, gridView, SelectorHandler, 0, null, null));
            #endregion

            #region Text Columns

            gridView.Columns.Add(new DataGridColumnTxt("DocumentCode", NerpLabels._Labels.Labels.DocumentCode, new DataGridLength(1, DataGridLengthUnitType.Star), true, Common.StringFormat.LR_StringFormat.EMPTY,
                                        BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged, 0, null, 0, null, null, null, null));

            gridView.Columns.Add(new DataGridColumnTxt("Date", NerpLabels._Labels.Labels.Date, new DataGridLength(1, DataGridLengthUnitType.Star), true, Common.StringFormat.LR_StringFormat.YearMonthDay,
                                        BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged, 0, null, 0, null, null, null, null));
            // Column names starting with an underscore are binding paths on DocumentsModel, taken
            // as written.
            gridView.Columns.Add(new DataGridColumnTxt("_customerLocal", NerpLabels._Labels.Labels.Customer, new DataGridLength(3, DataGridLengthUnitType.Star), true, Common.StringFormat.LR_StringFormat.EMPTY,
                                        BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged, 0, null, 0, null, null, null, null));
            gridView.Columns.Add(new DataGridColumnTxt("_WarehouseLocal", NerpLabels._Labels.Labels.Warehouse, new DataGridLength(1, DataGridLengthUnitType.Star), true, Common.StringFormat.LR_StringFormat.EMPTY,
                                        BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged, 0, null, 0, null, null, null, null));

            gridView.Columns.Add(new DataGridColumnTxt("TotalItems", NerpLabels._Labels.Labels.TotalItem, new DataGridLength(1.0, DataGridLengthUnitType.Star), true, Common.StringFormat.LR_StringFormat.EMPTY,
                                        BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged, 0, null, 0, null, null, null, null));
            gridView.Columns.Add(new DataGridColumnTxt("TotalRow", NerpLabels._Labels.Labels.TotalRow, new DataGridLength(1, DataGridLengthUnitType.Star), true, Common.StringFormat.LR_StringFormat.EMPTY,
                                       BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged, 0, null, 0, null, null, null, null));
            // The money columns use the currency format. Counts and codes use the empty format.
            gridView.Columns.Add(new DataGridColumnTxt("TotalNoVat", NerpLabels._Labels.Labels.TotalNoVat, new DataGridLength(1, DataGridLengthUnitType.Star), true, LR_StringFormat.CurrencyDateGridColumn,
                                       BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged, 0, null, 0, null, null, null, null));
            gridView.Columns.Add(new DataGridColumnTxt("_totalTax", NerpLabels._Labels.Labels.TotalTax, new DataGridLength(1, DataGridLengthUnitType.Star), true, LR_StringFormat.CurrencyDateGridColumn,
                                       BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged, 0, null, 0, null, null, null, null));
            gridView.Columns.Add(new DataGridColumnTxt("Total", NerpLabels._Labels.Labels.Total, new DataGridLength(1, DataGridLengthUnitType.Star), true, LR_StringFormat.CurrencyDateGridColumn,
                                       BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged, 0, null, 0, null, null, null, null));

            #endregion

            #region CheckBox Columns
            // The status columns are bound to the same flags that drive the row colour and the
            // button visibility below.
            gridView.Columns.Add(new DataGridCheckBoxColumnCustom("Associated", NerpLabels._Labels.Labels.Associated, new DataGridLength(.8, DataGridLengthUnitType.Star), true, false, gridView, null, 0, null, null));
            gridView.Columns.Add(new DataGridCheckBoxColumnCustom("Confirmed", NerpLabels._Labels.Labels.Confirmed, new DataGridLength(.8, DataGridLengthUnitType.Star), true, false, gridView, null, 0, null, null));
            gridView.Columns.Add(new DataGridCheckBoxColumnCustom("Closed", NerpLabels._Labels.Labels.Closed, new DataGridLength(.8, DataGridLengthUnitType.Star), true, false, gridView, null, 0, null, null));
            #endregion

            #region Button Columns

            // The zoom button's Visibility is bound to the row's Associated flag through the
            // bool-to-visibility converter with argument false, so it can differ per row. The
            // field is kept so the handler is attached here.
            _goToInvoiceBtn =
            new DataGridColumnButtonCustom(NerpLabels._Labels.Labels.Zoom_Img, new DataGridLength(50, DataGridLengthUnitType.Pixel), ButtonDictionary.CELL, false, "Associated",
                                            UIElement.VisibilityProperty, new BindConvBoolToVisibility(false), null);
            gridView.Columns.Add(_goToInvoiceBtn);
            _goToInvoiceBtn.OnClick += btnZoomRow;

            // The edit button has no visibility binding and appears on every row.
            _btnEditRow =
            new DataGridColumnButtonCustom(NerpLabels._Labels.Labels.Edit_Img, new DataGridLength(50, DataGridLengthUnitType.Pixel), ButtonDictionary.CELL, false, null, null);
            gridView.Columns.Add(_btnEditRow);
            _btnEditRow.OnClick += btnEditRow;

            // The delete button's visibility follows the row's Confirmed flag, using the converter
            // with argument true.
            _btnDeleteRow =
            new DataGridColumnButtonCustom(NerpLabels._Labels.Labels.Delete_Img, new DataGridLength(50, DataGridLengthUnitType.Pixel), ButtonDictionary.CELL, false, "Confirmed",
                                            UIElement.VisibilityProperty, new BindConvBoolToVisibility(true), null);
            gridView.Columns.Add(_btnDeleteRow);
            _btnDeleteRow.OnClick += btnDeleteRow;

            #endregion

            // Row colours come from the global properties singleton, captured once so every
            // LoadingRow call uses the same instance.
            var gl = GlobalProperty.Instance();
            // LoadingRow fires each time a row container is prepared, and the grid can reuse
            // containers. The branches cover every Confirmed/Closed combination, so each
            // DocumentsModel row always gets a background and never keeps a reused row's old
            // colour.
            gridView.LoadingRow += (object sender, DataGridRowEventArgs e) =>
            {
                if (e.Row.Item is DocumentsModel dm)
                {
                    // An unconfirmed document gets LineNotConfirm whatever its Closed flag is.
                    // Confirmed and open gives LineConfirmNotClose. Confirmed and closed gives
                    // LineConfirmedAndClose.
                    if (!dm.Confirmed)
                    {
                        e.Row.Background = gl.LineNotConfirm;
                    }
                    else if (!dm.Closed)
                    {
                        e.Row.Background = gl.LineConfirmNotClose;
                    }
                    else
                    {
                        if (dm.Closed && dm.Confirmed)
                        {
                            e.Row.Background = gl.LineConfirmedAndClose;
                        }
                    }
                }
            };
        }

        /// <summary>
        /// Deletes the navigator's current document. The generic delete confirmation comes first,
        /// then the status check, then a document-specific question. Any refusal or a missing
        /// current item ends the method without calling the service.
        /// </summary>
        private void btnDeleteCustPackingSlip()
        {
            if (!PopUp.ShowConfirmDelete())
            {
                return;
            }

            DocumentsModel dm = this._virtualNavigator.CurrentItem as DocumentsModel;
            if (dm == null)
            {
                return;
            }

            // Confirmed or closed documents are only reported with an information popup and never
            // reach the service.
            if (dm.Confirmed || dm.Closed)
            {
                new PopUp(TypePopUp.INFO, NerpLabels._Labels.Labels.ImpossibleDeleteDocumentConfirmedOrClosed, this, TextBlockDictionary.TBKDEFAULT, LabelDictionary.LBL_DEFAULT, WindowsDictionary.ALERT_DIALOG_BOX).ShowEx();
                return;
            }

            PopUp popUp = new PopUp(TypePopUp.QUESTION, NerpLabels._Labels.Labels.ConfirmDeleteDoc, this, TextBlockDictionary.TBKDEFAULT, LabelDictionary.LBL_DEFAULT, WindowsDictionary.ALERT_DIALOG_BOX);
            popUp.ShowEx();

            // Only an explicit false result stops the method here.
            if (popUp.DialogResult == false)
            {
                return;
            }

           
            if (dm != null)
            {
                // The service takes an array of IDs, so a single document is sent as a one-element
                // array. A true Result means the delete succeeded. Anything else shows the delete
                // error popup.
                if (this._service.DeleteDocuments(new long[] { dm.ID }).Result)
                {
                    // The refresh is queued through BeginInvoke from a worker task. It therefore
                    // runs on the UI thread after this handler has returned, not inside it.
                    Task.Run(() => this.Dispatcher.BeginInvoke(new Action(() => _virtualNavigator.Refresh())));

                    return;
                }
                new PopUp(TypePopUp.INFO, NerpLabels._Labels.Labels.DeleteError, this, TextBlockDictionary.TBKDEFAULT, LabelDictionary.LBL_DEFAULT, WindowsDictionary.ALERT_DIALOG_BOX).ShowEx();
            }
        }

        /// <summary>
        /// Builds a DocumentsFilter for packing slips from the current control values.
        /// Dispatcher.Invoke runs the reads synchronously on the UI thread, so a worker thread can
        /// call this and still get a fully filled filter back. An empty or null document code
        /// becomes null.
        /// </summary>
        private Common.Model.Filter.GenericFilter GetFilterCustPackingSlip()
        {
            Common.Model.Filter.GenericFilter filter = null;
            Dispatcher.Invoke(new Action(() =>
            {
                // The four Check values start at -1. The loop sets 0 when the matching box is
                // checked and 1 when it is unchecked. An indeterminate box leaves -1.
                filter = new DocumentsFilter()
                {
                    OrderNumber = this._txtDocumentCode.Text != null && this._txtDocumentCode.Text != string.Empty ? _txtDocumentCode.Text : null,
                    Document_type = (int)DocumentType.CustPackingSlip,
                    Customer = this._cmbCustomer.SelectedItem as CustomerModel,
                    Warehouse = this._cmbWarehouse.SelectedItem as WarehouseModel,
                    Numeration = _cmbNumeration.SelectedItem as NumerationsModel,
                    DateFrom = _dtpDateFrom.SelectedDate,
                    DateTo = _dtpDateTo.SelectedDate,
                    Associated = _chkAssociated.IsChecked,
                    Confirmed = _chkConfirmed.IsChecked,
                    Closed = _chkClose.IsChecked,

                    CheckEquilibrium = -1,
                    CheckFiscalYear = -1,
                    CheckIgnoredBalanced = -1,
                    CheckIgnoredPeriod = -1
                };

                // Extra check boxes are recognised by comparing their displayed Content text with
                // the label strings, so the labels and this comparison must stay in sync. The loop
                // casts every child to CheckBox.
                foreach (CheckBox currentCheck in _wrapCheckBoxes.Children)
                {
                    // Checked, StandardDocument and IncomeDocument are only ever set to true here.
                    // Otherwise they keep the filter's default value.
                    if (currentCheck.Content.ToString() == NerpLabels._Labels.Labels.Checked && currentCheck.IsChecked == true)
                    {
                        ((DocumentsFilter)filter).Checked = true;
                    }

                    // Example: an unchecked CheckEquilibrium box gives 1, a checked one gives 0,
                    // and a null state keeps -1.
                    if (currentCheck.Content.ToString() == NerpLabels._Labels.Labels.CheckEquilibrium && currentCheck.IsChecked == true)
                    {
                        ((DocumentsFilter)filter).CheckEquilibrium = 0;
                    }
                    else if (currentCheck.Content.ToString() == NerpLabels._Labels.Labels.CheckEquilibrium && currentCheck.IsChecked == false)
                    {
                        ((DocumentsFilter)filter).CheckEquilibrium = 1;
                    }

                    if (currentCheck.Content.ToString() == NerpLabels._Labels.Labels.StandardDocument && currentCheck.IsChecked == true)
                    {
                        ((DocumentsFilter)filter).StandardDocument = true;
                    }

                    if (currentCheck.Content.ToString() == NerpLabels._Labels.Labels.IncomeDocument && currentCheck.IsChecked == true)
                    {
                        ((DocumentsFilter)filter).IncomeDocument = true;
                    }

                    if (currentCheck.Content.ToString() == NerpLabels._Labels.Labels.CheckFiscalYear && currentCheck.IsChecked == true)
                    {
                        ((DocumentsFilter)filter).CheckFiscalYear = 0;
                    }
                    else if (currentCheck.Content.ToString() == NerpLabels._Labels.Labels.CheckFiscalYear && currentCheck.IsChecked == false)
                    {
                        ((DocumentsFilter)filter).CheckFiscalYear = 1;
                    }

                    if (currentCheck.Content.ToString() == NerpLabels._Labels.Labels.CheckIgnoredBalanced && currentCheck.IsChecked == true)
                    {
                        ((DocumentsFilter)filter).CheckIgnoredBalanced = 0;
                    }
                    else if (currentCheck.Content.ToString() == NerpLabels._Labels.Labels.CheckIgnoredBalanced && currentCheck.IsChecked == false)
                    {
                        ((DocumentsFilter)filter).CheckIgnoredBalanced = 1;
                    }

                    if (currentCheck.Content.ToString() == NerpLabels._Labels.Labels.CheckIgnoredPeriod && currentCheck.IsChecked == true)
                    {
                        ((DocumentsFilter)filter).CheckIgnoredPeriod = 0;
                    }
                     else if (currentCheck.Content.ToString() == NerpLabels._Labels.Labels.CheckIgnoredPeriod && currentCheck.IsChecked == false)
                    {
                        ((DocumentsFilter)filter).CheckIgnoredPeriod = 1;
                    }

                }
            }));

            // The filter is assigned inside the Invoke callback. It is non-null here because
            // Invoke waits for the callback to finish.
            return filter;

        }

        /// <summary>
        /// Deletes every selected row in one service call. The row count goes to the confirmation
        /// prompt. With zero rows nothing is sent even after confirmation.
        /// </summary>
        private void btnDeleteTopClickCustPackingSlip()
        {
            // The rows are cast to DocumentsModel, so the navigator is expected to hold only that
            // type.
            List<DocumentsModel> dm = this._virtualNavigator.GetSelectedRow(false).Cast<DocumentsModel>().ToList();

            if (!PopUp.ShowConfirmDelete(dm.Count))
            {
                return;
            }

          
            if (dm.Count > 0)
            {
                // Unlike the single delete, success here calls Search directly, which rebuilds the
                // list with the current filter.
                if (this._service.DeleteDocuments(dm.Select(s => s.ID).ToArray()).Result)
                {
                    Search();
                    return;
                }
                PopUp popUp = new PopUp(TypePopUp.INFO, NerpLabels._Labels.Labels.DeleteError, this, TextBlockDictionary.TBKDEFAULT, LabelDictionary.LBL_DEFAULT, WindowsDictionary.ALERT_DIALOG_BOX); popUp.ShowEx();
            }
        }

        private void btnAddClickCustPackingSlip()
        {
            // A new model is created with the packing slip type before the wizard opens, so the
            // wizard starts with the right document type.
            DocumentsModel docModel = new DocumentsModel(DocumentType.CustPackingSlip);

            // Interpolating the literal 0 gives the key "Wizard_CustPackingSlip0" for every new
            // document.
            this.ShowWindows(typeof(Wizard.Wizard_CustPackingSlip),
                             $"Wizard_CustPackingSlip{0}",
                             docModel, NerpLabels._Labels.Labels.EditCustPackingSlip, NerpLabels._Labels.Labels.CustPackingSlip_Img.ToBitmap(), this._client, this._service);
        }

        /// <summary>
        /// Opens the packing slip wizard for an existing document. The window key includes its ID,
        /// so each document gets its own key. A null model does nothing.
        /// </summary>
        private void btnEditClickCustPackingSlip(DocumentsModel documentsModel)
        {
            if (documentsModel != null)
            {
                this.ShowWindows(typeof(Wizard.Wizard_CustPackingSlip),
                                 $"Wizard_CustPackingSlip{documentsModel.ID}",
                                 documentsModel, NerpLabels._Labels.Labels.EditCustPackingSlip, NerpLabels._Labels.Labels.CustPackingSlip_Img.ToBitmap(), this._client, this._service);
            }
        }

        /// <summary>
        /// Opens the customer invoice wizard with the same packing slip model and a key built from
        /// the packing slip's ID. This is the handler reached through the zoom column, which is
        /// shown only for associated rows.
        /// </summary>
        private void btnGoToInvoiceCustPackingSlip(DocumentsModel documentsModel)
        {
            if (documentsModel != null)
            {
                ShowWindows(typeof(Wizard.Wizard_CustInvoice),
                                 $"Wizard_CustInvoice{documentsModel.ID}",
                                 documentsModel, NerpLabels._Labels.Labels.EditCustInvoice, NerpLabels._Labels.Labels.CustInvoice_Img.ToBitmap(), this._client, this._service);
            }
        }

        /// <summary>
        /// Resets the packing slip filter to its initial state and empties the navigator. Each
        /// field is null-checked because the fields are shared between filter builders. The
        /// inventory builder, for example, never creates the associated or customer controls, so
        /// they may be null here.
        /// </summary>
        private void clearFieldFilterCustPackingSlip()
        {
            if (_txtDocumentCode != null)
            {
                _txtDocumentCode.Text = null;
            }

            if (_cmbWarehouse != null)
            {
                // Both SelectedItem and Text are cleared, so no typed search text is left in the
                // virtual combo.
                _cmbWarehouse.SelectedItem = null;
                _cmbWarehouse.Text = null;
            }
            if (_cmbCustomer != null)
            {
                _cmbCustomer.SelectedItem = null;
                _cmbCustomer.Text = null;
            }
            if (_cmbNumeration != null)
            {
                _cmbNumeration.SelectedItem = null;
                _cmbNumeration.Text = null;
            }

            if (_dtpDateFrom != null)
            {
                // Date From goes back to the first of the year, matching its value when created.
                // Date To goes back to empty.
                _dtpDateFrom.SelectedDate = STF::Helper.DateTimeHelper.GetFirstOfTheYears();
            }

            if (_dtpDateTo != null)
            {
                _dtpDateTo.SelectedDate = null;
            }

            // The status boxes return to null, the indeterminate state they were created with.
            if (_chkAssociated != null)
            {
                _chkAssociated.IsChecked = null;
            }
            
            if (_chkConfirmed != null)
            {
                _chkConfirmed.IsChecked = null;
            }

            if (_chkClose != null)
            {
                _chkClose.IsChecked = null;
            }

            this._virtualNavigator?.Clear();
        }

        /// <summary>
        /// Rebuilds the summary panel. The panel is cleared synchronously on the UI thread, then
        /// the totals are fetched on a worker task and the labels are added back on the UI thread.
        /// If the service's Result is false the panel stays empty.
        /// </summary>
        private void loadSummaryCustPackingSlip()
        {
            this.Dispatcher?.Invoke(new Action(() =>
            {
                this._wrapSummary.Children.Clear();
            }));

            Task.Run(() =>
            {
                // The call runs off the UI thread. The filter is built through GetFilter, and the
                // result is cast to DocumentsFilter.
                var res = this._service.GetSummaryCustPackingSlip(this.GetFilter() as DocumentsFilter);

                if (res.Result)
                {
                    this.Dispatcher?.Invoke(new Action(() =>
                    {
                        // The spaces and the euro sign are literal characters in custom numeric
                        // formats. For example, a row count of 1234567 is shown as "1 234 567".
                        CiD.AddDoubleLabelBaseStyle(this._wrapSummary, NerpLabels._Labels.Labels.TotalRow, res.TotalRow.ToString("# ### ##0"));
                        CiD.AddDoubleLabelBaseStyle(this._wrapSummary, NerpLabels._Labels.Labels.TotalNoVat, res.TotalNoVat.ToString("# ### ##0.00 €"));
                        CiD.AddDoubleLabelBaseStyle(this._wrapSummary, NerpLabels._Labels.Labels.Total, res.Total.ToString("# ### ##0.00 €"));
                    }));
                }
            });
        }

        /// <summary>
        /// Builds the inventory filter in the same shared fields as the packing slip filter. The
        /// code, dates and warehouse go in a nested first panel. The numeration combo goes directly
        /// into the outer panel, and the three-state boxes go in a second nested panel. No date
        /// default is set here, unlike the packing slip filter.
        /// </summary>
        private void createFastTabFilterInventary(WrapPanel wrapPanel)
        {
            var w1 = CiD.AddWrapPanel(wrapPanel);
            //1st Line
            _txtDocumentCode = CiD.AddTextBox(w1, NerpLabels._Labels.Labels.InventoryCode, TextBoxDictionary.TXT_DEFAULT, LabelDictionary.LBL_DEFAULT);
            _dtpDateFrom = CiD.AddDatePicker(w1, NerpLabels._Labels.Labels.DateFrom, LabelDictionary.LBL_DEFAULT, DatePickerDictionary.DTP_DEFAULT);
            // The Date To label uses the LBL_47 style. The other labels use the default style.
            _dtpDateTo = CiD.AddDatePicker(w1, NerpLabels._Labels.Labels.DateTo, LabelDictionary.LBL_47, DatePickerDictionary.DTP_DEFAULT);
            _cmbWarehouse = CiD.AddVirtualComboBox(w1, NerpLabels._Labels.Labels.Warehouse, new WarehousesProvider(_service, getFilterWarehouse), 20, "Warehouse", "ID",
                                    LabelDictionary.LBL_DEFAULT, ComboboxDictionary.CMB_DEFAULT);

            _cmbNumeration = CiD.AddVirtualComboBox(wrapPanel, NerpLabels._Labels.Labels.Numerations, new NumerationsProvider(_service, getFilterNumerations), 20, "PrefixSuffix", "ID",
                                LabelDictionary.LBL_DEFAULT, ComboboxDictionary.CMB_DEFAULT);

            var w2 = CiD.AddWrapPanel(wrapPanel);

            // Partial inventory, confirmed and closed start indeterminate, like the packing slip
            // status boxes.
            _chkPartialInventory = CiD.AddCheckBox(w2, NerpLabels._Labels.Labels.PartialInventory, LabelDictionary.LBL_DEFAULT, CheckBoxDictionary.CKB_DEFAULT, true, false, false);
            _chkPartialInventory.IsThreeState = true;
            _chkPartialInventory.IsChecked = null;
            _chkConfirmed = CiD.AddCheckBox(w2, NerpLabels._Labels.Labels.Confirmed, LabelDictionary.LBL_DEFAULT, CheckBoxDictionary.CKB_DEFAULT, true, false, false);
            _chkConfirmed.IsThreeState = true;
            _chkConfirmed.IsChecked = null;
            _chkClose = CiD.AddCheckBox(w2, NerpLabels._Labels.Labels.Close, LabelDictionary.LBL_DEFAULT, CheckBoxDictionary.CKB_DEFAULT, true, false, false);
            _chkClose.IsThreeState = true;
            _chkClose.IsChecked = null;
        }
    }
}
