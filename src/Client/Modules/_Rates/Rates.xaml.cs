/*
 * Builds a searchable list of payment instalments for either the customer or the supplier cycle,
 * chosen once by the CycleType given to the constructor. The filter controls are created in
 * CreateFastTabFilter, and GetFilter reads them on the UI thread into a RatesFilter. RatesProvider
 * calls that same delegate whenever the VirtualRepeater fetches rows. Search refreshes the grid
 * and then starts a background query that rebuilds the summary totals. A date range passed to
 * FiltraScadenze is held until the filter controls exist, then applied once. The grid also lets
 * the user open the source invoice, record a payment, and export selected rows to a report.
 */
using Client.ObjectProviders;
using Client.Services;
using Common.Enum;
using Common.GlobalProperties;
using Common.Helper;
using Common.Helper.Extention;
using Common.MessageDictionary;
using Common.Model;
using Common.Model.Filter;
using Common.Service.ServiceModel.Documents;
using Common.Service.ServiceModel.Rates;
using Common.StringFormat;
using CR_ClientManagerService;
using _Labels = NerpLabels._Labels.Labels;
using ReportManager;
using ReportManager.Enum;
using ReportManager.ReportModel.ReportModel;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using VisualApplicationFramework;
using VisualApplicationFramework.Controls.CustomControl;
using VisualApplicationFramework.Controls.CustomControl.CustomDateColums;
using VisualApplicationFramework.Controls.Virtualization;
using static SolteRel.Utility.UtilityModules;
using Microsoft.Reporting.WinForms;
using System.Windows.Media;
using Client.Modules._Documents.Wizard;


namespace Client.Modules._Rates
{
    public partial class Rates : PageAncestralNavigator
    {
        private TextBox _txtDocumentCode;
        private ComboBox _cmbPaymentMethods;
        private ComboBox _cmbSuppliers, _cmbCustomers, _cmbOtherLocations;
        private CheckBox _chkClosed;
        private DatePicker _dtpDateExpFrom, _dtpDateExpTo;
		private DatePicker _dtpDateDocFrom, _dtpDateDocTo;

        /// <summary>
        /// The same Service instance serves the provider, the lookup combos, the summary query,
        /// payments and the invoice wizards opened from the grid.
        /// </summary>
        private Service _service;
        private VirtualRepeater<RatesModel> _virtualNavigator;
        private RatesProvider _provider;
        private CR_ClientManagerService.ClientManagerService _client;
        private CycleType _cycleType;
        private DataGridColumnButtonCustom _btnGoItem, _btnPay;
        /// <summary>
        /// Pending expiry range from FiltraScadenze; it stays set only until applicaScadenzeAvviso
        /// consumes it and sets it back to null.
        /// </summary>
        private Tuple<DateTime?, DateTime?> _scadenzeAvviso;

        /// <summary>
        /// The provider gets GetFilter as a delegate rather than a filter object, so every fetch
        /// reads whatever the controls hold at that moment.
        /// </summary>
        public Rates(string namePage, CR_ClientManagerService.ClientManagerService client, CycleType cycleType, string title, System.Drawing.Bitmap logo)
                         : base(title, logo, namePage, new CanAdd(SolteRel.Utility.UtilityModules.CanAdd), new CanDelete(SolteRel.Utility.UtilityModules.CanDelete), true)
        {            
            InitializeComponent();
            this._client = client;
            this._service = new Service(client);            
            this._cycleType = cycleType;                       
            this._provider = new RatesProvider(_service, GetFilter);
        }

        /// <summary>
        /// The base load runs first, so a range stored by FiltraScadenze before the page loaded is
        /// applied after that.
        /// </summary>
        protected override void AfterLoad(object sender, EventArgs e)
        {
            base.AfterLoad(sender, e);

            // scandenze avviso
            applicaScadenzeAvviso();
        }

        /// <summary>
        /// Search, Clear and Export are stored in the base fields that ButtonEnable toggles as a
        /// group.
        /// </summary>
        protected override void CreateButton(WrapPanel wrapPanel)
        {
            this._btnSearch = CiD.AddButton(wrapPanel,
                                            _Labels.Search,
                                            _Labels.Search_Img,
                                            ButtonDictionary.DefaultBottonWithLabel,
                                            ImageDictionary.ImgBtnNavigator,
                                            LabelDictionary.LblBtnNavigator);
            _btnSearch.Click += btnSearchClick;
            // IsDefault makes the Enter key press Search while focus is anywhere in the page.
            _btnSearch.IsDefault = true;

            this._btnClear = CiD.AddButton(wrapPanel,
                                           _Labels.Clear,
                                           _Labels.Clear_Img,
                                           ButtonDictionary.DefaultBottonWithLabel,
                                           ImageDictionary.ImgBtnNavigator,
                                           LabelDictionary.LblBtnNavigator);
            _btnClear.Click += btnClearClick;

            this._btnExport = CiD.AddButton(wrapPanel,
                                            _Labels.Export,
                                            _Labels.Export_Img,
                                            ButtonDictionary.DefaultBottonWithLabel,
                                            ImageDictionary.ImgBtnNavigator,
                                            LabelDictionary.LblBtnNavigator);
            _btnExport.Click += this.export_Click;
        }

        /// <summary>
        /// Can be called before or after the page is built; the range is kept in _scadenzeAvviso
        /// either way.
        /// </summary>
        public void FiltraScadenze(DateTime? da, DateTime? a)
        {
            this._scadenzeAvviso = Tuple.Create<DateTime?, DateTime?>(da, a);
            // _chkClosed is set only in CreateFastTabFilter, so a null value means the filter
            // controls do not exist yet and AfterLoad will apply the range later.
            if (this._chkClosed != null)
            {
                applicaScadenzeAvviso();
            }
        }

        /// <summary>
        /// Reads the pending range and clears the field before doing anything else, so each range
        /// drives a single search even if this runs again from another path.
        /// </summary>
        private void applicaScadenzeAvviso()
        {
            Tuple<DateTime?, DateTime?> scadenzeAvviso = _scadenzeAvviso;
            _scadenzeAvviso = null;
            if (scadenzeAvviso == null)
            {
                return;
            }

            // pulisco filtri utente
            ClearFieldFilter();
            // Either bound may be null, which leaves that side of the expiry range open.
            this._dtpDateExpFrom.SelectedDate = scadenzeAvviso.Item1;
            this._dtpDateExpTo.SelectedDate = scadenzeAvviso.Item2;

            // Runs the search directly, so the grid shows the requested range without the user
            // pressing Search.
            Search();
        }

        /// <summary>
        /// Which party combo exists depends on _cycleType; the other party combo stays null, and
        /// GetFilter and ClearFieldFilter check for that.
        /// </summary>
        protected override void CreateFastTabFilter(WrapPanel mainWrapPanel)
        {
            
            WrapPanel currentWrapPanel = CiD.AddWrapPanel(mainWrapPanel);
            this._txtDocumentCode = CiD.AddTextBox(currentWrapPanel, _Labels.DocumentCode);
            this._cmbPaymentMethods = CiD.AddComboBox(currentWrapPanel, _Labels.PaymentMethods);
            CiD.AddSource(_cmbPaymentMethods, _service.GetPaymentMethods(new PaymentMethodsFilter()), "ID", "PaymentMethods");

            // Both branches create _cmbOtherLocations with different labels; its items come only
            // from the selected party's OtherLocations list.
            if (_cycleType == CycleType.Customer)
            {
                this._cmbCustomers = CiD.AddVirtualComboBox(currentWrapPanel, _Labels.Customer, new CustomersProvider(this._service, getFilterCustomers), 20, "Customer", "ID");
                this._cmbOtherLocations = CiD.AddComboBox(currentWrapPanel, _Labels.OtherDestination);

                this._cmbCustomers.SelectionChanged += cmbCustomers_SelectionChanged;
            }
            else if (_cycleType == CycleType.Supplier)
            {
                this._cmbSuppliers = CiD.AddVirtualComboBox(currentWrapPanel, _Labels.Supplier, new SuppliersProvider(this._service, getFilterSuppliers), 20, "Society", "ID");
                this._cmbOtherLocations = CiD.AddComboBox(currentWrapPanel, _Labels.OtherLocation);

                this._cmbSuppliers.SelectionChanged += cmbSuppliers_SelectionChanged;
            }
            // Three-state check box: true, false, or null when indeterminate. It starts at false,
            // and ClearFieldFilter resets it to false rather than to null.
            this._chkClosed = CiD.AddCheckBox(currentWrapPanel, _Labels.Closed);
            this._chkClosed.IsThreeState = true;
            this._chkClosed.IsChecked = false;

            currentWrapPanel = CiD.AddWrapPanel(mainWrapPanel);
            this._dtpDateExpFrom = CiD.AddDatePicker(currentWrapPanel, _Labels.ExpFrom);
            this._dtpDateExpTo = CiD.AddDatePicker(currentWrapPanel, _Labels.ExpTo);
            this._dtpDateDocFrom = CiD.AddDatePicker(currentWrapPanel, _Labels.DocFrom);
            this._dtpDateDocTo = CiD.AddDatePicker(currentWrapPanel, _Labels.DocTo);
            
        }

        /// <summary>
        /// Refills the location combo from the newly selected customer; clearing the customer binds
        /// an empty array, so no locations from the old selection remain.
        /// </summary>
        private void cmbCustomers_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var cmbSelected = this._cmbCustomers.SelectedItem as CustomerModel;
            if (cmbSelected != null)
                CiD.AddSource(this._cmbOtherLocations, cmbSelected.OtherLocations, "ID", "Location");
            else
                CiD.AddSource(this._cmbOtherLocations, Array.Empty<OtherLocationModel>(), "ID", "Location");
        }

        /// <summary>
        /// Same rule as for customers, using the selected supplier's locations.
        /// </summary>
        private void cmbSuppliers_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var cmbSelected = this._cmbSuppliers.SelectedItem as SupplierModel;
            if (cmbSelected != null)
                CiD.AddSource(this._cmbOtherLocations, cmbSelected.OtherLocations, "ID", "Location");
            else
                CiD.AddSource(this._cmbOtherLocations, Array.Empty<OtherLocationModel>(), "ID", "Location");
        }

        protected override void CreateVirtualNavigator()
        {
            // Search is passed to the repeater as a callback, and InitColumnsBinding builds its
            // grid columns.
            this._virtualNavigator = new VirtualRepeater<RatesModel>(_provider, InitColumnsBinding, 100, true, Search);
            base.DetailBlock.Children.Add(_virtualNavigator);
        }
     
        /// <summary>
        /// Keeps the panel so loadSummary can clear it and add labels to it.
        /// </summary>
        protected override WrapPanel CreateSummary()
        {
            this._wrapSummary = base.CreateSummary();
            return this._wrapSummary;
        }

        /// <summary>
        /// Clears the panel synchronously on the UI thread and then returns at once; the totals
        /// arrive later from a thread-pool task.
        /// </summary>
        private void loadSummary()
        {
            this.Dispatcher?.Invoke(() =>
            {
                this._wrapSummary.Children.Clear();
            });


            // The service call runs off the UI thread. GetFilter marshals back through
            // Dispatcher.Invoke to read the controls, which works because this task does not run
            // on the UI thread.
            Task.Run(() =>
            {
                var res = this._service.GetSummaryRates(GetFilter() as RatesFilter);
                // When the result flag is false nothing is added, so the summary panel stays
                // empty.
                if (res.Result)
                {
                    this.Dispatcher?.Invoke(() =>
                    {
                        // The format string writes two decimals followed by a literal euro sign,
                        // e.g. 1234.5 becomes "1234.50 €".
                        CiD.AddDoubleLabelBaseStyle(this._wrapSummary, _Labels.TotalRatesToPay, res.TotalToPay.ToString("0.00 €"));
                        CiD.AddDoubleLabelBaseStyle(this._wrapSummary, _Labels.TotalRatesPaied, res.TotalPaied.ToString("0.00 €"));
                        CiD.AddDoubleLabelBaseStyle(this._wrapSummary, _Labels.Total, res.Total.ToString("0.00 €"));
                        // The "0" format prints a whole number, so the rate count shows with no
                        // decimals.
                        CiD.AddDoubleLabelBaseStyle(this._wrapSummary, _Labels.TotalRates, res.TotalRates.ToString($"0"));
                    });
                }
            });
            
        }
        protected override void InitColumnsBinding(DataGridCustom gridView)
        {
            MessageDictonaryManager mdm = MessageDictonaryManager.Instance();
            GlobalProperty gp = GlobalProperty.Instance();

            // The Selected check-box column is what GetSelectedRow reads when export_Click builds
            // a report from the ticked rows.
            gridView.Columns.Add(new DataGridCheckBoxColumnCustom("Selected", "", new DataGridLength(30, DataGridLengthUnitType.Pixel), false, true, gridView: gridView, SelectorHandler));

            gridView.Columns.Add(new DataGridColumnTxt("RateExp", _Labels.RateExp, new DataGridLength(1, DataGridLengthUnitType.Star), true, stringFormat: LR_StringFormat.YearMonthDay));
            if (_cycleType == CycleType.Customer)
            {
                gridView.Columns.Add(new DataGridColumnTxt("Customer", _Labels.Customer, new DataGridLength(3, DataGridLengthUnitType.Star), true));
                gridView.Columns.Add(new DataGridColumnTxt("OtherLocation", _Labels.OtherDestination, new DataGridLength(2, DataGridLengthUnitType.Star), true));
            }
            else
            {
                gridView.Columns.Add(new DataGridColumnTxt("Supplier", _Labels.Supplier, new DataGridLength(3, DataGridLengthUnitType.Star), true));
                gridView.Columns.Add(new DataGridColumnTxt("OtherLocation", _Labels.OtherLocation, new DataGridLength(2, DataGridLengthUnitType.Star), true));
            }

            gridView.Columns.Add(new DataGridColumnTxt("DocumentDate", _Labels.Date, new DataGridLength(1, DataGridLengthUnitType.Star), true, stringFormat: LR_StringFormat.YearMonthDay));
            gridView.Columns.Add(new DataGridColumnTxt("DocumentCode", _Labels.DocumentCode, new DataGridLength(1, DataGridLengthUnitType.Star), true));
            gridView.Columns.Add(new DataGridColumnTxt("PaymentMethods", _Labels.PaymentMethods, new DataGridLength(1, DataGridLengthUnitType.Star), true));

            gridView.Columns.Add(new DataGridColumnTxt("NRate", _Labels.NRate, new DataGridLength(0.8, DataGridLengthUnitType.Star), true));
            gridView.Columns.Add(new DataGridColumnTxt("TotalRates", _Labels.TotalRates, new DataGridLength(0.8, DataGridLengthUnitType.Star), true));

            gridView.Columns.Add(new DataGridColumnTxt("RateValue", _Labels.RateValue, new DataGridLength(1, DataGridLengthUnitType.Star), true, stringFormat: LR_StringFormat.CurrencyDateGridColumn));
            gridView.Columns.Add(new DataGridColumnTxt("RateRemains", _Labels.RateRemains, new DataGridLength(1, DataGridLengthUnitType.Star), true, stringFormat: LR_StringFormat.CurrencyDateGridColumn));

            gridView.Columns.Add(new DataGridCheckBoxColumnCustom("Closed", _Labels.Closed, new DataGridLength(90, DataGridLengthUnitType.Pixel), true, false, gridView, null));

            // The pay button column is added only when the token's server type is not Cash, so
            // _btnPay stays null otherwise.
            if (gp.Token.ServerType != ServerType.Cash)           
            {
                this._btnPay = new DataGridColumnButtonCustom(_Labels.Payments_Img, new DataGridLength(50, DataGridLengthUnitType.Pixel));
                gridView.Columns.Add(this._btnPay);
                this._btnPay.OnClick += btnPay_OnClick;
            }

            // Aggiungo il pulsante per vedere il documento            
            this._btnGoItem = new DataGridColumnButtonCustom(_Labels.Zoom_Img, new DataGridLength(50, DataGridLengthUnitType.Pixel));
            gridView.Columns.Add(this._btnGoItem);
            this._btnGoItem.OnClick += btnGoItem_OnClick;

            // The row colouring in dtgCellEditEnding runs on LoadingRow, each time the grid
            // materialises a row.
            gridView.LoadingRow += dtgCellEditEnding;

        }

        /// <summary>
        /// Called both by the provider and by the summary task, so the controls are read through
        /// Dispatcher.Invoke to run on the UI thread whatever the caller's thread.
        /// </summary>
        protected override GenericFilter GetFilter()
        {
            return base.Dispatcher.Invoke<RatesFilter>(
            delegate
            {
                // Supplier and customer IDs use null-conditional access because only one of the
                // two combos exists for a given cycle; the other gives null.
                RatesFilter filter = new RatesFilter(_cycleType)
                {
                    DocumentCode = this._txtDocumentCode.Text,
                    SupplierId = (this._cmbSuppliers?.SelectedItem as SupplierModel)?.ID,
                    CustomerId = (this._cmbCustomers?.SelectedItem as CustomerModel)?.ID,
                    PaymentMethodsId = (this._cmbPaymentMethods?.SelectedItem as PaymentMethodsModel)?.ID,
                    Closed = this._chkClosed.IsChecked,
                    ExpFrom = this._dtpDateExpFrom.SelectedDate,
                    ExpTo = this._dtpDateExpTo.SelectedDate,
                    DocFrom = this._dtpDateDocFrom.SelectedDate,
                    DocTo = this._dtpDateDocTo.SelectedDate,
                    OtherDestinationId = this._cmbOtherLocations?.SelectedValue.ToIntOrNull()
                };

                return filter;
            });
        }

        /// <summary>
        /// The buttons are re-enabled in finally once Refresh returns and loadSummary has started
        /// its task, so the totals may still be loading when the buttons come back.
        /// </summary>
        protected override void Search()
        {
            try
            {
                // The buttons are disabled while Refresh and loadSummary run. If either throws,
                // the exception is logged and the buttons are enabled again.
                ButtonEnable(false);

                this._virtualNavigator.Refresh();
                loadSummary();
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
            finally
            {
                ButtonEnable(true);
            }
        }

        /// <summary>
        /// BeginInvoke queues the change on the UI thread without waiting, so this is callable from
        /// any thread, but the new state applies asynchronously.
        /// </summary>
        protected override void ButtonEnable(bool enable)
        {
            base.Dispatcher.BeginInvoke(() =>
            {
                this._btnSearch.IsEnabled = enable;
                this._btnClear.IsEnabled = enable;
                this._btnExport.IsEnabled = enable;
            });
        }

        /// <summary>
        /// Resets every filter control and empties the grid without running a new search; the next
        /// Search reloads it.
        /// </summary>
        protected override void ClearFieldFilter()
        {
            this._txtDocumentCode.Text = null;
            this._cmbPaymentMethods.SelectedItem = null;
            this._chkClosed.IsChecked = false;
            this._dtpDateExpFrom.SelectedDate = null;
            this._dtpDateExpTo.SelectedDate = null;
            this._dtpDateDocFrom.SelectedDate = null;
            this._dtpDateDocTo.SelectedDate = null;

            if (this._cmbCustomers != null) 
                this._cmbCustomers.SelectedItem = null;
            if (this._cmbOtherLocations != null) 
                this._cmbOtherLocations.SelectedValue = null;
            if (this._cmbSuppliers != null) 
                this._cmbSuppliers.SelectedItem = null;

            // Null-conditional because this can run before CreateVirtualNavigator has created the
            // repeater.
            this._virtualNavigator?.Clear();

        }

        protected override object GetVirtualNavigator()
        {
            return _virtualNavigator;
        }

        /// <summary>
        /// Colours rows by urgency; closed rates are never coloured. The gap is RateExp minus now,
        /// so a rate due three days from now gives about 3 days and gets LineConfirmNotClose, while
        /// one due yesterday gives about -1 and gets LineNotConfirm.
        /// </summary>
        private void dtgCellEditEnding(object sender, DataGridRowEventArgs e)
        {
            RatesModel rateModel = e.Row.Item as RatesModel;
            if (rateModel != null)
            {
                if (rateModel.Closed == false)
                {
                    TimeSpan duration = rateModel.RateExp - DateTime.Now;

                    // Checking for a negative value first gives overdue rows precedence; rates
                    // seven or more days away keep the default background.
                    if (duration.TotalDays < 0)
                        e.Row.Background = GlobalProperty.Instance().LineNotConfirm;
                    else if (duration.TotalDays < 7)
                        e.Row.Background = GlobalProperty.Instance().LineConfirmNotClose;
                }
                
            }
        }

        /// <summary>
        /// Opens the invoice behind the current row in the customer or supplier edit wizard, using
        /// the document fetched fresh from the service.
        /// </summary>
        private void btnGoItem_OnClick(object sender, RoutedEventArgs e)
        {
            // CurrentItem is read null-conditionally here, since no row may be current.
            Logger.Info(this._virtualNavigator.CurrentItem?.OtherLocation ?? "");
            if (this._virtualNavigator.CurrentItem != null)
            {
                // The document is looked up by the row's DocumentId; if the result flag is false
                // or the model is missing, nothing opens.
                GetDocumentResponse response = _service.GetDocument(id: this._virtualNavigator.CurrentItem.DocumentId, true);
                if (response.Result && response.DocumentModel != null)
                {
                    // The window key joins the wizard type name with the document ID, e.g.
                    // Wizard_CustInvoice42 for document 42.
                    if (_cycleType == CycleType.Customer)
                        this.ShowWindows(typeof(Wizard_CustInvoice), $"{nameof(Wizard_CustInvoice)}{response.DocumentModel.ID}", new object[]
                        {
                            response.DocumentModel,
                            _Labels.EditCustInvoice,
                            _Labels.CustInvoice_Img.ToBitmap(),
                            _client,
                            _service
                        });
                    else
                        this.ShowWindows(typeof(Wizard_SuppInvoice), $"{nameof(Wizard_SuppInvoice)}{response.DocumentModel.ID}", new object[]
                        {
                            response.DocumentModel,
                            _Labels.EditSuppInvoice,
                            _Labels.SuppInvoice_Img.ToBitmap(),
                            _client,
                            _service
                        });
                }
            }
        }

        /// <summary>
        /// Records a payment for the current row in three steps: a yes/no confirmation, a note with
        /// a payment date, and then the service call.
        /// </summary>
        private void btnPay_OnClick(object sender, RoutedEventArgs e)
        {
            if (this._virtualNavigator.CurrentItem != null)
            {
                PopUp p = new PopUp(TypePopUp.YesNo, _Labels.ConfirmCloseRate, this);
                p.ShowEx();

                // Comparing with != false means a null DialogResult also continues, not only true.
                if (p.DialogResult != false)
                {
                    // inserimento note + chiusura scadenza
                    p = new PopUp(TypePopUp.NewNote, _Labels.AddInfoPayment, this);
                    TextBox txtInfo = CiD.AddTextBox(p.ControlWrapPanel, _Labels.Info);
                    DatePicker dtpPayment = CiD.AddDatePicker(p.ControlWrapPanel, _Labels.DatePayment);
                    // The payment date starts at today; the user can clear it, which the check
                    // below rejects.
                    dtpPayment.SelectedDate = DateTime.Now;
                    p.Loaded += (ss, ee) =>
                    {
                        txtInfo.Focus();
                    };

                    p.ShowEx();
                    if (p.DialogResult != false)
                    {
                        // A cleared date stops the flow with a warning, so the fallback to
                        // DateTime.Now in the call below is never reached from this branch.
                        if (dtpPayment.SelectedDate == null)
                            new PopUp(TypePopUp.Warning, _Labels.PaymentDateNotValid, this).ShowEx();
                        else
                        {
                            // The audit fields are set on the row object itself before the service
                            // call, so they stay changed on that object even if the payment fails.
                            this._virtualNavigator.CurrentItem.UpdateBy = GlobalProperty.Instance().User;
                            this._virtualNavigator.CurrentItem.UpdateDate = DateTime.Now;

                            // An empty note is sent as an empty string rather than null.
                            var response = _service.PaymentRate(this._virtualNavigator.CurrentItem, txtInfo.Text ?? "", dtpPayment.SelectedDate ?? DateTime.Now);

                            if (response.Result)
                            {
                                new PopUp(TypePopUp.Done, _Labels.PaymentRateDone, this).ShowEx();

                                // After a successful payment the grid and the summary totals
                                // are refreshed.
                                ButtonEnable(false);
                                this._virtualNavigator.Refresh();
                                loadSummary();
                                ButtonEnable(true);
                            }
                            else
                                new PopUp(TypePopUp.Error, _Labels.PaymentRateFailed, this).ShowEx();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Builds a report from the ticked rows. Each rate gets a counter and a running total per
        /// party, then the report window opens. Any exception is logged and no report is shown.
        /// </summary>
        private void export_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ReportsLayout currentReport;
                List<RatesModel> rates = this._virtualNavigator.GetSelectedRow();

                // With no ticked rows the user is warned and no report is built.
                if (!rates.Any())
                {
                    new PopUp(TypePopUp.Warning, _Labels.NotSelectedItem).ShowEx();
                    return;
                }

                List<ReportDataSource> reportDataSources = [];
                List<ReportParameter> reportParameters = [];

                // Both dictionaries are keyed by the party ID: one holds the last counter given to
                // that party, the other the running sum of its rate values.
                Dictionary<long, int> dContatoriProgressivi = [];                
                Dictionary<long, double> dProgressivi = [];
                int nContatoreProgressivo;

                if (this._cycleType == CycleType.Customer)
                {
                    currentReport = ReportsLayout.RatesCustomers;
                    List<RatesCustomerReportModel> result = [];

                    // Customer rates are sorted by DocumentDate first, so counters and running
                    // totals follow document date order within each customer.
                    foreach (RatesModel rate in rates.OrderBy(o => o.DocumentDate))
                    {
                        // parte il progressivo per la ditta cliente
                        if (dContatoriProgressivi.TryGetValue(rate.CustomerId.Value, out nContatoreProgressivo))
                        {
                            // Counters restart at 1 for each new customer. For customer 5 with
                            // rates of 100 and 50, the rows get counters 1 and 2.
                            nContatoreProgressivo++;
                            dContatoriProgressivi[rate.CustomerId.Value] = nContatoreProgressivo;
                        }
                        else
                        {
                            nContatoreProgressivo = 1;
                            dContatoriProgressivi.Add(rate.CustomerId.Value, nContatoreProgressivo);
                        }

                        RatesCustomerReportModel sRate = new RatesCustomerReportModel(rate) { Counter = nContatoreProgressivo};

                        // calcolo totale progressivo
                        if (!dProgressivi.ContainsKey(rate.CustomerId.Value))
                            dProgressivi.Add(rate.CustomerId.Value, 0);

                        // The running total adds this rate to the party's previous sum; with the
                        // rates above, CumulativeRateValue is 100 and then 150.
                        sRate.CumulativeRateValue = dProgressivi[rate.CustomerId.Value] + sRate.RateValue;
                        dProgressivi[rate.CustomerId.Value] = sRate.CumulativeRateValue;

                        result.Add(sRate);
                    }

                    reportParameters.Add(new ReportParameter("Header", _Labels.RatesCustomers));

                    reportDataSources.Add(new ReportDataSource(Datasets.RatesCustomers.ToString(), result));
                }
                else
                {
                    currentReport = ReportsLayout.RatesSuppliers;
                    List<RatesSupplierReportModel> result = [];
                    // Supplier rows are not sorted here, so counters and running totals follow the
                    // order GetSelectedRow returns. A rate with no SupplierId makes .Value throw,
                    // and the catch below logs it.
                    foreach (RatesModel rate in rates)
                    {
                        // parte il progressivo per la ditta fornitrice                        
                        if (dContatoriProgressivi.TryGetValue(rate.SupplierId.Value, out nContatoreProgressivo))
                        {
                            nContatoreProgressivo++;
                            dContatoriProgressivi[rate.SupplierId.Value] = nContatoreProgressivo;
                        }
                        else
                        {
                            nContatoreProgressivo = 1;
                            dContatoriProgressivi.Add(rate.SupplierId.Value, nContatoreProgressivo);
                        }

                        RatesSupplierReportModel sRate = new RatesSupplierReportModel(rate) { Counter = nContatoreProgressivo};

                        // calcolo totale progressivo
                        if (!dProgressivi.ContainsKey(rate.SupplierId.Value))
                            dProgressivi.Add(rate.SupplierId.Value, 0);

                        sRate.CumulativeRateValue = dProgressivi[rate.SupplierId.Value] + sRate.RateValue;
                        dProgressivi[rate.SupplierId.Value] = sRate.CumulativeRateValue;

                        result.Add(sRate);
                    }

                    reportParameters.Add(new ReportParameter("Header", _Labels.RatesSuppliers));

                    reportDataSources.Add(new ReportDataSource(Datasets.RatesSuppliers.ToString(), result));
                }

                // The single data source is passed as an array, with the layout picked by cycle
                // type and the header parameter set in the branch above.
                ReportForm reportForm = new ReportForm(currentReport, reportParameters, [.. reportDataSources]);
                reportForm.Show();
            }
            catch (System.Exception ex)
            {
                Logger.Error(ex);
            }
        }
        /// <summary>
        /// The buttons are toggled around the reset, but ButtonEnable only queues each change, so
        /// both run on the UI thread after this handler returns.
        /// </summary>
        private void btnClearClick(object sender, RoutedEventArgs e)
        {
            ButtonEnable(false);
            ClearFieldFilter();
            ButtonEnable(true);
        }

        private void btnSearchClick(object sender, RoutedEventArgs e)
        {
            Search();
        }

        /// <summary>
        /// The customer combo's provider uses this filter; it carries only the ID of the current
        /// selection.
        /// </summary>
        private CustomersFilter getFilterCustomers()
        {
            var filter = new CustomersFilter();
            if (this._cmbCustomers != null)
                filter.ID = this._cmbCustomers.SelectedValue.ToIntOrNull();

            return filter;
        }

        private SuppliersFilter getFilterSuppliers()
        {
            var filter = new SuppliersFilter();
            if (this._cmbSuppliers != null)
                filter.ID = this._cmbSuppliers.SelectedValue.ToIntOrNull();

            return filter;
        }

        /// <summary>
        /// Disposes the repeater and drops the references to it and to the provider; any call to
        /// Search or GetVirtualNavigator after this finds them null.
        /// </summary>
        protected override void OnDispose()
        {
            _virtualNavigator.Dispose();
            _virtualNavigator = null;
            _provider = null;
        }

        protected override void OnFinalize()
        {
            
        }
    }
}
