/*
 * Filters accounting ledger entries, lists them in a virtual grid with a totals summary, and opens
 * the source document of a row in a wizard window. The base page calls the overrides here to build
 * the buttons, filter controls, grid columns and summary panel. GetFilter reads the filter
 * controls on the UI thread. It is handed to the provider as a delegate and is also called
 * directly by the background summary load. Search refreshes the grid and then starts the summary
 * load. The zoom column fetches the row's document and picks a wizard by the row's document type.
 */
using Client.ObjectProviders;
using Client.Services;
using Common.Helper.Extention;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using SolteRel.Utility;
using StandardHelper.Helper;
using VisualApplicationFramework;
using VisualApplicationFramework.Controls.CustomControl.CustomDateColums;
using VisualApplicationFramework.Controls.CustomControl;
using Common.Model;
using Common.Service.ServiceModel.AccountingLeadgerEntry;
using CynerenLabels._Labels;
using Common.Model.Filter;
using Common.BindingConverter;
using Common.Enum;
using Common.Service.ServiceModel.Documents;
using Client.Modules._Documents.Wizard;
using CR_ClientManagerService;
using Common.GlobalProperties;
using StringFormat = Common.StringFormat.LR_StringFormat;

namespace Client.Modules._AccountingLeadgerEntry
{
    public partial class AccountingLeadgerEntry : PageAncestralNavigator
    {
        TextBox _txtDocumentCode;
        ComboBox _cmbCustomers, _cmbSuppliers, _cmbDocumentType;
        CheckBox _chkClosed;
        DatePicker _dtpDateFrom, _dtpDateTo;
        Services.Service _service;
        DataGridColumnButtonCustom _btnGoItem = null;
        VirtualRepeater<AccountingLeadgerEntryModel> _virtualNavigator = null;
        AccountingLeadgerEntryProvider _provider = null;
        /// <summary>
        /// Shared client, passed to the service built in the constructor and to every wizard the
        /// zoom button opens.
        /// </summary>
        CR_ClientManagerService.ClientManagerService _client = null;

        public AccountingLeadgerEntry(string namePage, ClientManagerService client) : base(Labels.AccountingValueLedgerEntry, Labels.AccountingValueLedgerEntry_Img,
            namePage, UtilityModules.CanAdd, UtilityModules.CanDelete, true)
        {
            this.InitializeComponent();
            this._client = client;
            this._service = new Services.Service(this._client);
            // The service must exist before the provider that takes it. GetFilter goes in as a
            // method rather than a filter object, so each call reads the controls as they are at
            // that moment.
            this._provider = new AccountingLeadgerEntryProvider(this._service, GetFilter);
        }

        protected override void AfterLoad(object sender, EventArgs e)
        {
            base.AfterLoad(sender, e);
        }

        protected override void CreateButton(WrapPanel wrapPanel)
        {
            this._btnSearch = this.AddButton(wrapPanel, Labels.Search, Labels.Search_Img, ButtonDictionary.BackButton, ImageDictionary.BackImage, LabelDictionary.BackLabel);
            this._btnSearch.Click += btnSearchClick;
            // IsDefault lets Enter in any filter field run the search.
            this._btnSearch.IsDefault = true;

            this._btnClear = this.AddButton(wrapPanel, Labels.Clear, Labels.Clear_Img, ButtonDictionary.BackButton, ImageDictionary.BackImage, LabelDictionary.BackLabel);
            this._btnClear.Click += btnClearClick;

            this._btnExport = this.AddButton(wrapPanel, Labels.Export, Labels.Export_Img, ButtonDictionary.BackButton, ImageDictionary.BackImage, LabelDictionary.BackLabel);
            this._btnExport.Click += btnExportClick;
        }


        protected override void CreateFastTabFilter(WrapPanel wrapPanel)
        {
            this._txtDocumentCode = this.AddTextBox(wrapPanel, Labels.DocumentCode, TextBoxDictionary.FilterTextBox, LabelDictionary.FilterLabel);
            // The supplier and customer combos take their own providers, whose filters come from
            // getFilterSuppliers and getFilterCustomers.
            this._cmbSuppliers = this.AddVirtualComboBox(wrapPanel, Labels.Supplier, new SuppliersProvider(this._service, getFilterSuppliers), 20, "Society", "ID",
                                                         LabelDictionary.FilterLabel, ComboboxDictionary.FilterComboBox);
            this._cmbCustomers = this.AddVirtualComboBox(wrapPanel, Labels.Customer, new CustomersProvider(this._service, getFilterCustomers), 20, "Customer", "ID",
                                                         LabelDictionary.FilterLabel, ComboboxDictionary.FilterComboBox);
            this._cmbDocumentType = this.AddComboBox(wrapPanel, Labels.DocumentType, LabelDictionary.FilterLabel, ComboboxDictionary.FilterComboBox);
            // Filled from the DocumentType enum, so GetFilter converts the selected value back
            // with ToInt and ToEnum.
            this.AddSourceEnum(this._cmbDocumentType, typeof(DocumentType));
            this._chkClosed = this.AddCheckBox(wrapPanel, Labels.Closed, LabelDictionary.FilterLabel, CheckBoxDictionary.FilterCheckBox);
            // The checkbox is three-state and starts indeterminate, so GetFilter sends Closed as
            // null until the user picks checked or unchecked.
            this._chkClosed.IsThreeState = true;
            this._chkClosed.IsChecked = null;
            this._dtpDateFrom = AddDatePicker(wrapPanel, Labels.DateFrom, LabelDictionary.FilterLabel, DatePickerDictionary.FilterDatePicker);
            this._dtpDateTo = AddDatePicker(wrapPanel, Labels.DateTo, LabelDictionary.FilterLabel, DatePickerDictionary.FilterDatePicker);
        }

        protected override void CreateVirtualNavigator()
        {
            this._virtualNavigator = new VirtualRepeater<AccountingLeadgerEntryModel>(this._provider,
                                                                                      new VirtualRepeater<AccountingLeadgerEntryModel>.InitColumnsBinding(this.InitColumnsBinding),
                                                                                      100, true, new VirtualRepeater<AccountingLeadgerEntryModel>.StartingMethods(Search));
            this.DetailBlock.Children.Add(this._virtualNavigator);
        }

        protected override void InitColumnsBinding(DataGridCustom gridView)
        {
            var _dictionaryMessageDictonary = Common.MessageDictionary.MessageDictonaryManager.Instance();

            // Editable selection column; it is the only column here not marked read-only and is
            // wired to SelectorHandler.
            gridView.Columns.Add(new DataGridCheckBoxColumnCustom("Selected", "", new DataGridLength(30, DataGridLengthUnitType.Pixel), isReadOnly: false, visibility: true, gridView, selectorHandler: this.SelectorHandler, minWidth: 0));

            gridView.Columns.Add(new DataGridColumnTxt("EntryDate", Labels.EntryDate, new DataGridLength(1, DataGridLengthUnitType.Star), true, StringFormat.YearMonthDay));
            gridView.Columns.Add(new DataGridColumnTxt("AccountingAccount", Labels.AccountingAccount, new DataGridLength(1, DataGridLengthUnitType.Star), isReadOnly: true));
            gridView.Columns.Add(new DataGridColumnTxt("DocumentType", Labels.DocumentType, new DataGridLength(1, DataGridLengthUnitType.Star), isReadOnly: true, converter: new BindConvEnumToText(typeof(DocumentType))));
            gridView.Columns.Add(new DataGridColumnTxt("DocumentCode", Labels.DocumentCode, new DataGridLength(1, DataGridLengthUnitType.Star), isReadOnly: true));
            gridView.Columns.Add(new DataGridColumnTxt("Supplier", Labels.Supplier, new DataGridLength(1, DataGridLengthUnitType.Star), isReadOnly: true));
            gridView.Columns.Add(new DataGridColumnTxt("Customer", Labels.Customer, new DataGridLength(1, DataGridLengthUnitType.Star), isReadOnly: true));
            gridView.Columns.Add(new DataGridColumnTxt("ValueLine", Labels.Value, new DataGridLength(1, DataGridLengthUnitType.Star), isReadOnly: true, StringFormat.CurrencyDateGridColumn));
            // Hidden Closed column; the same Closed value drives the row colouring set up below.
            gridView.Columns.Add(new DataGridCheckBoxColumnCustom(propertyName: "Closed", header: Labels.Closed, width: new DataGridLength(90, DataGridLengthUnitType.Pixel), isReadOnly: true, visibility: false, gridView: gridView, selectorHandler: null, minWidth: 0));
            this._btnGoItem = new DataGridColumnButtonCustom(Labels.Zoom_Img, new DataGridLength(50, DataGridLengthUnitType.Pixel), ButtonDictionary.EditGridButton,  visible: false);
            gridView.Columns.Add(this._btnGoItem);
            // The handler reads the navigator's CurrentItem rather than the sender to find the
            // clicked row.
            this._btnGoItem.OnClick += this._btnGoItem_OnClick;

            var gl = GlobalProperty.Instance();
            // The DataGrid recycles row containers when it virtualizes. The else branch clears the
            // background so that a reused row showing a closed entry does not keep the not-closed
            // colour.
            gridView.LoadingRow += (sender, e) =>
            {
                if (e.Row.Item is AccountingLeadgerEntryModel line)
                {
                    if (!line.Closed)
                    {
                        e.Row.Background = gl.LineConfirmNotClose;
                    }
                    else
                    {
                        e.Row.ClearValue(Control.BackgroundProperty);
                    }
                }
            };

        }

        protected override GenericFilter GetFilter()
        {
            // Dispatcher.Invoke is needed because loadSummary calls this from a Task.Run thread,
            // and WPF controls throw when read off their own thread. On the UI thread Invoke runs
            // the delegate directly. A selected item of another type, or no selection, gives a
            // null ID. An empty document type selection gives a null DocumentType.
            var _filter = this.Dispatcher.Invoke<AccountingLeadgerEntryFilter>(() =>
            {
                var filter = new AccountingLeadgerEntryFilter()
                {
                    DocumentCode = this._txtDocumentCode.Text,
                    SupplierId = (this._cmbSuppliers.SelectedItem as SupplierModel)?.ID,
                    CustomerId = (this._cmbCustomers.SelectedItem as CustomerModel)?.ID,
                    DocumentType = this._cmbDocumentType.SelectedValue?.ToInt().ToEnum<DocumentType>(),
                    Closed = this._chkClosed.IsChecked,
                    FromDatetime = this._dtpDateFrom.SelectedDate,
                    ToDatetime = this._dtpDateTo.SelectedDate
                };
                return filter;
            });
            return (AccountingLeadgerEntryFilter)_filter;
        }

        protected override void Search()
        {
            // Errors from the refresh are only logged; the finally block re-enables the buttons
            // either way. Because loadSummary returns once its task is started, the buttons come
            // back before the totals arrive.
            try
            {
                this.ButtonEnable(false);
                this._virtualNavigator.Refresh();
                this.loadSummary();
            }
            catch (Exception ex)
            {
                Common.Helper.Logger.Error(ex);
            }
            finally
            {
                this.ButtonEnable(true);
            }
        }

        protected override void ButtonEnable(bool enable)
        {
            // BeginInvoke queues the change instead of waiting, so this can be called from any
            // thread. Successive calls take effect in the order they were made, once the UI thread
            // is free.
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                this._btnSearch.IsEnabled = enable;
                this._btnClear.IsEnabled = enable;
                this._btnExport.IsEnabled = enable;
            }));
        }

        protected override void ClearFieldFilter()
        {
            // Every control is null-checked because OnDispose sets these fields to null.
            if (this._txtDocumentCode != null)
            {
                this._txtDocumentCode.Text = null;
            }

            if (this._cmbSuppliers != null)
            {
                this._cmbSuppliers.Text = null;
                this._cmbSuppliers.SelectedItem = null;
            }

            if (this._cmbCustomers != null)
            {
                this._cmbCustomers.Text = null;
                this._cmbCustomers.SelectedItem = null;
            }

            if (this._cmbDocumentType != null)
            {
                this._cmbDocumentType.Text = null;
                this._cmbDocumentType.SelectedItem = null;
            }

            if (this._chkClosed != null)
            {
                this._chkClosed.IsChecked = null;
            }

            if (this._dtpDateFrom != null)
            {
                // The start date is reset to the value of DateTimeHelper.GetFirstOfTheYears rather
                // than cleared, while the end date is left open.
                this._dtpDateFrom.SelectedDate = DateTimeHelper.GetFirstOfTheYears();
            }

            if (this._dtpDateTo != null)
            {
                this._dtpDateTo.SelectedDate = null;
            }

            // Empties the grid without querying again; a new search is needed to reload it.
            this._virtualNavigator?.Clear();
        }

        protected override object GetVirtualNavigator()
        {
            return this._virtualNavigator;
        }



        protected override WrapPanel CreateSummary()
        {
            // Keeps the panel so loadSummary can clear and refill it later.
            this._wrapSummary = base.CreateSummary();
            return this._wrapSummary;
        }

        private void loadSummary()
        {
            // The clear runs synchronously on the UI thread, so old totals disappear before the
            // new request starts.
            base.Dispatcher?.Invoke(() =>
            {
                this._wrapSummary.Children.Clear();
            });
            Task.Run(() =>
            {
                // This runs off the UI thread; GetFilter marshals back to read the controls. When
                // res.Result is false the panel simply stays empty.
                GetSummaryAccountingLegerEntryResponse res = this._service.GetSummaryAccountingLegerEntry(this.GetFilter() as AccountingLeadgerEntryFilter);
                if (res.Result)
                {
                    base.Dispatcher?.Invoke(() =>
                    {
                        // Format "0" shows the row count as a whole number, for example 1234
                        // becomes "1234".
                        this.AddDoubleLabelBaseStyle(this._wrapSummary, Labels.TotalRow, $"{res.TotalAccountingLeadgerEntry:0}", LabelDictionary.SummaryLabelMain, LabelDictionary.SummaryValueMain);
                        // Format "0.00 €" shows two decimals and the euro sign, for example 1234.5
                        // becomes "1234.50 €"; the decimal separator follows the current culture.
                        this.AddDoubleLabelBaseStyle(this._wrapSummary, Labels.Total, $"{res.Total:0.00 €}", LabelDictionary.SummaryLabelMain, LabelDictionary.SummaryValueMain);
                    });
                }
            });
        }






        private void _btnGoItem_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Nothing happens when no row is current.
                if (this._virtualNavigator.CurrentItem != null)
                {
                    GetDocumentResponse res = this._service.GetDocument(this._virtualNavigator.CurrentItem.DocumentId, true);

                    if (res.Result && res.DocumentModel != null)
                    {
                        // The switch uses the grid row's DocumentType, not the fetched model's.
                        // The window key joins the wizard type name with the document ID, for
                        // example "Wizard_SuppInvoice42". A type not listed here opens nothing.
                        switch (this._virtualNavigator.CurrentItem.DocumentType)
                        {
                            case DocumentType.Inventory:
                                this.ShowWindows(typeof(Wizard_Inventory), $"{nameof(Wizard_Inventory)}{res.DocumentModel.ID}",
                                                      new Object[] { res.DocumentModel, Labels.EditInventory, Labels.Inventary_Img.ToBitmap(),
                                                                     this._client, this._service });
                                break;
                            case (Common.Enum.DocumentType.SuppPackingSlip):
                                this.ShowWindows(typeof(Wizard_SuppPackingSlip), $"{nameof(Wizard_SuppPackingSlip)}{res.DocumentModel.ID}",
                                                      new Object[] { res.DocumentModel, Labels.EditSuppPackingSlip, Labels.SuppPackingSlip_Img.ToBitmap(),
                                                                     this._client, this._service});
                                break;
                            case (Common.Enum.DocumentType.SuppInvoice):
                                this.ShowWindows(typeof(Wizard_SuppInvoice), $"{nameof(Wizard_SuppInvoice)}{res.DocumentModel.ID}",
                                                      new Object[] { res.DocumentModel, Labels.EditSuppInvoice, Labels.SuppInvoice_Img.ToBitmap(),
                                                                     this._client, this._service});
                                break;
                            case (Common.Enum.DocumentType.CustPackingSlip):
                                this.ShowWindows(typeof(Wizard_CustPackingSlip), $"{nameof(Wizard_CustPackingSlip)}{res.DocumentModel.ID}",
                                                      new Object[] { res.DocumentModel, Labels.EditCustPackingSlip, Labels.CustPackingSlip_Img.ToBitmap(),
                                                                     this._client, this._service});
                                break;
                            case (Common.Enum.DocumentType.CustInvoice):
                                this.ShowWindows(typeof(Wizard_CustInvoice), $"{nameof(Wizard_CustInvoice)}{res.DocumentModel.ID}",
                                                      new Object[] { res.DocumentModel, Labels.EditCustInvoice, Labels.CustInvoice_Img.ToBitmap(),
                                                                     this._client, this._service});
                                break;
                            case (Common.Enum.DocumentType.WarehouseAdj):
                                this.ShowWindows(typeof(Wizard_WarehouseAdj), $"{nameof(Wizard_WarehouseAdj)}{res.DocumentModel.ID}",
                                                      new Object[] { res.DocumentModel, Labels.EditWarehouseAdj, Labels.WarehouseAdj_Img.ToBitmap(),
                                                                     this._client, this._service});
                                break;
                            case (Common.Enum.DocumentType.SellCash):

                                this.ShowWindows(typeof(Wizard_SellCashBarrier), $"{nameof(Wizard_SellCashBarrier)}{res.DocumentModel.ID}",
                                                      new Object[] { res.DocumentModel, Labels.SellCashBarrier, Labels.SellCashBarrier_Img.ToBitmap(),
                                                                     this._client, this._service});
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Common.Helper.Logger.Error(ex);
                // Any failure in fetching or opening is logged, and the user sees a generic
                // failure popup.
                new PopUp(TypePopUp.Error, Labels.OperationFailed, LabelDictionary: LabelDictionary.PopUp).ShowEx();
            }
        }


        private void btnExportClick(object sender, RoutedEventArgs e)
        {
            // Export goes through the base page with the navigator, so it works on what the grid
            // has loaded.
            base.Export(this._virtualNavigator);
        }

        private void btnClearClick(object sender, RoutedEventArgs e)
        {
            // Both enable calls are queued through BeginInvoke around the synchronous clear.
            this.ButtonEnable(false);
            this.ClearFieldFilter();
            this.ButtonEnable(true);
        }

        private void btnSearchClick(object sender, RoutedEventArgs e)
        {
            this.Search();
        }




        private Common.Model.Filter.SuppliersFilter getFilterSuppliers()
        {
            // Starts from a filter built with an empty string and narrows it only by ID. When
            // nothing is selected the ID stays null; when the combo is absent the filter is
            // returned unchanged.
            var filterSupplier = new Common.Model.Filter.SuppliersFilter("");
            if (this._cmbSuppliers != null)
            {
                filterSupplier.ID = EnumsExtend.ToIntOrNull(this._cmbSuppliers.SelectedValue);
            }
            return filterSupplier;
        }

        private Common.Model.Filter.CustomersFilter getFilterCustomers()
        {
            var filterCustomer = new Common.Model.Filter.CustomersFilter("");
            if (this._cmbCustomers != null)
            {

                // Same narrowing as the supplier filter, using the customer combo's selected
                // value.
                filterCustomer.ID = EnumsExtend.ToIntOrNull(this._cmbCustomers.SelectedValue);
            }
            return filterCustomer;
        }

        protected override void OnDispose()
        {
            // Drops the control, navigator and provider references; _service and _client are kept.
            // Later calls to ClearFieldFilter then skip every control.
            this._txtDocumentCode = null;
            this._cmbCustomers = null;
            this._cmbSuppliers = null;
            this._cmbDocumentType = null;
            this._chkClosed = null;
            this._dtpDateFrom = null;
            this._dtpDateTo = null;
            this._btnGoItem = null;
            this._virtualNavigator = null;
            this._provider = null;
        }

        protected override void OnFinalize()
        {
        }


    }
}
