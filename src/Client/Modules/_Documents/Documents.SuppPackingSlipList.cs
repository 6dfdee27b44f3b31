/*
 * Supplier packing slip list for the Documents page, plus the filter panel for warehouse
 * adjustments. The filter methods create input controls and store them in shared page fields.
 * GetFilterSuppPackingSlip reads those fields on the UI thread, and
 * clearFieldFilterSuppPackingSlip puts them back to their starting values. The grid setup binds
 * columns to DocumentsModel properties, adds per-row zoom, edit and delete buttons, and colours
 * each row by its status. The delete, add, edit and invoice actions work on rows from
 * _virtualNavigator and open wizard windows through ShowWindows.
 */
#region USING

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Common.Enum;
using Common.MessageDictionary;
using Common.Model;
using Common.Model.Filter;
using Common.Service.ServiceHelper;
using VisualApplicationFramework;
using VisualApplicationFramework.Controls.Virtualization;
using Common.GlobalProperties;
using Common.Service.ServiceModel;
using VisualApplicationFramework.Controls.CustomControl;
using Xceed.Wpf.Toolkit;
using Xceed.Wpf.Toolkit.Primitives;
using Common.Helper.Extention;
using Common.StringFormat;
using System.Windows.Controls.Primitives;
using StandardHelper;
using StandardHelper.Helper;
using Client.ObjectProviders;
using VisualApplicationFramework.Controls.CustomControl.CustomDateColums;
using NerpLabels._Labels;

#endregion USING

namespace Client.Modules._Documents
{
    public partial class Documents : PageAncestralNavigator
    {
        #region SUPP PACKING SLIP
        /// <summary>
        /// Creates the filter controls and stores them in the shared fields. This has to run before
        /// GetFilterSuppPackingSlip, because the filter reads the three check boxes without a null
        /// check.
        /// </summary>
        private void createFastTabFilterSuppPackingSlip(WrapPanel wrapPanel)
        {
            // TOP
            _txtDocumentCode = CiD.AddTextBox(wrapPanel, Labels.DocumentCode);
            _dtpDateFrom = CiD.AddDatePicker(wrapPanel, Labels.DateFrom);
            // The clear method restores this same start date, so the two places must change
            // together.
            _dtpDateFrom.SelectedDate = DateTimeHelper.GetFirstOfTheYears();
            _dtpDateTo = CiD.AddDatePicker(wrapPanel, Labels.DateTo);
            // The filter later casts SelectedItem to WarehouseModel and takes its ID, so this
            // provider must supply WarehouseModel items; the supplier and numeration combos depend
            // on their model types in the same way.
            _cmbWarehouse = CiD.AddVirtualComboBox<WarehouseModel>(wrapPanel, Labels.Warehouse,
                        new WarehousesProvider(_service, getFilterWarehouse), 20, "Warehouse", "ID");
            _cmbSupplier = CiD.AddVirtualComboBox<SupplierModel>(wrapPanel, Labels.Supplier,
                        new SuppliersProvider(_service, getFilterSuppliers), 20, "Society", "ID");
            _cmbNumeration = CiD.AddVirtualComboBox<NumerationsModel>(wrapPanel, Labels.Numerations,
                        new NumerationsProvider(_service, getFilterNumerations), 20, "PrefixSuffix", "ID");
            // Each status check box has three states and starts indeterminate. Its bool? value
            // goes unchanged into the matching filter property, so null, true and false are all
            // sent as-is.
            _chkAssociated = CiD.AddCheckBox(wrapPanel, Labels.Associated);
            _chkAssociated.IsThreeState = true;
            _chkAssociated.IsChecked = null;
            _chkConfirmed = CiD.AddCheckBox(wrapPanel, Labels.Confirmed);
            _chkConfirmed.IsThreeState = true;
            _chkConfirmed.IsChecked = null;
            _chkClose = CiD.AddCheckBox(wrapPanel, Labels.Close);
            _chkClose.IsThreeState = true;
            _chkClose.IsChecked = null;
        }

        /// <summary>
        /// Columns bind by property name, so strings such as "_supplierLocal", "_WarehouseLocal"
        /// and "_totalTax" must match DocumentsModel members exactly, or the cells stay empty.
        /// </summary>
        private void InitColumnsBindingSuppPackingSlip(DataGrid gridView)
        {
            MessageDictonaryManager.Instance();

            // The selection column feeds SelectorHandler; the multi-row delete reads the chosen
            // rows back through _virtualNavigator.GetSelectedRow.
            gridView.Columns.Add(new DataGridCheckBoxColumnCustom("Selected", string.Empty, new DataGridLength(30, DataGridLengthUnitType.Pixel), false,
                true, gridView, SelectorHandler));

            gridView.Columns.Add(new DataGridColumnTxt("DocumentCode", Labels.DocumentCode, new DataGridLength(1, DataGridLengthUnitType.Star), true));
            gridView.Columns.Add(new DataGridColumnTxt("Date", Labels.Date, new DataGridLength(1, DataGridLengthUnitType.Star), true,
                LR_StringFormat.YearMonthDay));
            // Star widths share the leftover space by ratio: the supplier column's 3 gets three
            // times the width of a 1-star column, and the status columns at 0.8 are a little
            // narrower.
            gridView.Columns.Add(new DataGridColumnTxt("_supplierLocal", Labels.Supplier, new DataGridLength(3, DataGridLengthUnitType.Star), true));
            gridView.Columns.Add(new DataGridColumnTxt("_WarehouseLocal", Labels.Warehouse, new DataGridLength(1, DataGridLengthUnitType.Star), true));

            gridView.Columns.Add(new DataGridColumnTxt("TotalItems", Labels.TotalItem, new DataGridLength(1, DataGridLengthUnitType.Star), true));
            gridView.Columns.Add(new DataGridColumnTxt("TotalRow", Labels.TotalRow, new DataGridLength(1, DataGridLengthUnitType.Star), true));
            gridView.Columns.Add(new DataGridColumnTxt("TotalNoVat", Labels.TotalNoVat, new DataGridLength(1, DataGridLengthUnitType.Star), true,
                    LR_StringFormat.CurrencyDateGridColumn));
            gridView.Columns.Add(new DataGridColumnTxt("_totalTax", Labels.TotalTax, new DataGridLength(1, DataGridLengthUnitType.Star), true,
                    LR_StringFormat.CurrencyDateGridColumn));
            gridView.Columns.Add(new DataGridColumnTxt("Total", Labels.Total, new DataGridLength(1, DataGridLengthUnitType.Star), true,
                    LR_StringFormat.CurrencyDateGridColumn));

            gridView.Columns.Add(new DataGridCheckBoxColumnCustom("Associated", Labels.Associated, new DataGridLength(0.8, DataGridLengthUnitType.Star), true, false, gridView));
            gridView.Columns.Add(new DataGridCheckBoxColumnCustom("Confirmed", Labels.Confirmed, new DataGridLength(0.8, DataGridLengthUnitType.Star), true, false, gridView));
            gridView.Columns.Add(new DataGridCheckBoxColumnCustom("Closed", Labels.Closed, new DataGridLength(0.8, DataGridLengthUnitType.Star), true, false, gridView));

            // The zoom button's visibility is bound to the row's Associated flag through the
            // converter, and clicks go to btnZoomRow.
            _goToInvoiceBtn = new DataGridColumnButtonCustom(Labels.Zoom_Img,
                new DataGridLength(50, DataGridLengthUnitType.Pixel), ButtonDictionary.Primary, false, "Associated", VisibilityProperty,
                new Common.BindingConverter.BindConvBoolToVisibility(false));
            gridView.Columns.Add(_goToInvoiceBtn);
            _goToInvoiceBtn.OnClick += new DataGridColumnButtonCustom.OnClickEvent(btnZoomRow);

            _btnEditRow = new DataGridColumnButtonCustom(Labels.Edit_Img, new DataGridLength(50, DataGridLengthUnitType.Pixel), ButtonDictionary.Primary);
            gridView.Columns.Add(_btnEditRow);
            _btnEditRow.OnClick += new DataGridColumnButtonCustom.OnClickEvent(btnEditRow);

            // The delete button's visibility follows Confirmed. btnDeleteSuppPackingSlip still
            // checks Confirmed and Closed itself before deleting.
            _btnDeleteRow = new DataGridColumnButtonCustom(Labels.Delete_Img,
                new DataGridLength(50, DataGridLengthUnitType.Pixel), ButtonDictionary.Primary, false, "Confirmed",
                VisibilityProperty,
                new Common.BindingConverter.BindConvBoolToVisibility(true));
            gridView.Columns.Add(_btnDeleteRow);
            _btnDeleteRow.OnClick += new DataGridColumnButtonCustom.OnClickEvent(btnDeleteRow);

            // The colour brushes come from the global property instance, which is fetched once
            // here and captured by the handler below.
            var gl = GlobalProperty.Instance();
            //DataGrid Background Row Coloring
            gridView.LoadingRow += (sender, e) =>
            {
                var row = e.Row.Item as DocumentsModel;
                if (row != null)
                {
                    if (row.Confirmed == false)
                    {
                        e.Row.Background = gl.LineNotConfirm;
                        return;
                    }
                    if (row.Closed == false)
                    {
                        e.Row.Background = gl.LineConfirmNotClose;
                        return;
                    }
                    if (row.Paid == false)
                    {
                        e.Row.Background = gl.LineNotPaid;
                        return;
                    }
                    if (row.Paid == true && row.Closed == true && row.Confirmed == true)
                    {
                        e.Row.Background = gl.LineConfirmedAndClose;
                        return;
                    }
                }
            };
        }

        /// <summary>
        /// Deletes the navigator's current row after two prompts: the generic delete confirmation,
        /// then the document-specific question. Confirmed or closed documents are refused before
        /// the second prompt appears.
        /// </summary>
        private void btnDeleteSuppPackingSlip()
        {
            // A count of 1 is passed because only the current item is deleted.
            if (!PopUp.ShowConfirmDelete(1))
                return;

            DocumentsModel row = _virtualNavigator.CurrentItem as DocumentsModel;
            if (row == null)
                return;
            if (row.Confirmed || row.Closed)
            {
                PopUp p = new PopUp(TypePopUp.Error, Labels.ImpossibleDeleteDocumentConfirmedOrClosed, this);
                p.ShowEx();
                return;
            }

            PopUp a = new PopUp(TypePopUp.QUESTION, Labels.ConfirmDeleteDoc, this);
            a.ShowEx();
            if (a.DialogResult == false)
                return;

            if (row != null)
            {
                // The ID goes in a one-element array to the same service call the multi-row delete
                // uses, and the response is cast to ResponseModel to read Result.
                if (((ResponseModel)_service.DeleteDocuments(new[] { row.ID })).Result)
                {
                    // The refresh is queued back onto the UI thread with BeginInvoke, so it runs
                    // after this handler returns instead of inside it.
                    Task.Run(new Action(() =>
                    {
                        Dispatcher.BeginInvoke(new Action(() =>
                        {
                            _virtualNavigator.Refresh();
                        }));
                    }));
                }
                else
                {
                    // When the service reports failure, only an error popup is shown and the grid
                    // is not refreshed.
                    PopUp popUp = new PopUp(TypePopUp.Error, Labels.DeleteError, this);
                    popUp.ShowEx();
                }
            }
        }

        /// <summary>
        /// Get the filter value for the documentsModel
        /// </summary>
        /// <returns> the generic filter with the property and the filter</returns>
        private GenericFilter GetFilterSuppPackingSlip()
        {
            // Stays null until the dispatcher delegate runs. Invoke blocks until that happens, so
            // the return always sees the built filter.
            GenericFilter filter = null;

            // The controls can only be read on the UI thread. Invoke lets this method be called
            // from a background task, as the summary loader's Task.Run does through GetFilter.
            Dispatcher.Invoke(() =>
            {
                // Empty text becomes null, and a combo box with no selection gives ID 0. For
                // example, with no warehouse chosen, Warehouse = 0. The check boxes pass their
                // bool? values through unchanged.
                filter = new DocumentsCollectionsFilter()
                {
                    CreateTransaction = false,
                    TypeDocument = DocumentType.SuppPackingSlip,
                    DocumentCode = (_txtDocumentCode?.Text == null || _txtDocumentCode?.Text == "") ? null : _txtDocumentCode.Text,
                    Warehouse = ((WarehouseModel)_cmbWarehouse?.SelectedItem)?.ID ?? 0,
                    Supplier = ((SupplierModel)_cmbSupplier?.SelectedItem)?.ID ?? 0,
                    Numeration = ((NumerationsModel)_cmbNumeration?.SelectedItem)?.ID ?? 0,
                    DateFrom = _dtpDateFrom?.SelectedDate,
                    DateTo = _dtpDateTo?.SelectedDate,
                    Associated = _chkAssociated.IsChecked,
                    Confirmed = _chkConfirmed.IsChecked,
                    Closed = _chkClose.IsChecked,
                };
            });

            return filter;
        }

        private void btnDeleteTopClickSuppPackingSlip()
        {
            // Every selected row is cast to DocumentsModel, and the list size is both the number
            // shown in the confirmation and the guard for the delete below.
            List<DocumentsModel> idRows = _virtualNavigator.GetSelectedRow(false).Cast<DocumentsModel>().ToList();

            // With nothing selected the confirmation is still shown with 0, but the Count check
            // that follows skips the service call.
            if (!PopUp.ShowConfirmDelete(idRows.Count))
                return;

            if (idRows.Count > 0)
            {
                // Confirmed or closed slips block the whole delete before any ID is sent, as in
                // the single-row delete. Otherwise every selected ID goes in one request, and on
                // success a full Search runs rather than a navigator refresh.
                if (idRows.Any(s => s.Confirmed || s.Closed))
                {
                    new PopUp(TypePopUp.Error, Labels.ImpossibleDeleteDocumentConfirmedOrClosed, this).ShowEx();
                    return;
                }
                // All selected IDs go in a single request, so the result is one Result flag for
                // the whole batch.
                if (((ResponseModel)_service.DeleteDocuments(idRows.Select(s => s.ID).ToArray()))
                                .Result)
                {
                    Search();
                }
                else
                {
                    // On failure nothing is reloaded; the grid keeps its current contents.
                    PopUp p = new PopUp(TypePopUp.Error, Labels.DeleteError, this);
                    p.ShowEx();
                }
            }
        }

        /// <summary>
        /// Opens the packing slip wizard on a fresh DocumentsModel. The window key adds 0 to the
        /// wizard name, giving "Wizard_SuppPackingSlip0".
        /// </summary>
        private void btnAddClickSuppPackingSlip()
        {
            DocumentsModel documents = new DocumentsModel(DocumentType.SuppPackingSlip);
            ShowWindows(
                    typeof(Wizard.Wizard_SuppPackingSlip),
                    $"{"Wizard_SuppPackingSlip"}{0}",
                    documents,
                    Labels.EditSuppPackingSlip,
                    Labels.SuppPackingSlip_Img.ToBitmap(),
                    _client,
                    _service
                );
        }

        /// <summary>
        /// A null model does nothing. Otherwise the key adds the document ID to the wizard name, so
        /// ID 42 gives "Wizard_SuppPackingSlip42", which differs from the key used for a new
        /// document.
        /// </summary>
        private void btnEditClickSuppPackingSlip(DocumentsModel documentsModel)
        {
            if (documentsModel != null)
            {
                ShowWindows(
                        typeof(Wizard.Wizard_SuppPackingSlip),
                        $"{"Wizard_SuppPackingSlip"}{documentsModel.ID}",
                        documentsModel,
                        Labels.EditSuppPackingSlip,
                        Labels.SuppPackingSlip_Img.ToBitmap(),
                        _client,
                        _service
                    );
            }
        }

        /// <summary>
        /// Opens the supplier invoice wizard on the packing slip's own model, with a key built from
        /// the slip's ID, such as "Wizard_SuppInvoice42".
        /// </summary>
        private void btnGoToInvoiceSuppPackingSlip(DocumentsModel documentsModel)
        {
            if (documentsModel != null)
            {
                ShowWindows(
                    typeof(Wizard.Wizard_SuppInvoice),
                    $"{"Wizard_SuppInvoice"}{documentsModel.ID}",
                    documentsModel,
                    Labels.EditSuppInvoice,
                    Labels.SuppInvoice_Img.ToBitmap(),
                    _client,
                    _service
                );
            }
        }

        /// <summary>
        /// Puts every filter control back to the state the packing slip panel creates it in, then
        /// clears the navigator's results. The null checks let this run after the warehouse
        /// adjustment panel, which creates no supplier or associated controls.
        /// </summary>
        private void clearFieldFilterSuppPackingSlip()
        {
            //TOP
            if (_txtDocumentCode != null)
                _txtDocumentCode.Text = null;
            if (_cmbWarehouse != null)
            {
                // Both SelectedItem and Text are cleared, so no typed search text is left in the
                // combo box.
                _cmbWarehouse.SelectedItem = null;
                _cmbWarehouse.Text = null;
            }
            if (_cmbSupplier != null)
            {
                _cmbSupplier.SelectedItem = null;
                _cmbSupplier.Text = null;
            }
            if (_cmbNumeration != null)
            {
                _cmbNumeration.SelectedItem = null;
                _cmbNumeration.Text = null;
            }
            // The start date goes back to the same default as at creation, not to empty.
            if (_dtpDateFrom != null)
                _dtpDateFrom.SelectedDate = DateTimeHelper.GetFirstOfTheYears();
            if (_dtpDateTo != null)
                _dtpDateTo.SelectedDate = null;
            if (_chkAssociated != null)
                _chkAssociated.IsChecked = null;
            if (_chkConfirmed != null)
                _chkConfirmed.IsChecked = null;
            if (_chkClose != null)
                _chkClose.IsChecked = null;

            _virtualNavigator?.Clear();
        }

        /// <summary>
        /// Empties the summary panel on the UI thread, then asks the service for totals on a
        /// background task.
        /// </summary>
        private void loadSummarySuppPackingSlip()
        {
            Dispatcher?.Invoke(() =>
            {
                _wrapSummary.Children.Clear();
            });

            Task.Run(() =>
            {
                var res = _service.GetSummarySuppPackingSlip(GetFilter() as DocumentsFilter);
                // If the service reports failure, the panel stays empty.
                if (res.Result)
                {
                    Dispatcher?.Invoke(() =>
                    {
                        // In these custom formats the spaces are literal characters, so 1234567 is
                        // shown as "1 234 567" whatever the culture. In the currency formats the
                        // "." becomes the current culture's decimal separator.
                        CiD.AddDoubleLabelBaseStyle(_wrapSummary, Labels.TotalRow, res.TotalRow.ToString("# ### ##0")
                                                , LabelDictionary.CustomMiddleBlackBold_Label, LabelDictionary.CustomMiddleBlack_Label);
                        CiD.AddDoubleLabelBaseStyle(_wrapSummary, Labels.TotalNoVat, res.TotalNoVat.ToString("# ### ##0.00 €")
                                        , LabelDictionary.CustomMiddleBlackBold_Label, LabelDictionary.CustomMiddleBlack_Label);
                        CiD.AddDoubleLabelBaseStyle(_wrapSummary, Labels.Total, res.Total.ToString("# ### ##0.00 €")
                                        , LabelDictionary.CustomMiddleBlackBold_Label, LabelDictionary.CustomMiddleBlack_Label);
                    });
                }
            });
        }
        #endregion SUPP PACKING SLIP

        #region WAREHOUSE ADJ
        /// <summary>
        /// Reuses the shared filter fields but stacks the controls into vertical sub-panels. It
        /// creates no supplier combo and no associated check box.
        /// </summary>
        private void createFastTabFilterWarehouseAdj(WrapPanel wrapPanel)
        {
            // TOP
            WrapPanel subPanel = CiD.AddWrapPanel(wrapPanel, WrapPanelDictionary.Vertical);
            _txtDocumentCode = CiD.AddTextBox(subPanel, Labels.DocumentCode);
            _dtpDateFrom = CiD.AddDatePicker(subPanel, Labels.DateFrom);
            _dtpDateFrom.SelectedDate = DateTimeHelper.GetFirstOfTheYears();
            _dtpDateTo = CiD.AddDatePicker(subPanel, Labels.DateTo);
            _cmbWarehouse = CiD.AddVirtualComboBox<WarehouseModel>(subPanel, Labels.Warehouse,
                        new WarehousesProvider(_service, getFilterWarehouse), 20, "Warehouse", "ID");
            // The numeration combo is added to the outer panel, so it sits outside the first
            // vertical sub-panel.
            _cmbNumeration = CiD.AddVirtualComboBox<NumerationsModel>(wrapPanel, Labels.Numerations,
                        new NumerationsProvider(_service, getFilterNumerations), 20, "PrefixSuffix", "ID");

            // A second vertical sub-panel holds the status check boxes. Both start indeterminate,
            // as in the packing slip filter.
            subPanel = CiD.AddWrapPanel(wrapPanel, WrapPanelDictionary.Vertical);
            _chkConfirmed = CiD.AddCheckBox(subPanel, Labels.Confirmed);
            _chkConfirmed.IsThreeState = true;
            _chkConfirmed.IsChecked = null;
            _chkClose = CiD.AddCheckBox(subPanel, Labels.Close);
            _chkClose.IsThreeState = true;
            _chkClose.IsChecked = null;
        }
        #endregion WAREHOUSE ADJ
    }
}
