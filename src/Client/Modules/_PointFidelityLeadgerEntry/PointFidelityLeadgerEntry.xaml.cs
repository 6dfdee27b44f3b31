/*
 * Shows a filterable, paged grid of point-fidelity ledger entries, with totals in a summary panel,
 * and opens the linked sell, packing-slip or invoice document from a row. The constructor creates
 * one Service, shared by the entry provider, the warehouse and customer combo providers and the
 * document wizards. Every query is built by GetFilter from the filter controls. GetFilter reads
 * them through Dispatcher.Invoke, so the background summary task can call it too. Search refreshes
 * the virtual repeater, then starts loadSummary. loadSummary clears the summary panel at once and
 * fills it again when the service answers.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;
using Common.Model;
using Common.Model.Filter;
using CR_ClientManagerService;
using Common;
using Common.Helper;
using Common.Service.ServiceModel;
using Common.Service.ServiceModel.Shared;
using Common.GlobalProperties;
using Common.BindingConverter;
using Common.Helper.Extention;
using NerpLabels._Labels;
using System.Data.SqlTypes;
using VisualApplicationFramework;
using Client.Services;
using VisualApplicationFramework.Controls.CustomControl;
using VisualApplicationFramework.Controls.Virtualization;
using Common.MessageDictionary;
using SolteRel.Utility;
using Common.Model.Internal;
using Common.Enum;
using Client.ObjectProviders;
using TextBox = System.Windows.Controls.TextBox;
using ComboBox = System.Windows.Controls.ComboBox;
using CheckBox = System.Windows.Controls.CheckBox;
using DatePicker = System.Windows.Controls.DatePicker;
using Image = System.Windows.Controls.Image;
using Label = System.Windows.Controls.Label;
using TabItem = System.Windows.Controls.TabItem;
using DataGrid = System.Windows.Controls.DataGrid;
using MessageBox = System.Windows.MessageBox;
using Client.Modules._Documents.Wizard;
using VisualApplicationFramework.Controls.CustomControl.CustomDateColums;
using Common.Enum;
using _Labels = NerpLabels._Labels.Labels;
using StringFormat = Common.StringFormat.LR_StringFormat;

namespace Client.Modules._PointFidelityLeadgerEntry
{
    /// <summary>
    /// Interaction logic for PointFidelityLeadgerEntry.xaml
    /// </summary>
    public partial class PointFidelityLeadgerEntry : PageAncestralNavigator
    {
        /// <summary>
        /// Filter controls built in CreateFastTabFilter and read only through GetFilter,
        /// getFilterWarehouse, getFilterCustomers and ClearFieldFilter.
        /// </summary>
        TextBox _txtDocumentCode;
        ComboBox _cmbWarehouse;
        ComboBox _cmbCustomers;
        ComboBox _cmbPointEntryType;
        CheckBox _chkProcessed;

        DatePicker _dtpDateFrom;
        DatePicker _dtpDateTo;

        /// <summary>
        /// Wraps _client and is shared with every provider on the page and with the wizard windows
        /// opened by the zoom button.
        /// </summary>
        Service _service;
        VirtualRepeater<PointFidelityLeadgerEntryModel> _virtualNavigator;
        PointFidelityLeadgerEntryProvider _provider;

        /// <summary>
        /// Kept so it can be handed on to the document wizards, which receive both the client and
        /// the shared service.
        /// </summary>
        CR_ClientManagerService.ClientManagerService _client;

        /// <summary>
        /// Zoom column button. It acts on the repeater's current item, not on the row whose button
        /// was pressed.
        /// </summary>
        DataGridColumnButtonCustom _btnGoItem;

        /// <summary>
        /// _service must be created before _provider, because the provider is built around it.
        /// </summary>
        public PointFidelityLeadgerEntry(string namePage, CR_ClientManagerService.ClientManagerService client) : base(_Labels.PointFidelityLedgerEntry, _Labels.PointFidelityLedgerEntry_Img, namePage, UtilityModules.CanAdd, UtilityModules.CanDelete, true)
        {
            InitializeComponent();

            _client = client;

            _service = new Service(_client);
            // GetFilter is passed as a delegate rather than a filter object, so each fetch reads
            // the controls as they are at that moment.
            _provider = new PointFidelityLeadgerEntryProvider(_service, GetFilter);
           
        }

        protected override void AfterLoad(Object sender, EventArgs e)
        {
            base.AfterLoad(sender, e);
        }

        protected override void CreateButton(WrapPanel wrapPanel)
        {
            _btnSearch = CiD.AddButton(wrapPanel, _Labels.Search, _Labels.Search_Img, ButtonDictionary.Orange300, ImageDictionary.Size30, LabelDictionary.Label30);
            _btnSearch.Click += btnSearchClick;
            // IsDefault makes the Enter key fire the search button while the page has focus.
            _btnSearch.IsDefault = true;

            _btnClear = CiD.AddButton(wrapPanel, _Labels.Clear, _Labels.Clear_Img, ButtonDictionary.Orange300, ImageDictionary.Size30, LabelDictionary.Label30);
            _btnClear.Click += btnClearClick;

            _btnExport = CiD.AddButton(wrapPanel, _Labels.Export, _Labels.Export_Img, ButtonDictionary.Orange300, ImageDictionary.Size30, LabelDictionary.Label30);
            _btnExport.Click += btnExportClick;
        }




        protected override void CreateFastTabFilter(WrapPanel wrapPanel)
        {
            _txtDocumentCode = CiD.AddTextBox(wrapPanel, _Labels.DocumentCode, TextBoxDictionary.Default, LabelDictionary.Label200);

            // The combo's provider takes getFilterWarehouse, which is called back with the combo's
            // current selection. That callback guards against _cmbWarehouse still being null while
            // this very statement runs.
            _cmbWarehouse = CiD.AddVirtualComboBox(wrapPanel, _Labels.Warehouse, new WarehousesProvider(_service, getFilterWarehouse), 20, "Warehouse", "ID", LabelDictionary.Label200, ComboboxDictionary.Default);

            _cmbCustomers = CiD.AddVirtualComboBox(wrapPanel, _Labels.Customer, new CustomersProvider(_service, getFilterCustomers), 20, "Customer", "ID", LabelDictionary.Label200, ComboboxDictionary.Default);


            _cmbPointEntryType = CiD.AddComboBox(wrapPanel, _Labels.PointEntryType, LabelDictionary.Label200, ComboboxDictionary.Default);
            CiD.AddSourceEnum(_cmbPointEntryType, typeof(PointEntryType));


            _chkProcessed = CiD.AddCheckBox(wrapPanel, _Labels.Processed, LabelDictionary.Label200, CheckBoxDictionary.Default);
            // Three-state, so Processed in the filter can be true, false or null. Null is the
            // starting state and is also what ClearFieldFilter restores.
            _chkProcessed.IsThreeState = true;
            _chkProcessed.IsChecked = null;

            _dtpDateFrom = CiD.AddDatePicker(wrapPanel, _Labels.DateFrom, LabelDictionary.Label200, DatePickerDictionary.Default);
            _dtpDateTo = CiD.AddDatePicker(wrapPanel, _Labels.DateTo, LabelDictionary.Label200, DatePickerDictionary.Default);          
        }

        protected override void CreateVirtualNavigator()
        {
            // Search is handed to the repeater as a callback alongside the provider and the column
            // setup.
            _virtualNavigator = new VirtualRepeater<PointFidelityLeadgerEntryModel>(_provider, InitColumnsBinding, 100, true, Search);
            this.DetailBlock.Children.Add(_virtualNavigator);
        }

        protected override void InitColumnsBinding(DataGridCustom gridView)
        {


            MessageDictonaryManager.Instance();

            // Selection column bound to Selected; SelectorHandler receives its changes.
            gridView.Columns.Add(new DataGridCheckBoxColumnCustom("Selected", "", new DataGridLength(30, DataGridLengthUnitType.Pixel), false, true, gridView, SelectorHandler));
            gridView.Columns.Add(new DataGridColumnTxt("EntryDate", _Labels.EntryDate, new DataGridLength(1, DataGridLengthUnitType.Star), true, StringFormat.YearMonthDay));
            KeyValue[] source = CiD.GetSourceEnum(typeof(PointEntryType));
            // TwoWay with UpdateSourceTrigger.PropertyChanged, so a change in the combo cell is
            // written to the row model as soon as it is made. BindConvKeyValueCmb maps between the
            // enum value and the key/value source.
            gridView.Columns.Add(new DataGridComboBoxColumnCustom("PointEntryType", _Labels.PointEntryType, source, "Display", "Value", new DataGridLength(1, DataGridLengthUnitType.Star), false, new BindConvKeyValueCmb(typeof(PointEntryType)), BindingMode.TwoWay, 0, UpdateSourceTrigger.PropertyChanged));

            gridView.Columns.Add(new DataGridColumnTxt("Warehouse", _Labels.Warehouse, new DataGridLength(1, DataGridLengthUnitType.Star), true));
            // BindConvEnumToText turns the DocumentType enum stored on the row into display text.
            gridView.Columns.Add(new DataGridColumnTxt("DocumentType", _Labels.DocumentType, new DataGridLength(1, DataGridLengthUnitType.Star), true, converter: new BindConvEnumToText(typeof(DocumentType))));

            gridView.Columns.Add(new DataGridColumnTxt("DocumentCode", _Labels.DocumentCode, new DataGridLength(1, DataGridLengthUnitType.Star), true));
            gridView.Columns.Add(new DataGridColumnTxt("Customer", _Labels.Customer, new DataGridLength(1, DataGridLengthUnitType.Star), true));
            gridView.Columns.Add(new DataGridColumnTxt("Quantity", _Labels.Quantity, new DataGridLength(1, DataGridLengthUnitType.Star), true, StringFormat.NumericInt));

            gridView.Columns.Add(new DataGridCheckBoxColumnCustom("Processed", _Labels.Processed, new DataGridLength(90, DataGridLengthUnitType.Pixel), true, false, gridView));
            _btnGoItem = new DataGridColumnButtonCustom(_Labels.Zoom_Img, new DataGridLength(50, DataGridLengthUnitType.Pixel), ButtonDictionary.OrangeFluent200, false, "");



            gridView.Columns.Add(_btnGoItem);
            _btnGoItem.OnClick += _btnGoItem_OnClick;
            GlobalProperty gp = GlobalProperty.Instance();
            // Rows can be recycled by the grid, so the background is set in both branches.
            // Otherwise a reused row would keep the colour of the item it showed before. Only rows
            // whose Processed equals false get the highlight; every other row is reset to white.
            gridView.LoadingRow += (sender, e) =>
            {

                if (!(e.Row.Item is PointFidelityLeadgerEntryModel row))
                    return;
                if (row.Processed == false)
                    e.Row.Background = gp.LineConfirmNotClose;
                else
                    e.Row.Background = Brushes.White;
            };
        }

        /// <summary>
        /// Dispatcher.Invoke lets this run from the loadSummary background task: the controls are
        /// read on the UI thread and the built filter is returned to the caller. On the UI thread
        /// itself the delegate runs directly.
        /// </summary>
        protected override GenericFilter GetFilter()
        {



            return Dispatcher.Invoke(() => {

                var filter = new PointFidelityLeadgerEntryFilter(false, false)
                {
                    DocumentCode = _txtDocumentCode.Text,
                    WarehouseId = (_cmbWarehouse.SelectedItem as WarehouseModel)?.ID,
                    CustomerId = (_cmbCustomers.SelectedItem as CustomerModel)?.ID,
                    PointEntryType = (PointEntryType?)_cmbPointEntryType.SelectedValue?.ToInt().ToEnum<PointEntryType>(),
                    Processed = _chkProcessed.IsChecked,
                    FromDatetime = _dtpDateFrom.SelectedDate,
                    ToDatetime = _dtpDateTo.SelectedDate
                };
                return filter;
            });
        }

        protected override void Search()
        {
            try
            {

                // Buttons are disabled during the refresh and re-enabled afterwards. ButtonEnable
                // posts with BeginInvoke, so both changes are queued in order on the UI thread. If
                // Refresh throws, the catch below logs and the finally enables the buttons again.
                ButtonEnable(false);
                _virtualNavigator.Refresh();
                // loadSummary only clears the panel and starts a task. The finally below can
                // therefore re-enable the buttons before the summary figures arrive.
                loadSummary();


            }
            catch (Exception exx)
            {
                Logger.Error(exx);
            }
            finally
            {
                ButtonEnable(true);
            }
        }

        /// <summary>
        /// The posted lambda touches only the three buttons created in CreateButton. Because it is
        /// posted, a caller on any thread returns without waiting for the change.
        /// </summary>
        protected override void ButtonEnable(Boolean enable)
        {
            this.Dispatcher.BeginInvoke((Action)(() =>
            {

                _btnSearch.IsEnabled = enable;
                _btnClear.IsEnabled = enable;
                _btnExport.IsEnabled = enable;


            }));
        }

        protected override void ClearFieldFilter()
        {

            _txtDocumentCode.Text = null;

            // Both Text and SelectedItem are cleared, so GetFilter's SelectedItem cast yields a
            // null ID and the box shows nothing.
            _cmbWarehouse.Text = null;
            _cmbWarehouse.SelectedItem = null;

            _cmbCustomers.Text = null;
            _cmbCustomers.SelectedItem = null;

            _cmbPointEntryType.Text = null;
            _cmbPointEntryType.SelectedItem = null;
            
            _chkProcessed.IsChecked = null;

            // DateFrom is reset to the value from GetFirstOfTheYears rather than to null, so a
            // cleared filter still has a lower date bound while DateTo stays open.
            _dtpDateFrom.SelectedDate = StandardHelper.Helper.DateTimeHelper.GetFirstOfTheYears();
            _dtpDateTo.SelectedDate = null;

            // Null-conditional because the repeater is set to null in OnDispose.
            _virtualNavigator?.Clear();

        }

        protected override Object GetVirtualNavigator()
        {
            return _virtualNavigator;
        }

        protected override WrapPanel CreateSummary()
        {
            // The panel is kept in _wrapSummary so loadSummary can clear and refill it later.
            _wrapSummary = base.CreateSummary();
            return _wrapSummary;
        }
      
        void loadSummary()
        {
            // Cleared synchronously before the task starts, so old totals disappear at once even
            // if the service call fails or returns Result false. In that case the panel stays
            // empty.
            this.Dispatcher?.Invoke(() => {
                _wrapSummary.Children.Clear();
            });


            // The service call runs off the UI thread. GetFilter marshals back to the UI thread to
            // read the controls, and the labels are added through a second Invoke.
            Task.Run(() => {

                var res = _service.GetSummaryPointFidelityLegerEntry(GetFilter() as PointFidelityLeadgerEntryFilter);
                if (res.Result)
                {
                    this.Dispatcher?.Invoke(() =>
                    {
                      
                        // This local shadows the StringFormat alias inside the lambda. In .NET
                        // custom formats the spaces are literal group separators, so 1234567
                        // renders as "1 234 567".
                        string StringFormat = "# ### ##0";

                        CiD.AddDoubleLabelBaseStyle(_wrapSummary, _Labels.TotalRow, res.TotalPointFidelityLeadgerEntry.ToString(StringFormat), LabelDictionary.LabelSummaryCount, LabelDictionary.LabelSummaryCountValue);
                        CiD.AddDoubleLabelBaseStyle(_wrapSummary, _Labels.TotalSellReversal, res.TotalPoint.ToString(StringFormat), LabelDictionary.LabelSummaryCount, LabelDictionary.LabelSummaryCountValue);
                        CiD.AddDoubleLabelBaseStyle(_wrapSummary, _Labels.TotalPositiveAdjust, res.TotalPositiveAdjust.ToString(StringFormat), LabelDictionary.LabelSummaryCount, LabelDictionary.LabelSummaryCountValue);
                        CiD.AddDoubleLabelBaseStyle(_wrapSummary, _Labels.TotalNegativeAdjust, res.TotalNegativeAdjust.ToString(StringFormat), LabelDictionary.LabelSummaryCount, LabelDictionary.LabelSummaryCountValue);
                        CiD.AddDoubleLabelBaseStyle(_wrapSummary, _Labels.TotalCollected, res.TotalCollected.ToString(StringFormat), LabelDictionary.LabelSummaryCount, LabelDictionary.LabelSummaryCountValue);
                        CiD.AddDoubleLabelBaseStyle(_wrapSummary, _Labels.TotalConsuming, res.TotalConsuming.ToString(StringFormat), LabelDictionary.LabelSummaryCount, LabelDictionary.LabelSummaryCountValue);
                        CiD.AddDoubleLabelBaseStyle(_wrapSummary, _Labels.TotalExpired, res.TotalExpired.ToString(StringFormat), LabelDictionary.LabelSummaryCount, LabelDictionary.LabelSummaryCountValue);
                        CiD.AddDoubleLabelBaseStyle(_wrapSummary, _Labels.TotalRemains, res.TotalRemains.ToString(StringFormat), LabelDictionary.LabelSummaryCount, LabelDictionary.LabelSummaryCountValue);


                    });
                }

            });




        }

        private void _btnGoItem_OnClick(object sender, RoutedEventArgs e)
        {

            

            // CurrentItem is the repeater's selected row. With no selection the click does
            // nothing.
            if (_virtualNavigator.CurrentItem == null)
                return;


            // Entries without a DocumentId have no document to open.
            if (_virtualNavigator.CurrentItem.DocumentId != null)
            {

                var doc = _service.GetDocument(_virtualNavigator.CurrentItem.DocumentId.Value, true);

                // The window opens only when the service reports success and returns a model.
                if (doc.Result && doc.DocumentModel != null)
                {
                    // Only these three document types open a wizard; any other DocumentType falls
                    // through and nothing happens.
                    switch (_virtualNavigator.CurrentItem.DocumentType)
                    {

                        case DocumentType.SellCashBarrier:
                            // The window name joins the wizard type name and the document ID, e.g.
                            // document 57 gives "Wizard_SellCashBarrier57", so each document gets
                            // a distinct name. The object array is the wizard's argument list:
                            // document model, title, icon, client and service.
                            ShowWindows(typeof(Wizard_SellCashBarrier), $"{nameof(Wizard_SellCashBarrier)}{doc.DocumentModel.ID}", new object[] { (object)doc.DocumentModel, _Labels.SellCashBarrier, _Labels.SellCashBarrier_Img.ToBitmap(), _client, _service });

                            break;
                            
                        case DocumentType.CustPackingSlip:
                            ShowWindows(typeof(Wizard_CustPackingSlip), $"{nameof(Wizard_CustPackingSlip)}{doc.DocumentModel.ID}", new object[] { (object)doc.DocumentModel, _Labels.EditCustPackingSlip, _Labels.CustPackingSlip_Img.ToBitmap(), _client, _service });
                            break;

                        case DocumentType.CustInvoice:
                            ShowWindows(typeof(Wizard_CustInvoice), $"{nameof(Wizard_CustInvoice)}{doc.DocumentModel.ID}", new object[] { (object)doc.DocumentModel, _Labels.EditCustInvoice, _Labels.CustInvoice_Img.ToBitmap(), _client, _service });
                            break;
                    }
                }

            }
        }

        private void btnExportClick(Object sender, RoutedEventArgs e)
        {

            // Exports through the repeater, with rows of type PointFidelityLeadgerEntryModel.
            Export<PointFidelityLeadgerEntryModel>(_virtualNavigator);
        }
        private void btnClearClick(Object sender, RoutedEventArgs e)
        {
            // This handler runs on the UI thread and ButtonEnable posts with BeginInvoke. Both
            // posts therefore run in order after ClearFieldFilter returns, leaving the buttons
            // enabled.
            ButtonEnable(false);

            ClearFieldFilter();

            ButtonEnable(true);
        }
        private void btnSearchClick(Object sender, RoutedEventArgs e)
        {
            Search();
        }

        private WarehouseFilter getFilterWarehouse()
        {
            WarehouseFilter payMethodFilter = new WarehouseFilter(false, false);
            // The null check covers the callback arriving before the combo field is assigned. In
            // that case, and when nothing is selected, ID stays null.
            if (_cmbWarehouse != null)
            {
                payMethodFilter.ID = _cmbWarehouse.SelectedValue.ToIntOrNull();
            }
            return payMethodFilter;
        }

        private CustomersFilter getFilterCustomers()
        {
            CustomersFilter customersFilter = new CustomersFilter("", null, false, false);
            if (_cmbCustomers != null)
            {
                // ToIntOrNull leaves ID null when no customer is selected.
                customersFilter.ID = _cmbCustomers.SelectedValue.ToIntOrNull();
            }
            return customersFilter;
        }

        protected override void OnDispose()
        {
            // Disposes the repeater and drops the page's references to the repeater and the
            // provider.
            _virtualNavigator.Dispose();
            _virtualNavigator = null;
            _provider = null;

        }

        protected override void OnFinalize()
        {
           
        }
    }
}
