/*
 * Shows orders in a virtualized grid that the user can filter, add, edit, delete, export and pass
 * to MargeOrders. The constructor builds one Service over the client, and an OrdersProvider that
 * calls back into GetFilter. GetFilter reads the filter controls through the Dispatcher, so a
 * fetch that runs off the UI thread still sees the current values. Row and toolbar actions call
 * _service, then refresh the grid or open a Wizard_Order window. Each window gets an order, a
 * title, an image, the client and the same service.
 */
using Client.ObjectProviders;
using Client.Services;
using Common;
using Common.Helper;
using Common.Helper.Extention;
using Common.Model;
using Common.Model.Filter;
using Common.Service;
using Common.Service.ServiceHelper;
using Common.Service.ServiceModel;
using Common.Service.ServiceModel.Orders;
using Common.Service.ServiceModel.Suppliers;
using Common.StringFormat;
using CR_ClientManagerService;
using SolteRel.Utility;
using NerpLabels._Labels;
using _Labels = NerpLabels._Labels;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Xceed.Wpf.Toolkit;
using VisualApplicationFramework;
using VisualApplicationFramework.Controls.CustomControl;
using VisualApplicationFramework.Controls.CustomControl.CustomDateColums;
using VisualApplicationFramework.Controls.Virtualization;
using System.Windows.Markup;
using System.Dynamic;
using Common.MessageDictionary;

namespace Client.Modules._Orders
{
    /// <summary>
    /// Interaction logic for Orders.xaml
    /// </summary>
    public partial class Orders : PageAncestralNavigator
    {
        #region Field

        /// <summary>
        /// Filter controls are created in CreateFastTabFilter, not in the constructor, so every
        /// method that touches them first checks for null.
        /// </summary>
        private TextBox _txtOrderCode;

        /// <summary>
        /// Its selected item's ID becomes OrdersFilter.Supplier. Its typed text feeds
        /// GetFilterSupp, which narrows the combo's own list.
        /// </summary>
        private VirtualComboBox<Common.Model.SupplierModel> _cmbSupp;

        /// <summary>
        /// Works like _cmbSupp: the selected item's ID becomes OrdersFilter.Warehouse, and the
        /// typed text feeds GetFilterWarehouse.
        /// </summary>
        private VirtualComboBox<Common.Model.WarehouseModel> _cmbWarehouse;

        /// <summary>
        /// A checked box adds a condition to the filter. Unchecked or indeterminate adds nothing.
        /// </summary>
        private CheckBox _chkSent;

        private CheckBox _chkToSend;

        private CheckBox _chkInError;

        /// <summary>
        /// From/To date pickers come in pairs. Each SelectedDate goes into the filter unchanged, so
        /// a null date leaves that bound open.
        /// </summary>
        private DatePicker _dtpDateOrderFrom;

        private DatePicker _dtpDateSentFrom;

        private DatePicker _dtpDateRecivedExpFrom;
        
        private DatePicker _dtpDateRecivedFrom;

        private DatePicker _dtpDateOrderTo;

        private DatePicker _dtpDateSentTo;

        private DatePicker _dtpDateRecivedExpTo;

        private DatePicker _dtpDateRecivedTo;

        /// <summary>
        /// This one instance is used by every provider, by the delete and MargeOrders calls, and by
        /// each wizard window opened here.
        /// </summary>
        private Client.Services.Service _service;
        /// <summary>
        /// Created in CreateVirtualNavigator and set to null in OnDispose.
        /// </summary>
        private VirtualRepeater<Common.Model.OrderModel> _virtualNavigator;

        /// <summary>
        /// Built with GetFilter as its callback, so every fetch uses whatever the filter controls
        /// hold at that moment.
        /// </summary>
        private Client.ObjectProviders.OrdersProvider _provider;

        private CR_ClientManagerService.ClientManagerService _client;
        /// <summary>
        /// Kept in its own field. Unlike the other toolbar buttons, ButtonEnable never disables it.
        /// </summary>
        private Button _btnMargeObject;
        #endregion

        #region Constructor
        /// <summary>
        /// Passes the module's CanAdd/CanDelete flags to the base page. The service must exist
        /// before the provider, because the provider is built on it.
        /// </summary>
        public Orders(string namePage, CR_ClientManagerService.ClientManagerService client) : base(_Labels.Labels.Orders, _Labels.Labels.Orders_Img, namePage, SolteRel.Utility.UtilityModules.CanAdd, SolteRel.Utility.UtilityModules.CanDelete)
        {
            InitializeComponent();
            _client = client;
            _service = new Client.Services.Service(_client);
            _provider = new Client.ObjectProviders.OrdersProvider(_service, GetFilter);
        }
        #endregion

        #region Method

        /// <summary>
        /// Adds nothing of its own; it only runs the base load step.
        /// </summary>
        protected override void AfterLoad(object sender, EventArgs e)
        {
            base.AfterLoad(sender, e);
        }
        /// <summary>
        /// Creates six toolbar buttons and wires a click handler to each. IsDefault on Search lets
        /// the Enter key start a search.
        /// </summary>
        protected override void CreateButton(WrapPanel wrapPanel)
        {
            this._btnSearch = VisualApplicationFramework.CiD.AddButton(wrapPanel, _Labels.Labels.Search, _Labels.Labels.Search_Img, VisualApplicationFramework.ButtonDictionary.Search, VisualApplicationFramework.ImageDictionary.DefaultPopUp, VisualApplicationFramework.LabelDictionary.DefaultPopUpButton);
            this._btnSearch.Click += this.btnSearchClick;
            this._btnSearch.IsDefault = true;
            this._btnClear = VisualApplicationFramework.CiD.AddButton(wrapPanel, _Labels.Labels.Clear, _Labels.Labels.Clear_Img, VisualApplicationFramework.ButtonDictionary.Search, VisualApplicationFramework.ImageDictionary.DefaultPopUp, VisualApplicationFramework.LabelDictionary.DefaultPopUpButton);
            this._btnClear.Click += this.btnClearClick;

            this._btnAdd = VisualApplicationFramework.CiD.AddButton(wrapPanel, _Labels.Labels.Add, _Labels.Labels.Add_Img, VisualApplicationFramework.ButtonDictionary.Search, VisualApplicationFramework.ImageDictionary.DefaultPopUp, VisualApplicationFramework.LabelDictionary.DefaultPopUpButton);
            this._btnAdd.Click += this.btnAddClick;
            this._btnDeleteTop = VisualApplicationFramework.CiD.AddButton(wrapPanel, _Labels.Labels.Delete, _Labels.Labels.Delete_Img, VisualApplicationFramework.ButtonDictionary.Search, VisualApplicationFramework.ImageDictionary.DefaultPopUp, VisualApplicationFramework.LabelDictionary.DefaultPopUpButton);
            this._btnDeleteTop.Click += this.btnDeleteTopClick;

            this._btnExport = VisualApplicationFramework.CiD.AddButton(wrapPanel, _Labels.Labels.Export, _Labels.Labels.Export_Img, VisualApplicationFramework.ButtonDictionary.Search, VisualApplicationFramework.ImageDictionary.DefaultPopUp, VisualApplicationFramework.LabelDictionary.DefaultPopUpButton);
            this._btnExport.Click += this.btnExportClick;
            this._btnMargeObject = VisualApplicationFramework.CiD.AddButton(wrapPanel, _Labels.Labels.MargeObject, _Labels.Labels.MargeObject_Img, VisualApplicationFramework.ButtonDictionary.Search, VisualApplicationFramework.ImageDictionary.DefaultPopUp, VisualApplicationFramework.LabelDictionary.DefaultPopUpButton);
            this._btnMargeObject.Click += this.btnMargeOrdersClick;
        }
        /// <summary>
        /// Builds the text box, the two lookup combos, the three status checkboxes and four From/To
        /// date pairs. The order of the calls sets the order in the panel.
        /// </summary>
        protected override void CreateFastTabFilter(WrapPanel wrapPanel)
        {
            this._txtOrderCode = VisualApplicationFramework.CiD.AddTextBox(wrapPanel, _Labels.Labels.OrderCode, VisualApplicationFramework.TextBoxDictionary.DefaultTextBox, VisualApplicationFramework.LabelDictionary.AutoGeneratedControl);

            // The provider is created before _cmbSupp is assigned, so its callback GetFilterSupp
            // has to cope with a null combo.
            Client.ObjectProviders.SuppliersProvider suppliersProvider = new Client.ObjectProviders.SuppliersProvider(_service, GetFilterSupp);
            this._cmbSupp = VisualApplicationFramework.CiD.AddVirtualComboBox<Common.Model.SupplierModel>(wrapPanel, _Labels.Labels.Supplier, suppliersProvider, 20, "Society", "ID"
                , VisualApplicationFramework.LabelDictionary.AutoGeneratedControl);

            Client.ObjectProviders.WarehousesProvider warehousesProvider = new Client.ObjectProviders.WarehousesProvider(_service, GetFilterWarehouse);
            this._cmbWarehouse = VisualApplicationFramework.CiD.AddVirtualComboBox<Common.Model.WarehouseModel>(wrapPanel, _Labels.Labels.Warehouse, warehousesProvider, 20, "Warehouse", "ID"
                , VisualApplicationFramework.LabelDictionary.AutoGeneratedControl);       

            this._chkSent = VisualApplicationFramework.CiD.AddCheckBox(wrapPanel, _Labels.Labels.Sent, VisualApplicationFramework.LabelDictionary.AutoGeneratedControl);

            this._chkToSend = VisualApplicationFramework.CiD.AddCheckBox(wrapPanel, _Labels.Labels.ToSend, VisualApplicationFramework.LabelDictionary.AutoGeneratedControl);

            this._chkInError = VisualApplicationFramework.CiD.AddCheckBox(wrapPanel, _Labels.Labels.InError, VisualApplicationFramework.LabelDictionary.AutoGeneratedControl);

            this._dtpDateOrderFrom = VisualApplicationFramework.CiD.AddDatePicker(wrapPanel, _Labels.Labels.DateOrderFrom, VisualApplicationFramework.LabelDictionary.AutoGeneratedControl);

            this._dtpDateOrderTo = VisualApplicationFramework.CiD.AddDatePicker(wrapPanel, _Labels.Labels.DateOrderTo, VisualApplicationFramework.LabelDictionary.AutoGeneratedControl);

            this._dtpDateSentFrom = VisualApplicationFramework.CiD.AddDatePicker(wrapPanel, _Labels.Labels.DateSentFrom, VisualApplicationFramework.LabelDictionary.AutoGeneratedControl);

            this._dtpDateSentTo = VisualApplicationFramework.CiD.AddDatePicker(wrapPanel, _Labels.Labels.DateSentTo, VisualApplicationFramework.LabelDictionary.AutoGeneratedControl);

            this._dtpDateRecivedFrom = VisualApplicationFramework.CiD.AddDatePicker(wrapPanel, _Labels.Labels.DateRecivedFrom, VisualApplicationFramework.LabelDictionary.AutoGeneratedControl);

            this._dtpDateRecivedTo = VisualApplicationFramework.CiD.AddDatePicker(wrapPanel, _Labels.Labels.DateRecivedTo, VisualApplicationFramework.LabelDictionary.AutoGeneratedControl);

            this._dtpDateRecivedExpFrom = VisualApplicationFramework.CiD.AddDatePicker(wrapPanel, _Labels.Labels.DateRecivedExpFrom, VisualApplicationFramework.LabelDictionary.AutoGeneratedControl);

            this._dtpDateRecivedExpTo = VisualApplicationFramework.CiD.AddDatePicker(wrapPanel, _Labels.Labels.DateRecivedExpTo, VisualApplicationFramework.LabelDictionary.AutoGeneratedControl);
        }
        /// <summary>
        /// The repeater gets the provider, the column builder and Search as a callback. It is added
        /// to DetailBlock so it appears on the page.
        /// </summary>
        protected override void CreateVirtualNavigator()
        {
            this._virtualNavigator = new VirtualRepeater<Common.Model.OrderModel>(this._provider, InitColumnsBinding, 100, true, this.Search);
            DetailBlock.Children.Add(this._virtualNavigator);
        }
        /// <summary>
        /// Builds a new SuppliersFilter on each call. Once the combo exists, Society takes the
        /// typed text, so the list follows what the user types. Before that, Society keeps its
        /// constructor value.
        /// </summary>
        private Common.Model.Filter.GenericFilter GetFilterSupp()
        {
            Common.Model.Filter.SuppliersFilter filterSupp = new Common.Model.Filter.SuppliersFilter("", null);
            if (this._cmbSupp != null)
            {
                filterSupp.Society = this._cmbSupp.Text;
            }
            return filterSupp;
        }
        /// <summary>
        /// Same pattern as GetFilterSupp: a new WarehouseFilter whose Warehouse field takes the
        /// combo's current text once the combo exists.
        /// </summary>
        private Common.Model.Filter.GenericFilter GetFilterWarehouse()
        {
            Common.Model.Filter.WarehouseFilter filterWh = new Common.Model.Filter.WarehouseFilter(false, false);
            if (this._cmbWarehouse != null)
            {
                filterWh.Warehouse = this._cmbWarehouse.Text;
            }
            return filterWh;
        }
        /// <summary>
        /// Binding paths are plain strings, so each one must match an OrderModel property name. A
        /// renamed property leaves its column empty instead of causing a compile error.
        /// </summary>
        protected override void InitColumnsBinding(DataGridCustom gridView)
        {
            var messageDictionary = MessageDictonaryManager.Instance();

            // The only column given SelectorHandler. It has no header and a fixed 30-pixel width.
            gridView.Columns.Add(new DataGridCheckBoxColumnCustom("Selected"
                , ""
                , new DataGridLength(30, DataGridLengthUnitType.Pixel)
                , false
                , true
                , gridView
                , this.SelectorHandler));

            gridView.Columns.Add(new DataGridColumnTxt("DateOrder"
                , _Labels.Labels.DateOrder
                , new DataGridLength(1, DataGridLengthUnitType.Star)
                , true
                , Common.StringFormat.LR_StringFormat.YearMonthDay));

            // The supplier is shown through _SupplierLocal, not through a numeric ID.
            gridView.Columns.Add(new DataGridColumnTxt("_SupplierLocal"
                , _Labels.Labels.Supplier
                , new DataGridLength(1, DataGridLengthUnitType.Star)
                , true
                ));                     

            gridView.Columns.Add(new DataGridColumnTxt("OrderCode"
                , _Labels.Labels.OrderCode
                , new DataGridLength(1, DataGridLengthUnitType.Star)
                , true));

            gridView.Columns.Add(new DataGridCheckBoxColumnCustom("Sent"
                , _Labels.Labels.Sent
                , new DataGridLength(1, DataGridLengthUnitType.Star)
                , true
                , false
                , gridView));

            gridView.Columns.Add(new DataGridCheckBoxColumnCustom("ToSend"
                , _Labels.Labels.ToSend
                , new DataGridLength(1, DataGridLengthUnitType.Star)
                , true
                , false
                , gridView));

            gridView.Columns.Add(new DataGridCheckBoxColumnCustom("InError"
                , _Labels.Labels.InError
                , new DataGridLength(1, DataGridLengthUnitType.Star)
                , true
                , false
                , gridView));

            // DateSent is the only date column formatted with hour and minute. The other date
            // columns show only year, month and day.
            gridView.Columns.Add(new DataGridColumnTxt("DateSent"
                , _Labels.Labels.DateSent
                , new DataGridLength(1, DataGridLengthUnitType.Star)
                , true
                , Common.StringFormat.LR_StringFormat.YearMonthDayHourMinut));


            gridView.Columns.Add(new DataGridColumnTxt("DateRecivedExp"
                , _Labels.Labels.DateRecivedExp
                , new DataGridLength(1, DataGridLengthUnitType.Star)
                , true
                , Common.StringFormat.LR_StringFormat.YearMonthDay));

            gridView.Columns.Add(new DataGridColumnTxt("DateRecived"
                , _Labels.Labels.DateRecived
                , new DataGridLength(1, DataGridLengthUnitType.Star)
                , true
                , Common.StringFormat.LR_StringFormat.YearMonthDay));

            // The item count uses numeric formatting. The two totals below use the currency
            // format.
            gridView.Columns.Add(new DataGridColumnTxt("TotalItems"
                , _Labels.Labels.TotalItem
                , new DataGridLength(1, DataGridLengthUnitType.Star)
                , true
                , Common.StringFormat.LR_StringFormat.Numeric));

            gridView.Columns.Add(new DataGridColumnTxt("TotalNoVat"
                , _Labels.Labels.TotalCostNoVat
                , new DataGridLength(1, DataGridLengthUnitType.Star)
                , true
                , Common.StringFormat.LR_StringFormat.CurrencyDateGridColumn));

            gridView.Columns.Add(new DataGridColumnTxt("TotalVat"
                , _Labels.Labels.TotalVat
                , new DataGridLength(1, DataGridLengthUnitType.Star)
                , true
                , Common.StringFormat.LR_StringFormat.CurrencyDateGridColumn));

            // The handler reads the repeater's CurrentItem, not the button's sender, to find the
            // row.
            this._btnEditRow = new DataGridColumnButtonCustom(_Labels.Labels.Edit_Img
                , new DataGridLength(50, DataGridLengthUnitType.Pixel)
                , VisualApplicationFramework.ButtonDictionary.DataGridButton
                , false
                , null
                , null
                , null
                , null
                , ""
                , 0);

            gridView.Columns.Add(this._btnEditRow);

            this._btnEditRow.OnClick += this.btnEditRow;

            // Built like the edit column. Its handler also acts on CurrentItem.
            this._btnDeleteRow = new DataGridColumnButtonCustom(_Labels.Labels.Delete_Img
                , new DataGridLength(50, DataGridLengthUnitType.Pixel)
                , VisualApplicationFramework.ButtonDictionary.DataGridButton
                , false
                , null
                , null
                , null
                , null
                , ""
                , 0);

            gridView.Columns.Add(this._btnDeleteRow);

            this._btnDeleteRow.OnClick += this.btnDeleteRow;
        }
        /// <summary>
        /// Runs through Dispatcher.BeginInvoke so it can be called from any thread. The change is
        /// queued, not applied at once, so the caller carries on before the buttons change state.
        /// </summary>
        protected override void ButtonEnable(Boolean enable)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                _btnSearch.IsEnabled = enable;
                _btnClear.IsEnabled = enable;
                _btnAdd.IsEnabled = enable;
                _btnDeleteTop.IsEnabled = enable;
                _btnExport.IsEnabled = enable;
            }));
        }
        /// <summary>
        /// Null checks let this run before the filter controls exist. Checkboxes go to null
        /// (indeterminate), which GetFilter treats as no condition. The grid is emptied, not
        /// searched again.
        /// </summary>
        protected override void ClearFieldFilter()
        {
            if (this._txtOrderCode != null) 
            {
                this._txtOrderCode.Text = null;
            }

            if (this._cmbSupp != null)
            {
                this._cmbSupp.SelectedItem = null;
                this._cmbSupp.Text = null;
            }

            if (this._cmbWarehouse != null)
            {
                this._cmbWarehouse.SelectedItem = null;
                this._cmbWarehouse.Text = null;
            }

            if (this._chkSent != null)
                this._chkSent.IsChecked = null;            

            if (this._dtpDateOrderFrom != null)
                this._dtpDateOrderFrom.SelectedDate = null;

            if (this._dtpDateSentFrom != null)
                this._dtpDateSentFrom.SelectedDate = null;

            if (this._dtpDateRecivedExpFrom != null)
                this._dtpDateRecivedExpFrom.SelectedDate = null;

            if (this._dtpDateRecivedFrom != null)
                this._dtpDateRecivedFrom.SelectedDate = null;

            if (this._dtpDateOrderTo != null)
                this._dtpDateOrderTo.SelectedDate = null;

            if (this._dtpDateSentTo != null)
                this._dtpDateSentTo.SelectedDate = null;

            if (this._dtpDateRecivedExpTo != null)
                this._dtpDateRecivedExpTo.SelectedDate = null;

            if (this._dtpDateRecivedTo != null)
                this._dtpDateRecivedTo.SelectedDate = null;

            if (this._chkToSend != null)
                this._chkToSend.IsChecked = null;

            if (this._chkInError != null)
                this._chkInError.IsChecked = null;

            // Clears the results shown without starting a new search.
            if (this._virtualNavigator != null)
            {
                this._virtualNavigator.Clear();
            }
        }
        /// <summary>
        /// The provider calls this, possibly off the UI thread. Dispatcher.Invoke blocks until the
        /// lambda has read the controls on the UI thread, then the captured filter is returned.
        /// Example: supplier with ID 7 selected and only Sent checked gives Supplier = 7 and Sent =
        /// true. ToSend and InError keep their defaults.
        /// </summary>
        protected override Common.Model.Filter.GenericFilter GetFilter()
        {
            long? suppId = null;
            long? warehouseId = null;

            Common.Model.Filter.OrdersFilter filter = null;

            this.Dispatcher.Invoke(() =>
            {
                // Only SelectedItem counts. Text typed into the combo without picking an item
                // leaves Supplier null.
                var supp = this._cmbSupp?.SelectedItem as SupplierModel;

                if (supp != null)
                {
                    suppId = supp.ID;
                }

                var wh = this._cmbWarehouse?.SelectedItem as WarehouseModel;

                if (wh != null)
                {
                    warehouseId = wh.ID;
                }

                filter = new Common.Model.Filter.OrdersFilter()
                {
                    OrderCode = this._txtOrderCode?.Text,
                    Supplier = suppId,
                    Warehouse = warehouseId,
                    DateOrderFrom = this._dtpDateOrderFrom?.SelectedDate,
                    DateOrderTo = this._dtpDateOrderTo?.SelectedDate,
                    DateSentFrom = this._dtpDateSentFrom?.SelectedDate,
                    DateSentTo = this._dtpDateSentTo?.SelectedDate,
                    DateRecivedExpFrom = this._dtpDateRecivedExpFrom?.SelectedDate,
                    DateRecivedExpTo = this._dtpDateRecivedExpTo?.SelectedDate,
                    DateRecivedFrom = this._dtpDateRecivedFrom?.SelectedDate,
                    DateRecivedTo = this._dtpDateRecivedTo?.SelectedDate
                };

                // IsChecked is a nullable bool. Comparing with true means both false and null
                // leave the property at its default.
                if (this._chkSent?.IsChecked == true)
                    filter.Sent = true;

                if (this._chkToSend?.IsChecked == true)
                    filter.ToSend = true;

                if (this._chkInError?.IsChecked == true)
                    filter.InError = true;
            });

            return filter;
        }       
        /// <summary>
        /// Also passed to the repeater as a callback, and called directly after a successful
        /// toolbar delete.
        /// </summary>
        protected override void Search()
        {
            try
            {
                // The buttons are disabled around Refresh to stop a second search starting while
                // one is running; if Refresh throws, the catch logs the error and the finally
                // enables the buttons again.
                this.ButtonEnable(false);
                this._virtualNavigator.Refresh();
            }
            catch (Exception ex)
            {
                Logger.Error(ex, 1000);
            }
            finally
            {
                this.ButtonEnable(true);
            }
        }
        /// <summary>
        /// Exposes the repeater to the base page as a plain object.
        /// </summary>
        protected override object GetVirtualNavigator()
        {
            return this._virtualNavigator;
        }       
        /// <summary>
        /// Deletes the repeater's current row after a one-item confirmation. The confirmation comes
        /// before the null check on the current item.
        /// </summary>
        private void btnDeleteRow(object sender, RoutedEventArgs e)
        {
            if (!PopUp.ShowConfirmDelete(1))
                return;

            var order = this._virtualNavigator.CurrentItem;

            if (order != null)
            {
                // DeleteOrders takes an array, so the single order is wrapped in one.
                var resp = this._service.DeleteOrders(new Common.Model.OrderModel[] { order });

                if (resp.Result)
                {
                    // Refresh runs on a pool thread so the UI thread is not blocked. This works
                    // because GetFilter reads the controls through the Dispatcher.
                    Task.Run(() =>
                    {
                        this._virtualNavigator.Refresh();
                    });

                }
                else
                {
                    var pop = new PopUp(TypePopUp.OK_Icon_Info_Message_Animate, _Labels.Labels.DeleteError, this);
                    pop.ShowEx();
                }
            }

        }
        /// <summary>
        /// Fetches the order by ID from the service, so the wizard gets the service's copy rather
        /// than the grid row. The window key adds the ID: ID 42 gives "Wizard_Order42".
        /// </summary>
        private void btnEditRow(object sender, RoutedEventArgs e)
        {
            OrderModel order = this._virtualNavigator.CurrentItem;
            order = this._service.GetOrder(this._virtualNavigator.CurrentItem.ID).OrderModel;
            if (order != null)
            {
                this.ShowWindows(typeof(Wizard.Wizard_Order), $"{nameof(Wizard.Wizard_Order)}{this._virtualNavigator.CurrentItem.ID}",
                    new object[] { order, _Labels.Labels.EditOrder, _Labels.Labels.itemlists_img.ToBitmap(), this._client, this._service });
            }
        }
        /// <summary>
        /// Export is left to the base page, which is given the repeater and the row type.
        /// </summary>
        private void btnExportClick(object sender, RoutedEventArgs e)
        {
            base.Export<Common.Model.OrderModel>(this._virtualNavigator);
        }
        /// <summary>
        /// Deletes every selected row after asking with the selected count. On success it calls
        /// Search directly; on failure it shows DeleteError. Exceptions are logged, not rethrown.
        /// </summary>
        private void btnDeleteTopClick(object sender, RoutedEventArgs e)
        {
            try
            {
                var orderList = this._virtualNavigator.GetSelectedRow(false).Cast<Common.Model.OrderModel>().ToList();

                if (!PopUp.ShowConfirmDelete(orderList.Count))
                    return;

                // With nothing selected, no service call is made.
                if (orderList.Count > 0)
                {
                    var resp = this._service.DeleteOrders(orderList.ToArray());

                    if (resp.Result)
                    {
                        this.Search();
                    }
                    else
                    {
                        var pop = new PopUp(TypePopUp.OK_Icon_Info_Message_Animate, _Labels.Labels.DeleteError, this);
                        pop.ShowEx();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, 1000);
            }
        }

        /// <summary>
        /// Opens the wizard with a new, empty OrderModel. The interpolated 0 makes the key
        /// "Wizard_Order0".
        /// </summary>
        private void btnAddClick(object sender, RoutedEventArgs e)
        {
            this.ShowWindows(typeof(Wizard.Wizard_Order), $"{nameof(Wizard.Wizard_Order)}{0}",
                    new object[] { new Common.Model.OrderModel(), _Labels.Labels.AddOrder, _Labels.Labels.itemlists_img.ToBitmap(), this._client, this._service });
        }
        /// <summary>
        /// Disables the buttons around the reset and enables them again afterwards. ButtonEnable
        /// queues both changes on the Dispatcher.
        /// </summary>
        private void btnClearClick(object sender, RoutedEventArgs e)
        {
            this.ButtonEnable(false);
            this.ClearFieldFilter();
            this.ButtonEnable(true);
        }

        private void btnSearchClick(object sender, RoutedEventArgs e)
        {
            this.Search();
        }
        /// <summary>
        /// Sends the selected orders to MargeOrders after a yes/no prompt. All of them must share
        /// one _suppId. Example: supplier IDs 3, 3 and 5 give two distinct values, so
        /// MargeOrdersErrorSupp is shown and nothing is sent. An empty selection does nothing after
        /// the prompt.
        /// </summary>
        private void btnMargeOrdersClick(object sender, RoutedEventArgs e)
        {
            try
            {
                var orderList = this._virtualNavigator.GetSelectedRow(false).Cast<Common.Model.OrderModel>().ToList();
                var pop = new PopUp(TypePopUp.YesNo_Icon_Info_Message_Animate, _Labels.Labels.DoYouWantMargeObject, this);

                if (!pop.ShowEx())
                    return;

                if (orderList.Count > 0)
                {
                    if (orderList.Select(s => s._suppId).Distinct().Count() > 1)
                    {
                        var pop2 = new PopUp(TypePopUp.OK_Icon_Info_Message_Animate, _Labels.Labels.MargeOrdersErrorSupp, this);
                        pop2.ShowEx();
                        return;
                    }

                    // Only the order IDs are sent.
                    var resp = this._service.MargeOrders(orderList.Select(s => s.ID).ToArray());

                    // Success needs both the Result flag and a returned order. That order opens in
                    // the wizard with the AddOrder title and the "Wizard_Order0" key, as a new
                    // order does.
                    if (resp.Result && resp.OrderModel != null)
                    {
                        this.ShowWindows(typeof(Wizard.Wizard_Order), $"{nameof(Wizard.Wizard_Order)}{0}",
                                new object[] { resp.OrderModel, _Labels.Labels.AddOrder, _Labels.Labels.itemlists_img.ToBitmap(), this._client, this._service });
                    }
                    else
                    {
                        var pop2 = new PopUp(TypePopUp.OK_Icon_Info_Message_Animate, _Labels.Labels.MargeObjectError, this);
                        pop2.ShowEx();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, 1000);
            }
        }

        /// <summary>
        /// Disposes the repeater and drops the references held by this page. GetVirtualNavigator
        /// returns null after this.
        /// </summary>
        protected override void OnDispose()
        {
            this._virtualNavigator.Dispose();
            this._virtualNavigator = null;
            this._provider = null;
        }
        /// <summary>
        /// Does nothing here.
        /// </summary>
        protected override void OnFinalize()
        {

        }
        #endregion
    }
}
