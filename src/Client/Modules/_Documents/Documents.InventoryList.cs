/*
 * Runs the inventory view of the Documents page: it sets up the inventory grid and its row
 * colours, builds the filter panel controls, and turns their values into a GenericFilter for the
 * list. It also clears those controls, deletes one or several documents and opens the inventory
 * wizard to add or edit a document. The filter control fields are shared state: the panel builder
 * creates them, GetFilterInventory reads them and clearFieldFilterInventary resets them, each
 * guarding against fields that were never created. Both delete paths refuse confirmed or closed
 * documents before calling _service.DeleteDocuments, then reload the list through
 * _virtualNavigator.Refresh or Search.
 */
using Client.ObjectProviders;
using Client.Services;
using Common.BindingConverter;
using Common.Helper.Extention;
using Common.GlobalProperties;
using Common.MessageDictionary;
using Common.Model;
using Common.Model.Filter;
using Common.Service.ServiceHelper;
using CR_ClientManagerService;
using CynerenLabels._Labels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Common.StringFormat;
using Common.Enum;
using VisualApplicationFramework;
using StandardHelper.Helper;
using VisualApplicationFramework.Controls.CustomControl;
using VisualApplicationFramework.Controls.CustomControl.CustomDateColums;
using VisualApplicationFramework.Controls.Virtualization;

namespace Client.Modules._Documents
{
    /// <summary>
    /// Lógica de interacción para Documents.xaml
    /// </summary>
    public partial class Documents : PageAncestralNavigator
    {
        #region Inventary

        /// <summary>
        /// Adds the columns in display order and keeps the edit and delete button columns in
        /// _btnEditRow and _btnDeleteRow, with their OnClick events wired to btnEditRow and
        /// btnDeleteRow.
        /// </summary>
        private void InitColumnsBindingInventary(DataGrid gridView)
        {
            MessageDictonaryManager.Instance();
            gridView.Columns.Add(new DataGridCheckBoxColumnCustom("Selected", "", new DataGridLength(30, DataGridLengthUnitType.Pixel), false, true, gridView, SelectorHandler, 0, null, null));
            // Each column binds to a DocumentsModel property by its name as a string, so renaming
            // a property there breaks the binding silently, since WPF reports binding errors only
            // as trace output.
            gridView.Columns.Add(new DataGridColumnTxt("DocumentCode", Labels.InventoryCode, new DataGridLength(1, DataGridLengthUnitType.Star), true, "", BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged));
            // Date is shown with LR_StringFormat.YearMonthDay and TotalCost further down with the
            // currency format; the other text columns have no format.
            gridView.Columns.Add(new DataGridColumnTxt("Date", Labels.Date, new DataGridLength(1, DataGridLengthUnitType.Star), true, LR_StringFormat.YearMonthDay, BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged));
            gridView.Columns.Add(new DataGridColumnTxt("_WarehouseLocal", Labels.Warehouse, new DataGridLength(1, DataGridLengthUnitType.Star), true, "", BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged));
            gridView.Columns.Add(new DataGridColumnTxt("TotalItems", Labels.TotalItem, new DataGridLength(1, DataGridLengthUnitType.Star), true, "", BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged));
            gridView.Columns.Add(new DataGridColumnTxt("TotalRow", Labels.TotalRow, new DataGridLength(1, DataGridLengthUnitType.Star), true, "", BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged));
            gridView.Columns.Add(new DataGridColumnTxt("TotalCost", Labels.TotalValue, new DataGridLength(1, DataGridLengthUnitType.Star), true, LR_StringFormat.CurrencyDateGridColumn, BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged));
            gridView.Columns.Add(new DataGridCheckBoxColumnCustom("PartialInventory", Labels.PartialInventory, new DataGridLength(1, DataGridLengthUnitType.Star), true, false, gridView, null));
            gridView.Columns.Add(new DataGridCheckBoxColumnCustom("Confirmed", Labels.Confirmed, new DataGridLength(1, DataGridLengthUnitType.Star), true, false, gridView, null));
            gridView.Columns.Add(new DataGridCheckBoxColumnCustom("Closed", Labels.Closed, new DataGridLength(1, DataGridLengthUnitType.Star), true, false, gridView, null));
            _btnEditRow = new DataGridColumnButtonCustom(Labels.Edit_Img, new DataGridLength(50, DataGridLengthUnitType.Pixel), ButtonDictionary.Edit);
            gridView.Columns.Add(_btnEditRow);
            _btnEditRow.OnClick += btnEditRow;

            // The delete button's visibility is bound to the row's Confirmed value through
            // BindConvBoolToVisibility(true), so its presence follows the confirmation state; both
            // delete paths below still check Confirmed and Closed themselves.
            _btnDeleteRow = new DataGridColumnButtonCustom(Labels.Delete_Img, new DataGridLength(50, DataGridLengthUnitType.Pixel), ButtonDictionary.Edit, false, "Confirmed", VisibilityProperty, new BindConvBoolToVisibility(true));
            gridView.Columns.Add(_btnDeleteRow);
            _btnDeleteRow.OnClick += btnDeleteRow;
            // The GlobalProperty instance is captured once by the LoadingRow handler, and its
            // brushes are read each time a row loads.
            var gp = GlobalProperty.Instance();
            // LoadingRow also fires when a virtualized row container is reused for another item,
            // so the background is cleared first; rows that match no branch get the grid's
            // default background instead of the previous item's colour.
            gridView.LoadingRow += (sender, e) =>
            {
                // An item that is not a DocumentsModel gives null here and keeps the cleared
                // default background.
                DocumentsModel row = e.Row.Item as DocumentsModel;
                e.Row.ClearValue(Control.BackgroundProperty);
                if (row != null)
                {
                    // The branches are checked in order and the first match wins. Example:
                    // Confirmed=false, Closed=true gives LineNotConfirm; Confirmed=true,
                    // Closed=true, Paid=false matches none and keeps the default background.
                    if (!row.Confirmed)
                    {
                        //Is not confirmed
                        e.Row.Background = gp.LineNotConfirm;
                        return;
                    }
                    else if(!row.Closed)
                    {
                        //Is confirmed but is not closed
                        e.Row.Background = gp.LineConfirmNotClose;
                        return;
                    }
                    else if (row.Paid && row.Closed && row.Confirmed)
                    {
                        //Confirmed, closed and paid
                        e.Row.Background = gp.LineConfirmedAndClose;
                        return;
                    }
                }
            };
        }

        /// <summary>
        /// Deletes the navigator's current item, not the checkbox selection. It asks twice, first
        /// through ShowConfirmDelete and then with a CONFIRM popup, and refuses confirmed or closed
        /// documents before the server is called.
        /// </summary>
        private void btnDeleteInventary()
        {
            if (!PopUp.ShowConfirmDelete())
                return;

            DocumentsModel selected = _virtualNavigator.CurrentItem;
            if (selected == null)
                return;
            
            if (selected.Confirmed || selected.Closed) {
                new PopUp(TypePopUp.ERROR, Labels.ImpossibleDeleteDocumentConfirmedOrClosed, this, TextBlockDictionary.None, LabelDictionary.PopUp).ShowEx();
                return;
            }
            PopUp popUp = new PopUp(TypePopUp.CONFIRM, Labels.ConfirmDeleteDoc, this, TextBlockDictionary.None, LabelDictionary.PopUp);
            popUp.ShowEx();
            if (popUp.DialogResult == false)
                return;
            // selected was already checked for null above, before the Confirmed/Closed test.
            if (selected != null)
            {
                // The single ID goes in a one-element array to the same service call as the bulk
                // delete.
                ResponseModel oDeleteResponse = _service.DeleteDocuments(new long[] { selected.ID });
                if (oDeleteResponse.Result)
                    Task.Run(() => Dispatcher.BeginInvoke(new Action(() => _virtualNavigator.Refresh())));
                else
                    new PopUp(TypePopUp.ERROR, Labels.DeleteError, this, TextBlockDictionary.None, LabelDictionary.PopUp).ShowEx();
            }
        }

        /// <summary>
        /// Reads the filter controls inside Dispatcher.Invoke so it can be called from a non-UI
        /// thread. Invoke is synchronous, so filter is assigned before the return.
        /// </summary>
        private GenericFilter GetFilterInventory()
        {
            GenericFilter filter = null;
            Dispatcher.Invoke(() => 
            {
                filter = new GenericFilter
                {
                    Filter = new List<GenericFilterGroup>(),
                    Sort = "Date,DocumentCode,ID",
                    Descending = true,
                    DocumentType = _documentType,
                    ShowColumns =   ShowColumn.InventaryNumeration |
                                    ShowColumn.InventaryWarehouse |
                                    ShowColumn.ChkConfirmed |
                                    ShowColumn.ChkClosed |
                                    ShowColumn.IsPartialInventory,
                    NumerationDocumentType = (short)VirtualNumerationType.InventoryOperation,
                    
                };

                // These are three-state checkboxes. Null leaves the filter property unset, while
                // an unchecked box sets it to false rather than skipping it.
                if (_chkPartialInventory.IsChecked != null)
                {
                    filter.PartialInventory = _chkPartialInventory.IsChecked == true;
                }

                if (_chkConfirmed.IsChecked != null)
                {
                    filter.Confirmed = _chkConfirmed.IsChecked == true;
                }

                if (_chkClose.IsChecked != null)
                {
                    filter.Closed = _chkClose.IsChecked == true;
                }

                // The ?. guards cover controls that this filter panel never created.
                // Whitespace-only text adds no DocumentCode entry.
                if (!string.IsNullOrWhiteSpace(_txtDocumentCode?.Text))
                    filter.Filter.Add(new GenericFilterGroup { Filter = "DocumentCode", Value = _txtDocumentCode.Text });

                // The selected item is expected to be a WarehouseModel; the as-cast gives null for
                // any other type before .ID is read.
                if (_cmbWarehouse?.SelectedItem != null)
                    filter.Filter.Add(new GenericFilterGroup { Filter = "WarehouseID", Value = (_cmbWarehouse.SelectedItem as WarehouseModel).ID.ToString() });
                
                if (_cmbNumeration?.SelectedItem != null)
                    filter.Filter.Add(new GenericFilterGroup { Filter = "NumerationID", Value = (_cmbNumeration.SelectedItem as NumerationsModel).ID.ToString() });

                // Both date bounds are written as text without a time part, using
                // DateWihoutTime_StringFormat.
                if (_dtpDateFrom?.SelectedDate != null)
                    filter.Filter.Add(new GenericFilterGroup { Filter = "DateFrom", Value = _dtpDateFrom.SelectedDate.Value.ToString(LR_StringFormat.DateWihoutTime_StringFormat) });

                if (_dtpDateTo?.SelectedDate != null)
                    filter.Filter.Add(new GenericFilterGroup { Filter = "DateTo", Value = _dtpDateTo.SelectedDate.Value.ToString(LR_StringFormat.DateWihoutTime_StringFormat) });

            });
            return filter;
        }

        #endregion

        #region Toolbar's Action
        /// <summary>
        /// The selected count goes to the confirm popup before the empty check, so with nothing
        /// selected the popup still shows and then nothing is deleted. On success the list is
        /// reloaded through Search.
        /// </summary>
        private void btnDeleteTopClickInventory()
        {
            // Confirmed or closed documents among the selected ones block the whole bulk delete
            // before any ID is sent, as in the row delete.
            List<DocumentsModel> lItemSelecteds = _virtualNavigator.GetSelectedRow(false).Cast<DocumentsModel>().ToList();

            if (!PopUp.ShowConfirmDelete(lItemSelecteds.Count()))
                return;

            if (lItemSelecteds.Count > 0)
            {
                if (lItemSelecteds.Any(s => s.Confirmed || s.Closed))
                {
                    new PopUp(TypePopUp.ERROR, Labels.ImpossibleDeleteDocumentConfirmedOrClosed, this, TextBlockDictionary.None, LabelDictionary.PopUp).ShowEx();
                    return;
                }
                // All selected IDs go to the server in one call, so the service gets a single
                // request for the whole selection.
                ResponseModel oDeleteResponse = _service.DeleteDocuments(lItemSelecteds.Select(s => s.ID).ToArray());
                if (oDeleteResponse.Result)
                    Search();
                else
                {
                    PopUp popupError = new PopUp(TypePopUp.ERROR, Labels.DeleteError, this, TextBlockDictionary.None, LabelDictionary.PopUp);
                    popupError.ShowEx();
                }
            }

        }

        /// <summary>
        /// Opens the wizard on a new DocumentsModel created with DocumentType.InternalRequirement,
        /// passing the same title, icon, client and service as an edit.
        /// </summary>
        private void btnAddClickInventory()
        {
            DocumentsModel documentsModel = new DocumentsModel(DocumentType.InternalRequirement);
            // The interpolated {0} inserts a literal 0, so every new-document window is keyed
            // "Wizard_Inventory0".
            ShowWindows(typeof(Wizard.Wizard_Inventory), $"{nameof(Wizard.Wizard_Inventory)}{0}", new object[] { documentsModel, Labels.EditInventory, Labels.Inventary_Img.ToBitmap(), _client, _service });
        }

        /// <summary>
        /// A null document opens nothing. Otherwise the window key ends in the document's ID, for
        /// example "Wizard_Inventory42" for ID 42, so each document gets its own key.
        /// </summary>
        private void btnEditClickInventory(DocumentsModel documentsModel)
        {
            if (documentsModel != null)
                ShowWindows(typeof(Wizard.Wizard_Inventory), $"{nameof(Wizard.Wizard_Inventory)}{documentsModel.ID}", new object[] { documentsModel, Labels.EditInventory, Labels.Inventary_Img.ToBitmap(), _client, _service });
        }

        #endregion

        #region General

        /// <summary>
        /// Returns each filter control to its empty state and empties the navigator's list. The
        /// three-state checkboxes go back to null, which GetFilterInventory treats as no filter.
        /// </summary>
        private void clearFieldFilterInventary()
        {
            if (_txtDocumentCode != null)
                _txtDocumentCode.Text = null;
            if (_cmbWarehouse != null)
            {
                _cmbWarehouse.SelectedItem = null;
                _cmbWarehouse.Text = null;
            }
            if (_cmbNumeration != null)
            {
                _cmbNumeration.SelectedItem = null;
                _cmbNumeration.Text = null;
            }
            // DateFrom is cleared to null here, although the panel builder first sets it to the
            // value from DateTimeHelper.GetFirstOfTheYears.
            if (_dtpDateFrom != null)
                _dtpDateFrom.SelectedDate = null;
            if (_dtpDateTo != null)
                _dtpDateTo.SelectedDate = null;
            if (_chkPartialInventory != null)
                _chkPartialInventory.IsChecked = null;
            if (_chkConfirmed != null)
                _chkConfirmed.IsChecked = null;
            if (_chkClose != null)
                _chkClose.IsChecked = null;

            if(_virtualNavigator != null)
                _virtualNavigator.Clear();
        }

        #endregion

        #region FilterUI

        /// <summary>
        /// Creates the filter controls in the wrap panel in display order and stores them in the
        /// fields that the filter and clear methods read. For CashBarrier documents the add button
        /// is hidden.
        /// </summary>
        private void createFastTabFilterSellCashBarrier(WrapPanel wrapPanel)
        {
            if (_documentType == DocumentType.CashBarrier)
                _btnAdd.Visibility = Visibility.Collapsed;
            _txtDocumentCode = CiD.AddTextBox(wrapPanel, Labels.DocumentCode, TextBoxDictionary.None, LabelDictionary.Filter);
            _dtpDateFrom = CiD.AddDatePicker(wrapPanel, Labels.DateFrom, LabelDictionary.Filter, DatePickerDictionary.None);
            _dtpDateFrom.SelectedDate = DateTimeHelper.GetFirstOfTheYears();
            _dtpDateTo = CiD.AddDatePicker(wrapPanel, Labels.DateTo, LabelDictionary.Filter, DatePickerDictionary.None);
            // Both combos load their items through providers that call _service with the matching
            // filter callback. They show the Warehouse or PrefixSuffix property and use ID as the
            // value path.
            _cmbWarehouse = CiD.AddVirtualComboBox(wrapPanel, Labels.Warehouse, new WarehousesProvider(_service, getFilterWarehouse), 20, nameof(WarehouseModel.Warehouse), "ID", LabelDictionary.Filter, ComboboxDictionary.None);
            _cmbNumeration = CiD.AddVirtualComboBox(wrapPanel, Labels.Numerations, new NumerationsProvider(_service, getFilterNumerations), 20, nameof(NumerationsModel.PrefixSuffix), "ID", LabelDictionary.Filter, ComboboxDictionary.None);
            _chkConfirmed = CiD.AddCheckBox(wrapPanel, Labels.Confirmed, LabelDictionary.Filter, CheckBoxDictionary.None);
            // Enabling three states and setting null starts the box in the no-filter state, which
            // GetFilterInventory leaves out of the filter.
            _chkConfirmed.IsThreeState = true;
            _chkConfirmed.IsChecked = null;
            _chkClose = CiD.AddCheckBox(wrapPanel, Labels.Close, LabelDictionary.Filter, CheckBoxDictionary.None);
            _chkClose.IsThreeState = true;
            _chkClose.IsChecked = null;
            _chkReverted = CiD.AddCheckBox(wrapPanel, Labels.Reverted, LabelDictionary.Filter, CheckBoxDictionary.None);
            _chkReverted.IsThreeState = true;
            _chkReverted.IsChecked = null;
        }

        #endregion

    }
}
