/*
 * Supplier-invoice part of the Documents page: it builds the filter panel, reads those controls
 * back into a DocumentsFilter, sets up the grid columns and row colours, and handles add, edit and
 * delete through wizard windows and `_service`. Filter controls are created once by
 * createFastTabFilterSuppInvoice and stored in fields that GetFilterSuppInvoice and
 * clearFieldFilterSuppInvoice later read, so creation has to come first. The summary loaders clear
 * `_wrapSummary` on the UI thread, query the service on a thread-pool task, then marshal the label
 * creation back through the Dispatcher. Deletes go to `_service.DeleteDocuments` with document IDs
 * and reload the list on success.
 */
using Common;
using Common.BindingConverter;
using Common.Enum;
using Common.Helper.Extention;
using Common.Model;
using Common.Model.Filter;
using Common.Service.ServiceHelper;
using Common.StringFormat;
using Common.Helper;
using Common.Service.ServiceModel.Documents;
using StandardHelper;
using StandardHelper.Helper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Client.Services;
using CR_ClientManagerService;
using VisualApplicationFramework;
using SolteRel.Utility;
using VisualApplicationFramework.Controls.CustomControl;
using VisualApplicationFramework.Controls.CustomControl.CustomDateColums;
using VisualApplicationFramework.Controls.Virtualization;
using Common.Service.ServiceModel;
using Common.GlobalProperties;
using Common.MessageDictionary;

namespace Client.Modules._Documents {
    public partial class Documents : PageAncestralNavigator{
        /// <summary>
        /// Opens the dashboard wizard as a modal dialog; any exception thrown while building or
        /// showing it is shown in an error popup and logged instead of reaching the caller.
        /// </summary>
        private void btnDashboardClick(object sender, RoutedEventArgs e)
        {
            try
            {
                PageWizard pageWizard = new PageWizard(this, new Wizard.Wizard_SellCashBarrierDashboard(NerpLabels._Labels.Labels.Dashboard, _client, _service),
                     NerpLabels._Labels.Labels.Dashboard, NerpLabels._Labels.Labels.Dashboard_Img, SolteRel.Utility.UtilityModules.CanSave, false, WindowsDictionary.List8);
                pageWizard.ShowDialog();
            }
            catch (Exception exc)
            {
                new VisualApplicationFramework.PopUp(TypePopUp.Error, NerpLabels._Labels.Labels.OperationFailed, this, TextBlockDictionary.List14, LabelDictionary.List11).ShowEx();
                Common.Helper.Logger.Error(exc);
            }
        }


        /// <summary>
        /// The panel is cleared synchronously before the task starts, so old totals vanish at once;
        /// new labels appear only if the service reports Result true, so a failed call leaves the
        /// panel empty.
        /// </summary>
        private void loadSummarySellCashBarrier()
        {
            Dispatcher?.Invoke(() => _wrapSummary.Children.Clear());

            Task.Run(() =>
            {
                // Runs on a thread-pool thread, so GetFilter must marshal its control reads
                // through the Dispatcher, as GetFilterSuppInvoice does; the `as` cast yields null
                // when GetFilter returns a filter that is not a DocumentsFilter.
                GetSummarySellCashBarrierResponse res = _service.GetSummarySellCashBarrier(GetFilter() as DocumentsFilter);

                if (res.Result)
                {
                    Dispatcher?.Invoke(() =>
                    {
                        // In "# ### ##0" the spaces are literal group separators, so a TotalRow of
                        // 1234567 is shown as "1 234 567".
                        VisualApplicationFramework.CiD.AddDoubleLabelBaseStyle(_wrapSummary, NerpLabels._Labels.Labels.TotalRow, res.TotalRow.ToString("# ### ##0"), LabelDictionary.BoldLeft_Tahoma_FontSize10, LabelDictionary.BoldRight_Tahoma_FontSize10);
                        // The currency format adds two decimals and a literal euro sign, so
                        // 1234567.5 becomes "1 234 567.50 €", with the decimal separator taken
                        // from the current culture.
                        VisualApplicationFramework.CiD.AddDoubleLabelBaseStyle(_wrapSummary, NerpLabels._Labels.Labels.TotalNoVat, res.TotalNoVat.ToString("# ### ##0.00 €"), LabelDictionary.BoldLeft_Tahoma_FontSize10, LabelDictionary.BoldRight_Tahoma_FontSize10);
                        VisualApplicationFramework.CiD.AddDoubleLabelBaseStyle(_wrapSummary, NerpLabels._Labels.Labels.Total, res.Total.ToString("# ### ##0.00 €"), LabelDictionary.BoldLeft_Tahoma_FontSize10, LabelDictionary.BoldRight_Tahoma_FontSize10);
                    });
                }
            });
        }
        /// <summary>
        /// Builds the supplier-invoice filter from the panel controls inside a synchronous
        /// Dispatcher.Invoke, so it can be called from background tasks and `filter` is already set
        /// when it returns; the controls must already exist or the first read throws.
        /// </summary>
        private Common.Model.Filter.GenericFilter GetFilterSuppInvoice()
        {
            Common.Model.Filter.GenericFilter filter = null;
            Dispatcher.Invoke(() =>
            {
                if (filter == null)
                {
                    // The filter is scoped to supplier invoices by passing the DocumentType value
                    // as an int.
                    DocumentsFilter f = new DocumentsFilter((int)DocumentType.SuppInvoice);
                    f.DocumentCode = _txtDocumentCode.Text;
                    f.DateFrom = _dtpDateFrom.SelectedDate;
                    f.DateTo = _dtpDateTo.SelectedDate;
                    // Each ID is copied only when something is selected; otherwise the filter
                    // keeps its default for that field. The casts expect the item types supplied
                    // by the matching providers and would throw on any other type.
                    if (_cmbWarehouse.SelectedItem != null)
                        f.ID_Warehouse = ((Common.Model.WarehouseModel)_cmbWarehouse.SelectedItem).ID;
                    if (_cmbSupplier.SelectedItem != null)
                        f.ID_Supplier = ((Common.Model.SupplierModel)_cmbSupplier.SelectedItem).ID;
                    if (_cmbNumeration.SelectedItem != null)
                        f.ID_Numeration = ((Common.Model.NumerationsModel)_cmbNumeration.SelectedItem).ID;
                    // The three-state boxes pass IsChecked unchanged, so an indeterminate box
                    // sends null, while checked and unchecked send true and false.
                    f.Paid = _chkPaid.IsChecked;
                    f.Confirmed = _chkConfirmed.IsChecked;
                    f.Closed = _chkClose.IsChecked;
                    filter = f;
                }
            });
            return filter;
        }
        /// <summary>
        /// Same flow as loadSummarySellCashBarrier, but it calls GetSummarySuppInvoice, so the
        /// totals follow whatever filter GetFilter currently returns.
        /// </summary>
        private void loadSummarySuppInvoice()
        {
            Dispatcher?.Invoke(() => _wrapSummary.Children.Clear());

            Task.Run(() =>
            {
                GetSummarySuppInvoiceResponse res = _service.GetSummarySuppInvoice(GetFilter() as DocumentsFilter);

                if (res.Result)
                {
                    Dispatcher?.Invoke(() =>
                    {
                        VisualApplicationFramework.CiD.AddDoubleLabelBaseStyle(_wrapSummary, NerpLabels._Labels.Labels.TotalRow, res.TotalRow.ToString("# ### ##0"), LabelDictionary.BoldLeft_Tahoma_FontSize10, LabelDictionary.BoldRight_Tahoma_FontSize10);
                        VisualApplicationFramework.CiD.AddDoubleLabelBaseStyle(_wrapSummary, NerpLabels._Labels.Labels.TotalNoVat, res.TotalNoVat.ToString("# ### ##0.00 €"), LabelDictionary.BoldLeft_Tahoma_FontSize10, LabelDictionary.BoldRight_Tahoma_FontSize10);
                        VisualApplicationFramework.CiD.AddDoubleLabelBaseStyle(_wrapSummary, NerpLabels._Labels.Labels.Total, res.Total.ToString("# ### ##0.00 €"), LabelDictionary.BoldLeft_Tahoma_FontSize10, LabelDictionary.BoldRight_Tahoma_FontSize10);                                                           
                    });
                }
            });
        }
        /// <summary>
        /// Creates the filter controls and stores them in the fields read by GetFilterSuppInvoice
        /// and clearFieldFilterSuppInvoice. Each virtual combo gets a provider that queries
        /// `_service` through its own filter callback and shows the named display property with
        /// "ID" as the value.
        /// </summary>
        private void createFastTabFilterSuppInvoice(WrapPanel wrapPanel)
        {
            _txtDocumentCode = CiD.AddTextBox(wrapPanel, NerpLabels._Labels.Labels.DocumentCode);
            _dtpDateFrom = CiD.AddDatePicker(wrapPanel, NerpLabels._Labels.Labels.DateFrom);
            // This default is also restored in clearFieldFilterSuppInvoice; change both together
            // so a reset matches the initial state.
            _dtpDateFrom.SelectedDate = DateTimeHelper.GetFirstOfTheYears();
            _dtpDateTo = CiD.AddDatePicker(wrapPanel, NerpLabels._Labels.Labels.DateTo);
            _cmbWarehouse = CiD.AddVirtualComboBox(wrapPanel, NerpLabels._Labels.Labels.Warehouse, new Client.ObjectProviders.WarehousesProvider(_service, getFilterWarehouse), 20, "Warehouse", "ID");
            _cmbSupplier = CiD.AddVirtualComboBox(wrapPanel, NerpLabels._Labels.Labels.Supplier, new Client.ObjectProviders.SuppliersProvider(_service, getFilterSuppliers), 20, "Society", "ID");
            _cmbNumeration = CiD.AddVirtualComboBox(wrapPanel, NerpLabels._Labels.Labels.Numerations, new Client.ObjectProviders.NumerationsProvider(_service, getFilterNumerations), 20, "PrefixSuffix", "ID");
            _chkPaid = CiD.AddCheckBox(wrapPanel, NerpLabels._Labels.Labels.Paid);
            // Three-state mode with a null start leaves each flag indeterminate, so the filter
            // sends null for it until the user picks a value.
            _chkPaid.IsThreeState = true;
            _chkPaid.IsChecked = null;
            _chkConfirmed = CiD.AddCheckBox(wrapPanel, NerpLabels._Labels.Labels.Confirmed);
            _chkConfirmed.IsThreeState = true;
            _chkConfirmed.IsChecked = null;
            _chkClose = CiD.AddCheckBox(wrapPanel, NerpLabels._Labels.Labels.Close);
            _chkClose.IsThreeState = true;
            _chkClose.IsChecked = null;
        }
        /// <summary>
        /// Columns bind to DocumentsModel properties by name and appear in the order they are
        /// added. The 30 and 50 pixel columns take 130 px, and the star columns share the rest:
        /// text columns total 12 stars and the three flags 2.4, so Supplier at 3 stars gets 3/14.4,
        /// about 21% of the remaining width.
        /// </summary>
        private void InitColumnsBindingSuppInvoice(DataGrid gridView)
        {

            MessageDictonaryManager.Instance();
            // The leading checkbox column is wired to base.SelectorHandler and marks the rows that
            // take part in multi-row actions.
            gridView.Columns.Add(new DataGridCheckBoxColumnCustom("Selected", "", new DataGridLength(30, DataGridLengthUnitType.Pixel), false, true, gridView, base.SelectorHandler, minWidth: 0, gridCustom: null));

            gridView.Columns.Add(new DataGridColumnTxt("DocumentCode", NerpLabels._Labels.Labels.DocumentCode, new DataGridLength(1, DataGridLengthUnitType.Star), true));

            gridView.Columns.Add(new DataGridColumnTxt("Date", NerpLabels._Labels.Labels.Date, new DataGridLength(1, DataGridLengthUnitType.Star), true, LR_StringFormat.YearMonthDay));

            gridView.Columns.Add(new DataGridColumnTxt("_supplierLocal", NerpLabels._Labels.Labels.Supplier, new DataGridLength(3, DataGridLengthUnitType.Star), true));
            gridView.Columns.Add(new DataGridColumnTxt("_WarehouseLocal", NerpLabels._Labels.Labels.Warehouse, new DataGridLength(1, DataGridLengthUnitType.Star), true));
            gridView.Columns.Add(new DataGridColumnTxt("TotalItems", NerpLabels._Labels.Labels.TotalItem, new DataGridLength(1, DataGridLengthUnitType.Star), true));
            gridView.Columns.Add(new DataGridColumnTxt("TotalRow", NerpLabels._Labels.Labels.TotalRow, new DataGridLength(1, DataGridLengthUnitType.Star), true));
            gridView.Columns.Add(new DataGridColumnTxt("TotalNoVat", NerpLabels._Labels.Labels.TotalNoVat, new DataGridLength(1, DataGridLengthUnitType.Star), true, LR_StringFormat.CurrencyDateGridColumn));
            gridView.Columns.Add(new DataGridColumnTxt("_totalTax",NerpLabels._Labels.Labels.TotalTax, new DataGridLength(1, DataGridLengthUnitType.Star), true, LR_StringFormat.CurrencyDateGridColumn));
            gridView.Columns.Add(new DataGridColumnTxt("Total", NerpLabels._Labels.Labels.Total, new DataGridLength(1, DataGridLengthUnitType.Star), true, LR_StringFormat.CurrencyDateGridColumn));
            gridView.Columns.Add(new DataGridColumnTxt("TotalToPaid", NerpLabels._Labels.Labels.TotalDocToPaid, new DataGridLength(1, DataGridLengthUnitType.Star), true, LR_StringFormat.CurrencyDateGridColumn));
            gridView.Columns.Add(new DataGridCheckBoxColumnCustom("Paid", NerpLabels._Labels.Labels.Paid, new DataGridLength(0.8, DataGridLengthUnitType.Star), true, false, gridView, null));
            gridView.Columns.Add(new DataGridCheckBoxColumnCustom("Confirmed", NerpLabels._Labels.Labels.Confirmed, new DataGridLength(0.8, DataGridLengthUnitType.Star), true, false, gridView, null));
            gridView.Columns.Add(new DataGridCheckBoxColumnCustom("Closed", NerpLabels._Labels.Labels.Closed, new DataGridLength(0.8, DataGridLengthUnitType.Star), true, false, gridView, null));

            // EDIT
            _btnEditRow = new DataGridColumnButtonCustom(NerpLabels._Labels.Labels.Edit_Img, new DataGridLength(50, DataGridLengthUnitType.Pixel), ButtonDictionary.List17);
            gridView.Columns.Add(_btnEditRow);
            // Row edit and delete clicks go to btnEditRow and btnDeleteRow.
            _btnEditRow.OnClick += btnEditRow;

            // DELETE
            _btnDeleteRow = new DataGridColumnButtonCustom(NerpLabels._Labels.Labels.Delete_Img, new DataGridLength(50, DataGridLengthUnitType.Pixel), ButtonDictionary.List17, true, "Confirmed", UIElement.VisibilityProperty, new BindConvBoolToVisibility(true));
            // The delete button's visibility follows the row's Confirmed value through
            // BindConvBoolToVisibility. btnDeleteSuppInvoice still checks both Confirmed and
            // Closed before deleting.
            gridView.Columns.Add(_btnDeleteRow);
            _btnDeleteRow.OnClick += btnDeleteRow;

            // STYLE DI RIGA
            GlobalProperty gl = GlobalProperty.Instance();
            // The colour is chosen by the first matching state: not confirmed, then not closed,
            // then not paid, then all three set. For example, Confirmed true, Closed false and
            // Paid false gives LineConfirmNotClose, not LineNotPaid. Every combination of the
            // three flags ends in one of the four brushes, so a recycled row always gets a colour.
            gridView.LoadingRow += (sender, e) =>
            {
                DocumentsModel importDocumentRowsModel = e.Row.Item as DocumentsModel;
                if (importDocumentRowsModel != null)
                {
                    if (importDocumentRowsModel.Confirmed == false)
                    {
                        e.Row.Background = gl.LineNotConfirm;
                    }
                    else if (importDocumentRowsModel.Closed == false)
                    {
                        e.Row.Background = gl.LineConfirmNotClose;
                    }
                    else if (importDocumentRowsModel.Paid == false)
                    {
                        e.Row.Background = gl.LineNotPaid;
                    }
                    else if (importDocumentRowsModel.Paid && importDocumentRowsModel.Closed && importDocumentRowsModel.Confirmed)
                    {
                        e.Row.Background = gl.LineConfirmedAndClose;
                    }
                }
            };
        }
        /// <summary>
        /// Deletes the navigator's current item after a generic delete confirmation, then a
        /// document-specific question. Confirmed or closed documents are refused with an error
        /// before the second question. The list refreshes only when the service reports success.
        /// </summary>
        private void btnDeleteSuppInvoice()
        {
            if (!VisualApplicationFramework.PopUp.ShowConfirmDelete())
                return;
            DocumentsModel documentsModel = _virtualNavigator.CurrentItem;
            if (documentsModel == null)
                return;

            // Closed is also checked here because the grid's delete button visibility is bound
            // only to Confirmed.
            if (documentsModel.Confirmed || documentsModel.Closed)
            {
                new VisualApplicationFramework.PopUp(TypePopUp.Error, NerpLabels._Labels.Labels.ImpossibleDeleteDocumentConfirmedOrClosed, this, TextBlockDictionary.List0, LabelDictionary.List11).ShowEx();
                return;
            }
            PopUp pop = new PopUp(TypePopUp.Question, NerpLabels._Labels.Labels.ConfirmDeleteDoc, this, TextBlockDictionary.List0, LabelDictionary.List11);
            pop.ShowEx();
            // A null DialogResult, for example from closing the popup, counts as a refusal.
            if (!(pop.DialogResult ?? false))
            {
                return;
            }

            if (documentsModel != null)
            {
                if (_service.DeleteDocuments(new[] { documentsModel.ID }).Result)
                {
                    // The Refresh is queued with BeginInvoke, so it runs on the UI thread after
                    // this handler has returned.
                    Task.Run(() =>
                    {
                        Dispatcher.BeginInvoke(new Action(() =>
                        {
                            _virtualNavigator.Refresh();
                        }));
                    });
                }
                else
                {
                    new VisualApplicationFramework.PopUp(TypePopUp.Error, NerpLabels._Labels.Labels.DeleteError, this, TextBlockDictionary.List0, LabelDictionary.List11).ShowEx();
                }
            }

        }
        /// <summary>
        /// Bulk delete of the checked rows. The confirmation shows the row count, and an empty
        /// selection does nothing after it. Success triggers a full Search(), unlike the single
        /// delete, which refreshes the navigator.
        /// </summary>
        private void btnDeleteTopClickSuppInvoice()
        {

            List<DocumentsModel> list = _virtualNavigator.GetSelectedRow(false).Cast<DocumentsModel>().ToList();

            if (!PopUp.ShowConfirmDelete(list.Count))
                return;
            if (list.Count > 0)
            {
                // Confirmed or closed rows block the whole delete before any ID is sent.
                if (list.Any(s => s.Confirmed || s.Closed))
                {
                    new VisualApplicationFramework.PopUp(TypePopUp.Error, NerpLabels._Labels.Labels.ImpossibleDeleteDocumentConfirmedOrClosed, this, TextBlockDictionary.List0, LabelDictionary.List11).ShowEx();
                    return;
                }
                if (_service.DeleteDocuments(list.Select(s => s.ID).ToArray()).Result)
                {
                    Search();
                }
                else
                {
                    PopUp pop = new PopUp(TypePopUp.Error, NerpLabels._Labels.Labels.DeleteError, this, TextBlockDictionary.List0, LabelDictionary.List11);
                    pop.ShowEx();
                }
            }
        }
        /// <summary>
        /// New invoices always get the window key "Wizard_SuppInvoice0"; the model is built with
        /// DocumentType.SuppInvoice so the wizard starts as a supplier invoice.
        /// </summary>
        private void btnAddClickSuppInvoice()
        {
            DocumentsModel documentsModel = new DocumentsModel(DocumentType.SuppInvoice);
            base.ShowWindows(typeof(Wizard.Wizard_SuppInvoice),
                string.Format("{0}{1}", "Wizard_SuppInvoice", 0),
                documentsModel,
                NerpLabels._Labels.Labels.EditSuppInvoice,
                Common.Helper.Extention.ByteArrayExtender.ToBitmap(NerpLabels._Labels.Labels.SuppInvoice_Img),
                _client,
                _service);
        }
        /// <summary>
        /// A null model is ignored. Otherwise the key joins the wizard name and the document ID, so
        /// ID 42 gives "Wizard_SuppInvoice42".
        /// </summary>
        private void btnEditClickSuppInvoice(DocumentsModel documentsModel)
        {

            if (documentsModel != null)
            {
                base.ShowWindows(typeof(Wizard.Wizard_SuppInvoice),
                    string.Format("{0}{1}", "Wizard_SuppInvoice", documentsModel.ID),
                     documentsModel,
                     NerpLabels._Labels.Labels.EditSuppInvoice,
                     Common.Helper.Extention.ByteArrayExtender.ToBitmap(NerpLabels._Labels.Labels.SuppInvoice_Img),
                     _client,
                     _service
                );
            }
        }
        /// <summary>
        /// Resets every filter control to its creation default and then clears the navigator's
        /// results. The null checks let this run before createFastTabFilterSuppInvoice has created
        /// the controls.
        /// </summary>
        private void clearFieldFilterSuppInvoice()
        {
            if (_txtDocumentCode != null)
                _txtDocumentCode.Text = null;
            if (_cmbWarehouse != null)
            {
                // SelectedItem and Text are both cleared, so the combo shows nothing and
                // GetFilterSuppInvoice sends no ID for it.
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
            if (_dtpDateFrom != null)
                _dtpDateFrom.SelectedDate = DateTimeHelper.GetFirstOfTheYears();
            if (_dtpDateTo != null)
                _dtpDateTo.SelectedDate = null;

            if (_chkPaid != null)
                _chkPaid.IsChecked = null;
            if (_chkConfirmed != null)
                _chkConfirmed.IsChecked = null;
            if (_chkClose != null)
                _chkClose.IsChecked = null;
            _virtualNavigator?.Clear();
        }
    }
}
