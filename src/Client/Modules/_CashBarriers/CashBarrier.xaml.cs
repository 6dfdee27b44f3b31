/*
 * Shows cash barrier records in a paged grid, with a filter bar, toolbar buttons and edit and
 * delete buttons on each row, by overriding the hooks of PageAncestralNavigator. The constructor
 * wraps the ClientManagerService in a Service and builds a CashBarrierProvider that is given
 * GetFilter as a callback; CreateVirtualNavigator then builds a VirtualRepeater on that provider,
 * 100 rows per page. Searches, successful deletes and successful saves end by refreshing the
 * repeater. Adds and edits open a modal PageWizard, then save on a background task that goes back
 * through the Dispatcher to refresh the grid or show an error.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Client.ObjectProviders;
using Client.Services;
using CR_ClientManagerService;
using Common.Enum;
using Common.GlobalProperties;
using Common.Helper;
using Common.Helper.Extention;
using Common.MessageDictionary;
using Common.Model;
using Common.Model.Filter;
using static NerpLabels._Labels.Labels;
using Client.Modules._CashBarriers.Wizard;
using VisualApplicationFramework;
using static VisualApplicationFramework.CiD;
using Common.Service.ServiceHelper;
using SolteRel.Utility;
using VisualApplicationFramework.Controls.CustomControl.CustomDateColums;
using VisualApplicationFramework.Controls.CustomControl;
using NerpLabels._Labels;

namespace Client.Modules._CashBarriers
{
    /// <summary>
    /// Logica di interazione per CashBarrier.xaml
    /// </summary>
    public partial class CashBarrier : PageAncestralNavigator
    {
        /// <summary>
        /// Grid that lists the records, created in CreateVirtualNavigator and set to null in
        /// OnDispose; AfterLoad, Search and the button handlers use it without a null check.
        /// </summary>
        private VisualApplicationFramework.Controls.CustomControl.VirtualRepeater<Common.Model.CashBarrierModel> _virtualNavigator;

        /// <summary>
        /// Filter controls are created in CreateFastTabFilter and stay null until then, which is
        /// why ClearFieldFilter and getFilterWarehouse check them for null.
        /// </summary>
        private TextBox _txtCashName;
        private ComboBox _cmbCashType;
        private ComboBox _cmbWarehouse;

        /// <summary>
        /// Built in the constructor with GetFilter as its filter callback, and released in
        /// OnDispose after the grid that uses it is disposed.
        /// </summary>
        private CashBarrierProvider _provider;

        /// <summary>
        /// One Service instance feeds the list provider, the warehouse lookup, the wizards and
        /// every delete and save call on this page.
        /// </summary>
        private Services.Service _service;
        private ClientManagerService _client;

        /// <summary>
        /// Passes the page label and image and the UtilityModules permission delegates to the base;
        /// _service must be assigned before _provider because the provider is built from it.
        /// </summary>
        public CashBarrier(string namePage, ClientManagerService client) :
            base(NerpLabels._Labels.Labels.CashBarrier, NerpLabels._Labels.Labels.CashBarrier_Img, namePage, new CanAdd(UtilityModules.CanAdd), new CanDelete(UtilityModules.CanDelete), false)
        {
            InitializeComponent();

            this._client = client;

            _service = new Services.Service(client);

            _provider = new CashBarrierProvider(_service, GetFilter);
        }

        /// <summary>
        /// Runs the base load first, then adds the server-slave assignment button for the
        /// CashBarrier entity type. Binding _virtualNavigator.GetSelectedIds as a delegate here
        /// throws if the grid has not been created yet.
        /// </summary>
        protected override void AfterLoad(object sender, EventArgs e)
        {
            base.AfterLoad(sender, e);

            DrawingBtnAssingServerSlave(Common.Enum.EntityType.CashBarrier, _service.GetServerSlaves,
                _service.AssignServerSlave, _virtualNavigator.GetSelectedIds);
        }

        /// <summary>
        /// Keeps each button in a base field so ButtonEnable can toggle all five together.
        /// </summary>
        protected override void CreateButton(WrapPanel wrapPanel)
        {
            //ricerca.
            _btnSearch = AddButton(wrapPanel, NerpLabels._Labels.Labels.Search, NerpLabels._Labels.Labels.Search_Img);
            _btnSearch.Click += btnSearchClick;
            // As the default button, Search is triggered when Enter is pressed in the page.
            _btnSearch.IsDefault = true;

            //pulisci
            _btnClear = AddButton(wrapPanel, NerpLabels._Labels.Labels.Clear, NerpLabels._Labels.Labels.Clear_Img);
            _btnClear.Click += btnClearClick;

            //inserisci.
            _btnAdd = AddButton(wrapPanel, NerpLabels._Labels.Labels.Add, NerpLabels._Labels.Labels.Add_Img);
            _btnAdd.Click += btnAddClick;

            _btnDeleteTop = AddButton(wrapPanel, NerpLabels._Labels.Labels.Delete, NerpLabels._Labels.Labels.Delete_Img);
            _btnDeleteTop.Click += btnDeleteTopClick;

            _btnExport = AddButton(wrapPanel, NerpLabels._Labels.Labels.Export, NerpLabels._Labels.Labels.Export_Img);
            _btnExport.Click += btnExportClick;
        }

        protected override void CreateFastTabFilter(WrapPanel wrapPanel)
        {
            _txtCashName = AddTextBox(wrapPanel, NerpLabels._Labels.Labels.CashName);
            _cmbCashType = AddComboBox(wrapPanel, NerpLabels._Labels.Labels.CashType);
            // Fills the combo from the values of the CashType enum; GetFilter converts the
            // selected value back to CashType.
            AddSourceEnum(_cmbCashType, typeof(CashType));
            // Warehouse lookup that loads on demand through getFilterWarehouse; GetFilter reads
            // its SelectedValue as the warehouse ID.
            _cmbWarehouse = AddVirtualComboBox(wrapPanel, NerpLabels._Labels.Labels.Warehouse, new WarehousesProvider(_service, this.getFilterWarehouse), 20, "Warehouse", "ID");
        }

        protected override void CreateVirtualNavigator()
        {
            // Search is handed to the grid as a callback, and the grid gets its rows from
            // _provider.
            _virtualNavigator = new VisualApplicationFramework.Controls.CustomControl.VirtualRepeater<Common.Model.CashBarrierModel>(_provider, InitColumnsBinding, pageSize: 100, true, Search);

            this.DetailBlock.Children.Add(_virtualNavigator);
        }

        protected override void InitColumnsBinding(DataGridCustom gridView)
        {
            var _messageManager = MessageDictonaryManager.Instance();

            // Checkbox column bound to the Selected property, with SelectorHandler attached.
            gridView.Columns.Add(new DataGridCheckBoxColumnCustom("Selected", "", new DataGridLength(30, DataGridLengthUnitType.Pixel), false, true, gridView,this.SelectorHandler));
            gridView.Columns.Add(new DataGridColumnTxt("CashName", NerpLabels._Labels.Labels.CashName, new DataGridLength(1, DataGridLengthUnitType.Star)));
            gridView.Columns.Add(new DataGridColumnTxt("_CashTypeLocal", NerpLabels._Labels.Labels.CashType, new DataGridLength(1, DataGridLengthUnitType.Star)));
            gridView.Columns.Add(new DataGridColumnTxt("Address", NerpLabels._Labels.Labels.Address, new DataGridLength(1, DataGridLengthUnitType.Star)));
            gridView.Columns.Add(new DataGridColumnTxt("Description", NerpLabels._Labels.Labels.Description, new DataGridLength(1, DataGridLengthUnitType.Star)));
            gridView.Columns.Add(new DataGridColumnTxt("SerialNo", NerpLabels._Labels.Labels.SerialNo, new DataGridLength(1, DataGridLengthUnitType.Star)));
            gridView.Columns.Add(new DataGridColumnTxt("_WarehouseName", NerpLabels._Labels.Labels.Warehouse, new DataGridLength(1, DataGridLengthUnitType.Star)));
            gridView.Columns.Add(new DataGridColumnTxt("CashCode", NerpLabels._Labels.Labels.CashCode, new DataGridLength(1, DataGridLengthUnitType.Star), true));
            gridView.Columns.Add(new DataGridColumnTxt("Enabled", NerpLabels._Labels.Labels.Enabled, new DataGridLength(1, DataGridLengthUnitType.Star)));
            // State is stored as an enum and shown as text through BindConvEnumToText.
            gridView.Columns.Add(new DataGridColumnTxt("State",NerpLabels._Labels.Labels.State, new DataGridLength(1, DataGridLengthUnitType.Star), converter: new Common.BindingConverter.BindConvEnumToText(typeof(Common.Enum.State))));

            // The edit and delete columns are kept in base fields; their handlers act on the
            // grid's CurrentItem.
            _btnEditRow = new DataGridColumnButtonCustom(NerpLabels._Labels.Labels.Edit_Img, new DataGridLength(50, DataGridLengthUnitType.Pixel));

            gridView.Columns.Add(_btnEditRow);
            _btnEditRow.OnClick += editBtn_OnClick;

            _btnDeleteRow = new DataGridColumnButtonCustom(NerpLabels._Labels.Labels.Delete_Img, new DataGridLength(50, DataGridLengthUnitType.Pixel));
            gridView.Columns.Add(_btnDeleteRow);
            _btnDeleteRow.OnClick += btnDeleteRow;

            // Colours each row by state: Active uses StateActive, InError uses StateOnError, and
            // any other state uses StateInactive. Rows whose item is not a CashBarrierModel keep
            // their background.
            gridView.LoadingRow += (sender, e) =>
            {
                if ((e.Row.Item is Common.Model.CashBarrierModel contabileRow))
                {
                    if (contabileRow.State == Common.Enum.State.Active)
                        e.Row.Background = Common.GlobalProperties.GlobalProperty.Instance().StateActive;
                    else if (contabileRow.State == Common.Enum.State.InError)
                        e.Row.Background = Common.GlobalProperties.GlobalProperty.Instance().StateOnError;
                    else
                        e.Row.Background = Common.GlobalProperties.GlobalProperty.Instance().StateInactive;
                }
            };
        }

        /// <summary>
        /// Builds the query filter from the filter controls. Dispatcher.Invoke runs synchronously,
        /// so the three locals are set before the filter is built, even when the caller is not on
        /// the UI thread. For example, empty text and no selections give a filter whose CashName,
        /// CashType and WarehouseID are all null.
        /// </summary>
        protected override GenericFilter GetFilter()
        {
            string cashName = null;
            CashType? cashType = null;
            long? warehouseId = null;

            Dispatcher.Invoke(() =>
            {
                // Empty text leaves cashName null, so the filter sets no name criterion.
                if (_txtCashName != null && !_txtCashName.Text.IsNullOrEmpties())
                {
                    cashName = _txtCashName.Text;
                }

                if (_cmbCashType.SelectedValue != null)
                {
                    cashType = _cmbCashType.SelectedValue.ToInt().ToEnum<CashType>();
                }
                if (_cmbWarehouse.SelectedValue != null)
                {
                    // The ID goes through ToInt before it is widened to long, so only values in
                    // int range are handled.
                    warehouseId = _cmbWarehouse.SelectedValue.ToInt();
                }
            });

            return new CashBarrierFilter(false, false)
            {
                CashName = cashName,
                WarehouseID = warehouseId,
                CashType = cashType,
            };
        }

        protected override void Search()
        {
            try
            {
                // Buttons are disabled while the grid reloads and re-enabled afterwards; if
                // Refresh throws, the catch logs, re-enables the buttons and shows the error.
                ButtonEnable(false);
                _virtualNavigator.Refresh();
                ButtonEnable(true);
            }
            catch (Exception ife)
            {
                Logger.Error(ife);
                ButtonEnable(true);
                // The popup is posted to the Dispatcher so it is shown on the UI thread.
                Dispatcher.BeginInvoke((Action)(() =>
                {
                    PopUp pop = new PopUp(TypePopUp.Error, ife.Message, this);
                    pop.ShowEx();
                }));
            }


        }

        /// <summary>
        /// BeginInvoke queues the change and returns at once, so this can be called from any
        /// thread; queued calls run in order, so a disable followed by an enable ends enabled.
        /// </summary>
        protected override void ButtonEnable(bool enable)
        {
            Dispatcher.BeginInvoke((Action)(() =>
            {
                _btnSearch.IsEnabled = enable;
                _btnClear.IsEnabled = enable;
                _btnAdd.IsEnabled = enable;
                _btnDeleteTop.IsEnabled = enable;
                _btnExport.IsEnabled = enable;
            }));
        }

        /// <summary>
        /// Null checks let this run before the filter bar exists; the grid is emptied with Clear
        /// and is not re-queried.
        /// </summary>
        protected override void ClearFieldFilter()
        {
            if (_txtCashName != null)
            {
                _txtCashName.Text = null;
            }

            if (_cmbCashType != null)
            {
                _cmbCashType.SelectedValue = null;
            }

            if (_cmbWarehouse != null)
            {
                _cmbWarehouse.SelectedValue = null;
            }

            this._virtualNavigator?.Clear();
        }

        protected override object GetVirtualNavigator()
        {
            return this._virtualNavigator;
        }

        /// <summary>
        /// Uses the text typed into the warehouse combo as the lookup's search term, so the
        /// dropdown narrows to the typed name.
        /// </summary>
        WarehouseFilter getFilterWarehouse()
        {
            WarehouseFilter filter = new WarehouseFilter(false, false);

            if (_cmbWarehouse != null)
            {
                filter.Warehouse = _cmbWarehouse.Text;
            }

            return filter;
        }

        /// <summary>
        /// Asks to confirm one deletion, then deletes the grid's CurrentItem; if no item is
        /// current, nothing happens after the confirmation.
        /// </summary>
        void btnDeleteRow(object sender, RoutedEventArgs e)
        {
            if (!PopUp.ShowConfirmDelete(1))
                return;

            var item = _virtualNavigator.CurrentItem;
            if (item != null)
            {
                // .Result blocks the UI thread until the service replies.
                if (_service.DeleteCashBarriers(new CashBarrierModel[] { item as CashBarrierModel }).Result)
                {
                    // The refresh is queued through the Dispatcher, so it runs after this handler
                    // has returned.
                    Task.Run(() =>
                    {
                        Dispatcher.BeginInvoke((Action)(() =>
                        {
                            _virtualNavigator.Refresh();
                        }));
                    });
                }
                else
                {
                    PopUp pop = new PopUp(TypePopUp.Error, NerpLabels._Labels.Labels.DeleteError, this);
                    pop.ShowEx();
                }
            }
        }

        /// <summary>
        /// Fetches the record again by the current row's ID, so the wizard edits the stored copy
        /// and not the grid row; if no record comes back, no wizard opens.
        /// </summary>
        private void editBtn_OnClick(object sender, RoutedEventArgs e)
        {
            var item = _service.GetCashBarriers(new CashBarrierFilter(false, false) { ID = _virtualNavigator.CurrentItem.ID }).CashBarrierModels?.FirstOrDefault();

            if (item != null)
            {
                // The wizard binds item two-way, so it is not pushed into the grid; a successful
                // save refreshes the grid from addOrUpdate.
                addOrUpdate(new Wizard_CashBarrier(item, NerpLabels._Labels.Labels.WizardCashBarrier, _service), NerpLabels._Labels.Labels.Edit_Img.ToBitmap());
            }

        }

        void btnExportClick(object sender, RoutedEventArgs e)
        {
            base.Export<CashBarrierModel>(_virtualNavigator);
        }

        /// <summary>
        /// Deletes every checked row in one call; with none checked, the confirmation still
        /// appears, but the count check skips the service call.
        /// </summary>
        void btnDeleteTopClick(object sender, RoutedEventArgs e)
        {
            var listSelected = _virtualNavigator.GetSelectedRow(false).Cast<CashBarrierModel>().ToList();

            if (!PopUp.ShowConfirmDelete(listSelected.Count))
                return;

            if (listSelected.Count > 0)
            {
                if (_service.DeleteCashBarriers(listSelected.ToArray()).Result)
                {
                    // Search disables the buttons, refreshes the grid and enables the buttons
                    // again.
                    Search();
                }
                else
                {
                    PopUp pop = new PopUp(TypePopUp.Error, NerpLabels._Labels.Labels.DeleteError, this);
                    pop.ShowEx();
                }
            }
        }

        void btnAddClick(object sender, RoutedEventArgs e)
        {
            // Opens the wizard on a new empty model; Search runs once the modal wizard has closed.
            addOrUpdate(new Wizard_CashBarrier(new CashBarrierModel(), NerpLabels._Labels.Labels.CashBarrier, _service), NerpLabels._Labels.Labels.CashBarrier_Img.ToBitmap());

            Search();
        }

        /// <summary>
        /// Each ButtonEnable call is queued, so the buttons end enabled once ClearFieldFilter has
        /// run.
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
        /// Shows the wizard modally and, on a true result, reads the edited model and saves it on a
        /// background task so the UI thread is not blocked. Failure to read the model or a failed
        /// save shows AddOrUpdateError. It returns null on every path.
        /// </summary>
        Common.Model.CashBarrierModel addOrUpdate(AncestralStepWizard ancestralStepWizard, System.Drawing.Bitmap logo)
        {
            PageWizard pageWizard = new PageWizard(this, ancestralStepWizard, NerpLabels._Labels.Labels.CashBarrier, logo, new CanSave(UtilityModules.CanSave), false, VisualApplicationFramework.WindowsDictionary.PageWizard_Base);

            var dialogResult = pageWizard.ShowDialog();

            if (dialogResult.Value)
            {
                if (pageWizard.TryGetModel<Common.Model.CashBarrierModel>(out var state))
                {
                    // The grid and the popups are touched only through Dispatcher.Invoke, because
                    // this code runs on a thread-pool thread.
                    Task.Run(() =>
                    {
                        var response = _service.AddOrUpdateCashBarrier(state);

                        if (response.Result)
                        {
                            this.Dispatcher.Invoke(() =>
                            {
                                _virtualNavigator.Refresh();
                            });
                        }
                        else
                        {
                            this.Dispatcher.Invoke(() =>
                            {
                                PopUp pop = new PopUp(TypePopUp.Error, NerpLabels._Labels.Labels.AddOrUpdateError, this);
                                pop.ShowEx();
                            });
                        }
                    });
                }
                else
                {
                    PopUp pop = new PopUp(TypePopUp.Error, NerpLabels._Labels.Labels.AddOrUpdateError, this);
                    pop.ShowEx();
                }
            }

            return null;
        }

        /// <summary>
        /// Disposes the grid and drops the grid and provider references.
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
