/*
 * A WPF page for searching, viewing and deleting payments, in either the customer (Active) or
 * supplier (Passive) cycle. The constructor builds one `Service` around the client and a
 * `PaymentsProvider` that calls back into `GetFilter`, so every fetch reads the filter controls as
 * they are at that moment. The page overrides build the buttons, the filter tab, the
 * `VirtualRepeater` and its columns. `CreateFastTabFilter` must run before `GetFilter` or
 * `ClearFieldFilter` touch the controls. `Search` refreshes the grid and then fills the summary
 * panel from a background task, marshalling every control access through `Dispatcher`. The cycle
 * type decides which of the customer or supplier combo exists; the other field stays null, so
 * every use of them is null-checked.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using VisualApplicationFramework;
using VisualApplicationFramework.Controls.CustomControl;
using VisualApplicationFramework.Controls.CustomControl.CustomDateColums;

using SolteRel.Utility;

using Client.Services;
using Client.ObjectProviders;
using Common.Model.Filter;
using Common.Model;
using Common.Enum;
using Common.Helper.Extention;
using Common.Helper;
using Common.MessageDictionary;
using Common.StringFormat;

using NerpLabels._Labels;



namespace Client.Modules._Payment
{
    /// <summary>
    /// Logica di interazione per Payments.xaml
    /// </summary>
    public partial class Payments : PageAncestralNavigator
    {
        private TextBox _txtPaymentCode;
        private DatePicker _dtpDateFrom, _dtpDateTo;
        /// <summary>
        /// Only one of `_cmbSuppliers` and `_cmbCustomers` is ever created, chosen by `_cycleType`
        /// in `CreateFastTabFilter`.
        /// </summary>
        private ComboBox _cmbPaymentMethods, _cmbSuppliers, _cmbCustomers;
        private CheckBox _chkConfirmed, _chkClosed;

        /// <summary>
        /// Shared by the providers, the delete and summary calls, and passed on to the wizard
        /// windows opened for add and edit.
        /// </summary>
        private Service _service;

        private VirtualRepeater<PaymentsModel> _virtualNavigator;
        /// <summary>
        /// Feeds `_virtualNavigator`; it pulls its filter through the `GetFilter` delegate rather
        /// than holding a fixed filter object.
        /// </summary>
        private PaymentsProvider _provider;

        private CR_ClientManagerService.ClientManagerService _client;

        /// <summary>
        /// Active shows customers and Passive shows suppliers, both in the filter tab and in the
        /// grid column.
        /// </summary>
        private CycleType _cycleType;

        public Payments(string namePage, CR_ClientManagerService.ClientManagerService client, CycleType cycleType, string title, System.Drawing.Bitmap logo)
            : base(title, logo, namePage, UtilityModules.CanAdd, UtilityModules.CanDelete, true)
        {
            InitializeComponent();

            _client = client;
            // `_service` must exist before the provider below is built, because the provider is
            // handed this instance.
            _service =  new Service(_client);

            _cycleType = cycleType;

            // Passing the method group instead of a filter means later changes to the filter
            // controls reach the provider without rebuilding it.
            _provider = new PaymentsProvider(_service, GetFilter);
        }

        protected override void AfterLoad(object sender, EventArgs e)
        {
            base.AfterLoad(sender, e);
        }

        #region Create Objects

        protected override void CreateButton(WrapPanel wrapPanel)
        {
            _btnSearch = CiD.AddButton(wrapPanel, Labels.Search, Labels.Search_Img, ButtonDictionary.CUSTOM, ImageDictionary.CUSTOM, LabelDictionary.FastTab_ControlItem);
            _btnSearch.Click += btnSearchClick;
            // As the default button, Search is triggered by the Enter key on the page.
            _btnSearch.IsDefault = true;

            _btnClear = CiD.AddButton(wrapPanel, Labels.Clear, Labels.Clear_Img, ButtonDictionary.CUSTOM, ImageDictionary.CUSTOM, LabelDictionary.FastTab_ControlItem);
            _btnClear.Click += btnClearClick;

            _btnAdd = CiD.AddButton(wrapPanel, Labels.Add, Labels.Add_Img, ButtonDictionary.CUSTOM, ImageDictionary.CUSTOM, LabelDictionary.FastTab_ControlItem);
            _btnAdd.Click += btnAddClick;

            _btnDeleteTop = CiD.AddButton(wrapPanel, Labels.Delete, Labels.Delete_Img, ButtonDictionary.CUSTOM, ImageDictionary.CUSTOM, LabelDictionary.FastTab_ControlItem);
            _btnDeleteTop.Click += btnDeleteTopClick;

            _btnExport = CiD.AddButton(wrapPanel, Labels.Export, Labels.Export_Img, ButtonDictionary.CUSTOM, ImageDictionary.CUSTOM, LabelDictionary.FastTab_ControlItem);
            _btnExport.Click += btnExportClick;

        }

        protected override void CreateFastTabFilter(WrapPanel wrapPanel)
        {
      

            _txtPaymentCode = CiD.AddTextBox(wrapPanel, Labels.PaymentCode, TextBoxDictionary.CUSTOM, LabelDictionary.FastTab_ControlItem);

            
            _cmbPaymentMethods = CiD.AddComboBox(wrapPanel, Labels.PaymentMethods, LabelDictionary.FastTab_ControlItem, ComboboxDictionary.CUSTOM);
           
            // The payment method list is fetched synchronously from the service while the filter
            // tab is built, so a slow call delays page creation.
            CiD.AddSource(_cmbPaymentMethods, _service.GetPaymentMethods(new PaymentMethodsFilter(false, false)), "ID", "PaymentMethods");


            // Only Active and Passive get a party combo; any other cycle type gets neither, and
            // both fields stay null.
            if (_cycleType == CycleType.Active)
            {
                // The customer provider asks `getFilterCustomers` for its filter, which reads this
                // same combo once it has been assigned.
                _cmbCustomers = CiD.AddVirtualComboBox<CustomerModel>(wrapPanel, Labels.Customer, new CustomersProvider(_service, getFilterCustomers), 20, "Customer", "ID", LabelDictionary.FastTab_ControlItem, ComboboxDictionary.CUSTOM);
            }
            else if (_cycleType == CycleType.Passive)
            {
                _cmbSuppliers = CiD.AddVirtualComboBox<SupplierModel>(wrapPanel, Labels.Supplier, new SuppliersProvider(_service, getFilterSuppliers), 20, "Society", "ID", LabelDictionary.FastTab_ControlItem, ComboboxDictionary.CUSTOM);
            }

            _dtpDateFrom = CiD.AddDatePicker(wrapPanel, Labels.DateFrom, LabelDictionary.FastTab_ControlItem, DatePickerDictionary.CUSTOM);
            _dtpDateTo = CiD.AddDatePicker(wrapPanel, Labels.DateTo, LabelDictionary.FastTab_ControlItem, DatePickerDictionary.CUSTOM);

            _chkConfirmed = CiD.AddCheckBox(wrapPanel, Labels.Confirmed, LabelDictionary.FastTab_ControlItem, CheckBoxDictionary.CUSTOM);
            // Three-state boxes start at null; `GetFilter` copies `IsChecked` as is, so null, true
            // and false all reach `PaymentsFilter.Confirmed`.
            _chkConfirmed.IsThreeState = true;
            _chkConfirmed.IsChecked = null;

            _chkClosed = CiD.AddCheckBox(wrapPanel, Labels.Closed, LabelDictionary.FastTab_ControlItem, CheckBoxDictionary.CUSTOM);
            _chkClosed.IsThreeState = true;
            _chkClosed.IsChecked = null;
        }

        protected override void CreateVirtualNavigator()
        {
            // The repeater calls back `InitColumnsBinding` to build its grid columns, and takes
            // its rows from `_provider`.
            _virtualNavigator = new VirtualRepeater<PaymentsModel>(_provider, InitColumnsBinding);

            DetailBlock.Children.Add(_virtualNavigator);
        }

        #endregion

        #region Init columns binding
        protected override void InitColumnsBinding(DataGridCustom gridView)
        {
            MessageDictonaryManager messageDictonaryManager = MessageDictonaryManager.Instance();




            // Selection column bound to `Selected`; `btnDeleteTopClick` later collects the checked
            // rows through `GetSelectedRow`.
            gridView.Columns.Add(new DataGridCheckBoxColumnCustom("Selected", "", new DataGridLength(30, DataGridLengthUnitType.Pixel), false, true ,gridView, base.SelectorHandler));



            //Codice
            gridView.Columns.Add(new DataGridColumnTxt("PaymentCode", Labels.PaymentCode, new DataGridLength(1, DataGridLengthUnitType.Star), true, LR_StringFormat.YearMonthDay, System.Windows.Data.BindingMode.TwoWay, System.Windows.Data.UpdateSourceTrigger.PropertyChanged));

            //Data
            gridView.Columns.Add(new DataGridColumnTxt("PaymentDate", Labels.Date, new DataGridLength(1, DataGridLengthUnitType.Star), true, "", System.Windows.Data.BindingMode.TwoWay, System.Windows.Data.UpdateSourceTrigger.PropertyChanged));

            //Metodo di pagamento
            gridView.Columns.Add(new DataGridColumnTxt("PaymentMethod", Labels.PaymentMethods, new DataGridLength(2, DataGridLengthUnitType.Star), true, "", System.Windows.Data.BindingMode.TwoWay, System.Windows.Data.UpdateSourceTrigger.PropertyChanged));

            //Cliente
            if (_cycleType == CycleType.Active)
            {
                gridView.Columns.Add(new DataGridColumnTxt("Customer", Labels.Customer, new DataGridLength(2, DataGridLengthUnitType.Star), true, "", System.Windows.Data.BindingMode.TwoWay, System.Windows.Data.UpdateSourceTrigger.PropertyChanged));
            }
            else
            {
                // Any cycle type other than Active gets the Supplier column, while the filter tab
                // creates the supplier combo only for Passive.
                gridView.Columns.Add(new DataGridColumnTxt("Supplier", Labels.Supplier, new DataGridLength(2, DataGridLengthUnitType.Star), true, "", System.Windows.Data.BindingMode.TwoWay, System.Windows.Data.UpdateSourceTrigger.PropertyChanged));
            }
            
            //Total
            gridView.Columns.Add(new DataGridColumnTxt("Total", Labels.Total, new DataGridLength(1, DataGridLengthUnitType.Star), true, LR_StringFormat.CurrencyDateGridColumn, System.Windows.Data.BindingMode.TwoWay, System.Windows.Data.UpdateSourceTrigger.PropertyChanged));

            //Info
            gridView.Columns.Add(new DataGridColumnTxt("Info", Labels.Info, new DataGridLength(1, DataGridLengthUnitType.Star), true, LR_StringFormat.CurrencyDateGridColumn, System.Windows.Data.BindingMode.TwoWay, System.Windows.Data.UpdateSourceTrigger.PropertyChanged));


            //Confermata
            gridView.Columns.Add(new DataGridCheckBoxColumnCustom("Confirmed", Labels.Confirmed, new DataGridLength(.8, DataGridLengthUnitType.Star), true, false, gridView));

            //Chiusa
            gridView.Columns.Add(new DataGridCheckBoxColumnCustom("Closed", Labels.Closed, new DataGridLength(.8, DataGridLengthUnitType.Star), true, false, gridView));


            //Modifica riga
            _btnEditRow = new DataGridColumnButtonCustom(Labels.Edit_Img, new DataGridLength(50, DataGridLengthUnitType.Pixel), ButtonDictionary.EditRow_DataGrid, false);
            // The edit button acts on the repeater's `CurrentItem` rather than on a row passed in
            // with the event.
            gridView.Columns.Add(_btnEditRow);
            _btnEditRow.OnClick += btnEditRow;

            //Elimina riga
            _btnDeleteRow = new DataGridColumnButtonCustom(Labels.Delete_Img, new DataGridLength(50, DataGridLengthUnitType.Pixel), ButtonDictionary.EditRow_DataGrid, false);
            // The per-row delete button also works on `CurrentItem`.
            gridView.Columns.Add(_btnDeleteRow);
            _btnDeleteRow.OnClick += btnDeleteRow;


            Common.GlobalProperties.GlobalProperty gp = Common.GlobalProperties.GlobalProperty.Instance();

            // Colours each row as it loads, following the confirmation and closure flags. An
            // unconfirmed row gets `LineNotConfirm` whatever its `Closed` value; for example,
            // Confirmed=false with Closed=true is still `LineNotConfirm`. A confirmed, open row
            // gets `LineConfirmNotClose`, and a confirmed, closed row gets
            // `LineConfirmedAndClose`.
            gridView.LoadingRow += (sender, e) =>
            {

                if (e.Row.Item is PaymentsModel li)
                {
                    if (!li.Confirmed)
                    {
                        e.Row.Background = gp.LineNotConfirm;
                    }
                    else
                    {
                        if (!li.Closed)
                        {
                            e.Row.Background = gp.LineConfirmNotClose;
                        }
                        else if (li.Closed && li.Confirmed)
                        {
                            e.Row.Background = gp.LineConfirmedAndClose;
                        }
                    }
                }
            };


        }
        #endregion

        /// <summary>
        /// Uses `BeginInvoke` so it can be called from any thread. The change is only queued, so
        /// the buttons may not yet be toggled when the method returns. Add and the top delete
        /// button are not touched.
        /// </summary>
        protected override void ButtonEnable(bool enable)
        {
            Dispatcher.BeginInvoke(new Action(delegate
            {
                _btnSearch.IsEnabled = enable;
                _btnClear.IsEnabled = enable;
                _btnExport.IsEnabled = enable;

            }));
        }

        /// <summary>
        /// Resets every filter control to its starting state. The from-date is set to the value
        /// returned by `GetFirstOfTheYears`, and the to-date is left open.
        /// </summary>
        protected override void ClearFieldFilter()
        {          

            _txtPaymentCode.Text = null;
            _cmbPaymentMethods.SelectedItem = null;

            _chkConfirmed.IsChecked = null;
            _chkClosed.IsChecked = null;

            _dtpDateFrom.SelectedDate = StandardHelper.Helper.DateTimeHelper.GetFirstOfTheYears();
            _dtpDateTo.SelectedDate = null;


            // Null checks are needed because only one of the two party combos exists for a given
            // cycle type.
            if (_cmbCustomers != null)
                _cmbCustomers.SelectedItem = null;

            if (_cmbSuppliers != null)
                _cmbSuppliers.SelectedItem = null;

            // The null-conditional call covers a clear made before the navigator has been created.
            _virtualNavigator?.Clear();
        }

        /// <summary>
        /// Builds the filter through the synchronous `Dispatcher.Invoke`, so it can be called from
        /// background threads, such as the provider or the summary task, and still read the
        /// controls on the UI thread.
        /// </summary>
        protected override GenericFilter GetFilter()
        {
            return Dispatcher.Invoke( 

                                new Func<PaymentsFilter>(() =>
                                {
                                    // `_cycleType` and three false flags go to the constructor. An
                                    // empty selection yields a null ID; for example, with no
                                    // supplier picked, `SupplierId` is null.
                                    return new PaymentsFilter( _cycleType,false, false, false)
                                    {                                                                               
                                        PaymentCode = _txtPaymentCode.Text,

                                        SupplierId = (_cmbSuppliers?.SelectedItem as SupplierModel)?.ID,

                                        CustomerId = (_cmbCustomers?.SelectedItem as CustomerModel)?.ID,
                                        PaymentMethodId = (_cmbPaymentMethods?.SelectedItem as PaymentMethodsModel)?.ID,

                                        Confirmed = _chkConfirmed.IsChecked,
                                        Closed = _chkClosed.IsChecked,

                                        FromDate = _dtpDateFrom.SelectedDate,
                                        ToDate = _dtpDateTo.SelectedDate
                                    };
                                })
            );
        }

        /// <summary>
        /// Disables the buttons, reloads the grid and starts the summary load. The `finally` block
        /// re-enables the buttons even if the refresh throws.
        /// </summary>
        protected override void Search()
        {
            try
            {
                ButtonEnable(false);

                _virtualNavigator.Refresh();

                // `loadSummary` returns once its background task is started, so exceptions inside
                // that task are not caught by this `catch`.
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

        protected override object GetVirtualNavigator()
        {
            return _virtualNavigator;
        }

        protected override WrapPanel CreateSummary()
        {
            // Keeps the panel returned by the base so `loadSummary` can clear and refill it.
            _wrapSummary = base.CreateSummary();
            return _wrapSummary;
        }

        /// <summary>
        /// Clears the summary panel on the UI thread, then runs the totals request on a background
        /// task and adds the label pairs back through the `Dispatcher`.
        /// </summary>
        private void loadSummary()
        {
            Dispatcher?.Invoke(new Action(delegate
            {

                _wrapSummary.Children.Clear();

            }));

            Task.Run(() =>
            {


                // `GetFilter` marshals to the UI thread here, so the summary uses the same filter
                // values as the grid refresh.
                Common.Service.ServiceModel.PaymentMethod.GetSummaryPaymentsResponse res = _service.GetSummaryPayments(GetFilter() as PaymentsFilter);


                // If the service reports failure, the panel stays empty, because it was already
                // cleared above.
                if (res.Result)
                {
                    Dispatcher?.Invoke(new Action(delegate
                    {

                        // The count uses format "0", so 12.0 shows as "12". The amounts use "0.00
                        // €", so 1234.5 shows as "1234.50 €", with the current culture's decimal
                        // separator.
                        CiD.AddDoubleLabelBaseStyle(_wrapSummary, Labels.TotalPayments, res.TotalPayments.ToString("0"), LabelDictionary.SummaryTotale, LabelDictionary.SummaryValoriTotali);
                        CiD.AddDoubleLabelBaseStyle(_wrapSummary, Labels.TotalOpenPayment, res.TotalOpenPayment.ToString("0.00 €"), LabelDictionary.SummaryTotale, LabelDictionary.SummaryValoriTotali);

                        CiD.AddDoubleLabelBaseStyle(_wrapSummary, Labels.TotalClosedPayment, res.TotalClosedPayment.ToString("0.00 €"), LabelDictionary.SummaryTotale, LabelDictionary.SummaryValoriTotali);
                        CiD.AddDoubleLabelBaseStyle(_wrapSummary, Labels.Total, res.Total.ToString("0.00 €"), LabelDictionary.SummaryTotale, LabelDictionary.SummaryValoriTotali);

                    }));

                }
                
            });
        }

        #region Utilities
        /// <summary>
        /// Asks for confirmation for one row before looking at `CurrentItem`, so the prompt appears
        /// even when no row is current.
        /// </summary>
        private void btnDeleteRow(object sender, RoutedEventArgs e)
        {
            if (!PopUp.ShowConfirmDelete(1))
                return;

            PaymentsModel model = _virtualNavigator.CurrentItem as PaymentsModel;

            if (model != null)
            {
                // After a successful delete only the grid is refreshed, on a background task; the
                // summary is not reloaded here, unlike the top delete.
                if (_service.DeletePayments(model))
                {
                    Task.Run(() =>
                    {
                        _virtualNavigator.Refresh();
                    });
                }
                else
                {
                    PopUp popUp = new PopUp(TypePopUp.Error, Labels.DeleteError, this, TextBlockDictionary.CUSTOM, LabelDictionary.DataGrid_NoDataMessage, WindowsDictionary.DELETE_ERROR);
                    popUp.ShowEx();
                }
            }
        }

        /// <summary>
        /// Opens the wizard on a fresh copy of the current payment, reloaded from the service by
        /// its ID.
        /// </summary>
        private void btnEditRow(object sender, RoutedEventArgs e)
        {

            PaymentsModel model = _virtualNavigator.CurrentItem as PaymentsModel;

            if (model == null)
                return;

            // Replaces the grid's copy with the stored record; a null result skips opening the
            // wizard.
            model =  _service.GetPayment(model.ID).PaymentsModel;

            if (model != null)
            {             
                // The interpolated key for ID 42 is "model42", which gives each edited payment its
                // own window key.
                base.ShowWindows(typeof(Client.Modules._Payment.Wizard.Wizard_Payment), $"{"model"}{model.ID}", _cycleType, model, Labels.EditPayment, Common.Helper.Extention.ByteArrayExtender.ToBitmap(Labels.Payments_Img) , _client,  _service);
            }

        }

        private void btnExportClick(object sender, RoutedEventArgs e)
        {
            Export<PaymentsModel>(_virtualNavigator);
        }

        private void btnDeleteTopClick(object sender, RoutedEventArgs e)
        {
            // Collects the rows whose selection column is checked, cast to `PaymentsModel`.
            List<PaymentsModel> selected = _virtualNavigator.GetSelectedRow(false)
                                                                .Cast<PaymentsModel>()
                                                                .ToList();

            // The prompt shows the count even when it is zero; with nothing selected, the check
            // below skips the delete.
            if (!PopUp.ShowConfirmDelete(selected.Count))
                return;

            if (selected.Count > 0)
            {
                if (_service.DeletePayments(selected.ToArray()))
                {
                    // A successful bulk delete runs a full `Search`, which reloads both the grid
                    // and the summary totals.
                    Search();
                }
                else
                {
                    PopUp popUp = new PopUp(TypePopUp.Error, Labels.DeleteError, this, TextBlockDictionary.CUSTOM, LabelDictionary.DataGrid_NoDataMessage, WindowsDictionary.DELETE_ERROR);
                    popUp.ShowEx();
                }
            }
        }

        private void btnAddClick(object sender, RoutedEventArgs e)
        {
            // Add always uses the key "Wizard_Payment0" and a new model created for the current
            // cycle type.
            base.ShowWindows(typeof(Client.Modules._Payment.Wizard.Wizard_Payment), $"{"Wizard_Payment"}{0}",_cycleType, new PaymentsModel(_cycleType), Labels.AddPayment, Common.Helper.Extention.ByteArrayExtender.ToBitmap(Labels.Payments_Img), _client,  _service);
        }

        private void btnClearClick(object sender, RoutedEventArgs e)
        {
            // `ButtonEnable` queues its changes through `BeginInvoke`, so the disable and
            // re-enable both run after the clear has finished.
            ButtonEnable(false);

            ClearFieldFilter();

            ButtonEnable(true);
        }

        private void btnSearchClick(object sender, RoutedEventArgs e)
        {
            Search();
        }

        #endregion


        #region ComboBox Customer and Supplier filter

        /// <summary>
        /// Filter for the customer combo's provider. The ID comes from `SelectedValue`, which is
        /// the ID property set as the value path.
        /// </summary>
        private CustomersFilter getFilterCustomers()
        {
            CustomersFilter filter = new CustomersFilter("", null, false, false);

            // The null check covers calls made before the combo field is assigned, and cycles
            // where it is never created.
            if (_cmbCustomers != null)
                filter.ID = _cmbCustomers.SelectedValue.ToIntOrNull();


            return filter;
        }

        /// <summary>
        /// Same pattern as the customer filter, applied to the supplier combo.
        /// </summary>
        private SuppliersFilter getFilterSuppliers()
        {
            SuppliersFilter filter = new SuppliersFilter("", null, false, false);


            if (_cmbSuppliers != null)
                filter.ID = _cmbSuppliers.SelectedValue.ToIntOrNull();

            return filter;
        }


        #endregion

        #region Dispose  & Finalize

        /// <summary>
        /// Disposes the repeater and drops the references to it and to the provider.
        /// `_virtualNavigator` is null afterwards, so later clears skip it through their
        /// null-conditional call.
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
        #endregion
    }
}
