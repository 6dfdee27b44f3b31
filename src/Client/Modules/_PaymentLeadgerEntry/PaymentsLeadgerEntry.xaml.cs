/*
 * A WPF page that lists payment ledger entries for either the customer or the supplier cycle,
 * filtered by code, party, processed state and payment and document date ranges. The filter
 * controls are built in CreateFastTabFilter, and GetFilter reads them back into a
 * PaymentsLeadgerEntryFilter. The provider and the summary query both take their filter from
 * GetFilter. Search refreshes the virtual grid and then loads the summary totals on a background
 * task. All control access from other threads goes through the Dispatcher.
 */
using System;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using Common.Enum;
using Common.GlobalProperties;
using Common.MessageDictionary;
using Common.Model;
using Common.Model.Filter;
using Common.StringFormat;
using VisualApplicationFramework.Controls.Virtualization;
using StandardHelper.Helper;
using Client.ObjectProviders;
using SolteRel.Utility;
using VisualApplicationFramework;
using VisualApplicationFramework.Controls.CustomControl;
using VisualApplicationFramework.Controls.CustomControl.CustomDateColums;
using Common.Service.ServiceModel.AccountingLeadgerEntry;
using Common;
using Common.Helper.Extention;
using Labels = NerpLabels._Labels;


namespace Client.Modules._PaymentLeadgerEntry
{
    public partial class PaymentLeadgerEntry : PageAncestralNavigator
    {

        #region Variables
        private TextBox _txtDocumentCode;
        private TextBox _txtPaymentCode;
        /// <summary>
        /// Only one of _cmbSuppliers and _cmbCustomers is created, depending on _cycleType, so the
        /// other stays null and every reader checks for null first.
        /// </summary>
        private ComboBox _cmbSuppliers;
        private ComboBox _cmbCustomers;
        private CheckBox _chkProcessed;
        private DatePicker _dtpDateFromPayment;
        private DatePicker _dtpDateToPayment;
        private DatePicker _dtpDateFromDoc;
        private DatePicker _dtpDateToDoc;
        private Client.Services.Service _service;
        private CR_ClientManagerService.ClientManagerService _client;
        /// <summary>
        /// The cycle type is fixed at construction and chooses which party combo, grid column and
        /// filter variant are used.
        /// </summary>
        private CycleType _cycleType;
        private VirtualRepeater<PaymentsLeadgerEntryModel> _virtualNavigator;
        private PaymentsLeadgerEntryProvider _provider;
        #endregion

        #region Constructor and Destructor
        public PaymentLeadgerEntry(string namePage, CR_ClientManagerService.ClientManagerService client, CycleType cycleType, string title, Bitmap logo) : base(title, logo, namePage, UtilityModules.CanAdd, UtilityModules.CanDelete, true)
        {
            InitializeComponent();
            _cycleType = cycleType;
            _client = client;
            _service = new Services.Service(_client);
            // The provider gets GetFilter as a delegate rather than a finished filter, so each
            // load reads whatever the filter controls hold at that moment.
            _provider = new PaymentsLeadgerEntryProvider(_service, this.GetFilter);
        }
        #endregion

        #region Overrided Methods
        protected override void AfterLoad(object sender, EventArgs e)
        {
            base.AfterLoad(sender, e);
        }
        // Creazione dei Botoni con il posizionamento all'interno del panel
        protected override void CreateButton(WrapPanel wrapPanel)
        {
            this._btnSearch = CiD.AddButton(wrapPanel, Labels.Labels.Search, Labels.Labels.Search_Img, ButtonDictionary.Confirm, ImageDictionary.ImgButton, LabelDictionary.ButtonIconLabel);
            _btnSearch.Click += btnSearchClick;
            _btnSearch.IsDefault = true;
            this._btnClear = CiD.AddButton(wrapPanel, Labels.Labels.Clear, Labels.Labels.Clear_Img, ButtonDictionary.Confirm, ImageDictionary.ImgButton, LabelDictionary.ButtonIconLabel);
            _btnClear.Click += btnClearClick;
            this._btnExport = CiD.AddButton(wrapPanel, Labels.Labels.Export, Labels.Labels.Export_Img, ButtonDictionary.Confirm, ImageDictionary.ImgButton, LabelDictionary.ButtonIconLabel);
            _btnExport.Click += btnExportClick;
        }
        // Creazione dei filtri od altro da mettere all'interno delle combo box generalmente
        protected override void CreateFastTabFilter(WrapPanel wrapPanel)
        {
            WrapPanel wrap = CiD.AddWrapPanel(wrapPanel, WrapPanelDictionary.Filter);
            _txtPaymentCode = CiD.AddTextBox(wrap, Labels.Labels.PaymentCode, TextBoxDictionary.FilterCode, LabelDictionary.Filter);
            _txtDocumentCode = CiD.AddTextBox(wrap, Labels.Labels.DocumentCode, TextBoxDictionary.FilterCode, LabelDictionary.Filter);
            if (_cycleType == CycleType.Cliente)
            {
                // The customer combo is filtered through getFilterCustomers, which sends the
                // currently selected ID back to its own provider.
                _cmbCustomers = CiD.AddVirtualComboBox<CustomerModel>(wrap, Labels.Labels.Customer, new CustomersProvider(_service, getFilterCustomers), 20, "Customer", "ID", LabelDictionary.Filter, ComboboxDictionary.FilterWithoutProgr);
            }
            else if (_cycleType == CycleType.Fornitore)
            {
                _cmbSuppliers = CiD.AddVirtualComboBox<SupplierModel>(wrap, Labels.Labels.Supplier, new SuppliersProvider(_service, getFilterSuppliers), 20, "Society", "ID", LabelDictionary.Filter, ComboboxDictionary.FilterWithoutProgr);
            }
            _chkProcessed = CiD.AddCheckBox(wrap, Labels.Labels.Processed, LabelDictionary.Filter, CheckBoxDictionary.Filter, true, false);
            // A three-state box lets IsChecked be null as well as true or false, and the null
            // value goes straight into the filter's Closed field.
            _chkProcessed.IsThreeState = true;
            _chkProcessed.IsChecked = null;

            wrap = CiD.AddWrapPanel(wrapPanel, WrapPanelDictionary.Filter);
            _dtpDateFromPayment = CiD.AddDatePicker(wrap,Labels.Labels.DateFromPayment, LabelDictionary.Filter, DatePickerDictionary.Filter);
            _dtpDateToPayment = CiD.AddDatePicker(wrap, Labels.Labels.DateToPayment, LabelDictionary.Filter, DatePickerDictionary.Filter);
            _dtpDateFromDoc = CiD.AddDatePicker(wrap,Labels.Labels.DateFromDoc, LabelDictionary.Filter, DatePickerDictionary.Filter);
            _dtpDateToDoc = CiD.AddDatePicker(wrap, Labels.Labels.DateToDoc, LabelDictionary.Filter, DatePickerDictionary.Filter);
        }

        // Creazione del virtual navigator se esiste all'interno dell'UI
        protected override void CreateVirtualNavigator()
        {
            // The navigator receives InitColumnsBinding to build its grid and Search as a
            // callback, and it uses the provider shared with GetFilter.
            _virtualNavigator = new VirtualRepeater<PaymentsLeadgerEntryModel>(_provider, InitColumnsBinding, 100, true, this.Search);
            base.DetailBlock.Children.Add(_virtualNavigator);
        }
        // Inizializzazione delle colonne del virtual collection con i vari tipi di variabili
        protected override void InitColumnsBinding(DataGridCustom gridView)
        {
            MessageDictonaryManager dic = MessageDictonaryManager.Instance();
            // The first column binds Selected and passes SelectorHandler as its handler; unlike
            // the Closed column, it is constructed with its two flags reversed.
            gridView.Columns.Add(new DataGridCheckBoxColumnCustom("Selected", "", new DataGridLength(30, DataGridLengthUnitType.Pixel), false, true, gridView, SelectorHandler));
            gridView.Columns.Add(new DataGridColumnTxt("EntryDate", Labels.Labels.EntryDate, new DataGridLength(1, DataGridLengthUnitType.Star), true, LR_StringFormat.YearMonthDay));
            // The party column follows the same cycle-type choice as the filter combo, so a
            // customer page shows Customer and a supplier page shows Supplier.
            if (_cycleType == CycleType.Cliente)
            {
                gridView.Columns.Add(new DataGridColumnTxt("Customer", Labels.Labels.Customer, new DataGridLength(2, DataGridLengthUnitType.Star)));
            }
            else if (_cycleType == CycleType.Fornitore)
            {
                gridView.Columns.Add(new DataGridColumnTxt("Supplier", Labels.Labels.Supplier, new DataGridLength(2, DataGridLengthUnitType.Star)));
            }
            gridView.Columns.Add(new DataGridColumnTxt("DocumentCode", Labels.Labels.DocumentCode, new DataGridLength(1, DataGridLengthUnitType.Star)));
            gridView.Columns.Add(new DataGridColumnTxt("ValueLine", Labels.Labels.Value, new DataGridLength(1, DataGridLengthUnitType.Star), true, LR_StringFormat.CurrencyDateGridColumn));
            gridView.Columns.Add(new DataGridColumnTxt("DocumentDate", Labels.Labels.DateDoc, new DataGridLength(1, DataGridLengthUnitType.Star), true, LR_StringFormat.YearMonthDay));
            gridView.Columns.Add(new DataGridCheckBoxColumnCustom("Closed", Labels.Labels.Processed, new DataGridLength(90, DataGridLengthUnitType.Pixel), true, false, gridView));
            GlobalProperty gp = GlobalProperty.Instance();
            // Rows are styled as they load: an entry whose Closed flag is false gets the
            // LineConfirmNotClose background from GlobalProperty.
            gridView.LoadingRow += (sender, e) =>
            {
                if (e.Row.Item is PaymentsLeadgerEntryModel pde)
                {
                    if (!pde.Closed)
                    {
                        e.Row.Background = gp.LineConfirmNotClose;
                    }
                    else
                    {
                        // The background is cleared explicitly because WPF can reuse row
                        // containers, and a reused row would otherwise keep the highlight of an
                        // earlier open entry.
                        e.Row.ClearValue(Control.BackgroundProperty);
                    }
                }
            };
        }
        // Metodo che passa il filtro per la ricerca sul db
        protected override GenericFilter GetFilter()
        {
            // The body runs through Dispatcher.Invoke because loadSummary calls GetFilter from a
            // Task.Run worker, and WPF controls can only be read on their own thread.
            return Dispatcher.Invoke(() =>
            {
                PaymentsLeadgerEntryFilter res = new PaymentsLeadgerEntryFilter(_cycleType)
                {
                    Closed = _chkProcessed.IsChecked,
                    PaymentCode = _txtPaymentCode.Text,
                    CycleType = this._cycleType,
                    FromDateDocument = this._dtpDateFromDoc.SelectedDate,
                    FromDatePayment = this._dtpDateFromPayment.SelectedDate,
                    ToDateDocument = this._dtpDateToDoc.SelectedDate,
                    ToDatePayment = this._dtpDateToPayment.SelectedDate,
                    DocumentCode = this._txtDocumentCode.Text
                };
                if (this._cmbCustomers != null)
                {
                    // ToIntOrNull turns the combo's SelectedValue into an int ID or null, so an
                    // empty selection leaves CustomerId null.
                    res.CustomerId = _cmbCustomers.SelectedValue.ToIntOrNull();
                }
                if(this._cmbSuppliers != null)
                {
                    res.SupplierId = _cmbSuppliers.SelectedValue.ToIntOrNull();
                }
                return res;
            });
        }
        // Metodo di ricerca in db
        protected override void Search()
        {
            try
            {
                // ButtonEnable queues its change with BeginInvoke, so the disable and the later
                // re-enable in finally are applied in the order they were called.
                ButtonEnable(false);
                _virtualNavigator.Refresh();
                // loadSummary returns as soon as its background task starts, so the buttons are
                // re-enabled once the grid refresh returns, not when the totals arrive.
                loadSummary();
            }
            catch (Exception ex)
            {
                // After an exception the buttons are still enabled again by the finally block.
                Common.Helper.Logger.Error(ex);
            }
            finally
            {
                ButtonEnable(true);
            }
        }
        // Metodo di disabilitazione dei button come diabilitare la ricerca o altro
        protected override void ButtonEnable(bool enable)
        {
            // BeginInvoke does not wait, so callers on any thread can use this without blocking,
            // and the three buttons always change together.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                _btnSearch.IsEnabled = enable;
                _btnClear.IsEnabled = enable;
                _btnExport.IsEnabled = enable;
            }));
        }
        // Metodo di pulizia dei filtri
        protected override void ClearFieldFilter()
        {
            // Each control is checked for null because this can run before CreateFastTabFilter has
            // built the filters, and one party combo is always null.
            if (_txtDocumentCode!=null)
            {
                _txtDocumentCode.Text = null;
            }
            if (_txtPaymentCode != null)
            {
                _txtPaymentCode.Text = null;
            }
            if (_cmbSuppliers != null)
            {
                // Both Text and SelectedItem are reset, so the editable text and the selection are
                // cleared together.
                _cmbSuppliers.Text = null;
                _cmbSuppliers.SelectedItem = null;
            }
            if (_cmbCustomers != null)
            {
                _cmbCustomers.Text = null;
                _cmbCustomers.SelectedItem = null;
            }
            if(_chkProcessed != null)
            {
                this._chkProcessed.IsChecked = null;
            }
            if (_dtpDateFromDoc != null)
            {
                // Unlike the other dates, the document start date is not emptied but set to
                // DateTimeHelper.GetFirstOfTheYears().
                this._dtpDateFromDoc.SelectedDate = StandardHelper.Helper.DateTimeHelper.GetFirstOfTheYears();
            }
            if (_dtpDateToDoc != null)
            {
                this._dtpDateToDoc.SelectedDate = null;
            }
            if(_dtpDateFromPayment != null)
            {
                this._dtpDateFromPayment.SelectedDate = null;
            }
            if(_dtpDateToPayment != null)
            {
                this._dtpDateToPayment.SelectedDate = null;
            }
            // The navigator may not exist yet, so the null-conditional call skips clearing the
            // grid in that case.
            _virtualNavigator?.Clear();
        }

        protected override object GetVirtualNavigator()
        {
            return _virtualNavigator;
        }

        #endregion

        #region Other Methods

        protected override WrapPanel CreateSummary()
        {
            // The panel is kept in _wrapSummary so loadSummary can clear it and add the totals
            // labels to it later.
            _wrapSummary = base.CreateSummary();
            return _wrapSummary;
        }

        private void loadSummary()
        {
            // The old totals are removed synchronously before the query starts, so a failed query
            // leaves the panel empty rather than showing stale figures.
            Dispatcher?.Invoke(() =>
            {
                _wrapSummary.Children.Clear();
            });
            Task.Run(() =>
            {
                // This runs on the worker thread; GetFilter marshals to the UI thread itself, and
                // the result is cast to PaymentsLeadgerEntryFilter, which GetFilter always builds.
                GetSummaryPaymentsLegerEntryResponse res = _service.GetSummaryPaymentsLegerEntry(this.GetFilter() as PaymentsLeadgerEntryFilter);
                // When Result is false nothing is added, and the summary panel stays empty.
                if (res.Result)
                {
                    Dispatcher?.Invoke(() =>
                    {
                        
                        // Format "0" prints the count with no decimals, so 12 payments show as 12.
                        CiD.AddDoubleLabelBaseStyle(_wrapSummary, Labels.Labels.TotalPayments, res.TotalPayments.ToString("0"), LabelDictionary.Summary, LabelDictionary.Summary2);
                        // Format "0.00 €" always gives two decimals followed by the euro sign, so
                        // a total of 1234.5 shows as 1234.50 € with the current culture's decimal
                        // separator.
                        CiD.AddDoubleLabelBaseStyle(_wrapSummary, Labels.Labels.Total, res.Total.ToString("0.00 €"), LabelDictionary.Summary, LabelDictionary.Summary2);
                    });
                }
            });
        }


        private void btnExportClick(object sender, RoutedEventArgs e)
        {
            // The export works from the navigator's data, so it covers the results of the last
            // search, not the current filter values.
            this.Export<PaymentsLeadgerEntryModel>(this._virtualNavigator);
        }

        private void btnClearClick(object sender, RoutedEventArgs e)
        {
            // Both button changes are queued through BeginInvoke while ClearFieldFilter runs
            // directly, and they apply in order, so the buttons always end up enabled.
            ButtonEnable(false);
            ClearFieldFilter();
            ButtonEnable(true);
        }

        private void btnSearchClick(object sender, RoutedEventArgs e)
        {
            Search();
        }

        SuppliersFilter getFilterSuppliers()
        {
            // The ID is null until a supplier is chosen; after that, each combo load is filtered
            // by the selected supplier's ID.
            SuppliersFilter res = new SuppliersFilter("",null,false,false);
            if (_cmbSuppliers != null)
            {
                res.ID = _cmbSuppliers.SelectedValue.ToIntOrNull();
            }
            return res;
        }
        CustomersFilter getFilterCustomers()
        {
            // This mirrors getFilterSuppliers for the customer combo, with the selected customer
            // ID or null.
            CustomersFilter res = new CustomersFilter("",null,false,false);
            if (_cmbCustomers != null)
            {
                res.ID = _cmbCustomers.SelectedValue.ToIntOrNull();
            }
            return res;
        }

        #endregion

        #region Dispose
        protected override void OnDispose()
        {
            // The navigator is disposed and both references are dropped, so the grid and its
            // provider can be collected once the page is released.
            _virtualNavigator.Dispose();
            _virtualNavigator = null;
            _provider = null;
        }

        protected override void OnFinalize()
        {

        }
        #endregion
    }
}
