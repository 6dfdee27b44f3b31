/*
 * Lists restaurant waiter devices in a virtual grid, where the user can search, clear the filter,
 * add, edit, delete and export them. The provider is built with GetFilter as a callback, so each
 * grid load reads the device code, hardware id and three-state enabled box from the filter tab at
 * that moment. Add and row edit both go through addOrUpdate, which shows the device wizard in a
 * modal PageWizard and sends the result to the service. Deletes call the service directly and then
 * reload the grid. The controls are created in the CreateButton, CreateFastTabFilter and
 * CreateVirtualNavigator overrides, so the filter methods check each control for null before using
 * it.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

using VisualApplicationFramework;
using VisualApplicationFramework.Controls.CustomControl;
using VisualApplicationFramework.Controls.CustomControl.CustomDateColums;

using Common.Helper.Extention;
using Common.Model;
using Common.Model.Filter;
using Common.Service.ServiceModel.Restaurant.Response;

using Client.Modules._RestaurantWaiterDevices.Wizard;
using Client.ObjectProviders;
using Client.Services;
using SolteRel.Utility;
using CR_ClientManagerService;

namespace Client.Modules._RestaurantWaiterDevices
{
    public partial class RestaurantWaiterDevices : PageAncestralNavigator
    {
        #region Filter
        private TextBox _txtDeviceCode;
        private TextBox _txtHardwareId;
        private CheckBox _chkEnabled;
        #endregion

        /// <summary>
        /// One Service over the client manager is shared by the provider, the delete and save calls
        /// on this page, and every wizard this page opens.
        /// </summary>
        private Service _service;
        private VirtualRepeater<RestaurantWaiterDeviceModel> _virtualNavigator;
        private RestaurantWaiterDevicesProvider _provider;
        private ClientManagerService _client;

        public RestaurantWaiterDevices(string namePage, ClientManagerService clientManager)
            : base(NerpLabels._Labels.Labels.RestaurantWaiterDevices, NerpLabels._Labels.Labels.DeviceWaiter_Img, namePage, UtilityModules.CanAdd, UtilityModules.CanDelete, false)
        {
            InitializeComponent();
            _client = clientManager;
            _service = new Service(_client);
            // GetFilter is passed as a method, not as a value, so the provider gets a new filter
            // built from the current control values each time it asks.
            _provider = new RestaurantWaiterDevicesProvider(_service, GetFilter);
        }

        #region ReDefinition Method[Create]
        protected override void CreateButton(System.Windows.Controls.WrapPanel wrapPanel)
        {
            _btnSearch = CiD.AddButton(wrapPanel, NerpLabels._Labels.Labels.Search, NerpLabels._Labels.Labels.Search_Img,
                ButtonDictionary.WithLabelAndImage, ImageDictionary.Small, LabelDictionary.Normal);
            _btnSearch.Click += btnSearchClick;
            // As the default button, Search is triggered by pressing Enter in the window, for
            // example after typing in a filter box.
            _btnSearch.IsDefault = true;

            _btnClear = CiD.AddButton(wrapPanel, NerpLabels._Labels.Labels.Clear, NerpLabels._Labels.Labels.Clear_Img,
                ButtonDictionary.WithLabelAndImage, ImageDictionary.Small, LabelDictionary.Normal);
            _btnClear.Click += btnClearClick;

            _btnAdd = CiD.AddButton(wrapPanel, NerpLabels._Labels.Labels.Add, NerpLabels._Labels.Labels.Add_Img,
                ButtonDictionary.WithLabelAndImage, ImageDictionary.Small, LabelDictionary.Normal);
            _btnAdd.Click += btnAddClick;

            _btnDeleteTop = CiD.AddButton(wrapPanel, NerpLabels._Labels.Labels.Delete, NerpLabels._Labels.Labels.Delete_Img,
                ButtonDictionary.WithLabelAndImage, ImageDictionary.Small, LabelDictionary.Normal);
            _btnDeleteTop.Click += btnDeleteTopClick;

            _btnExport = CiD.AddButton(wrapPanel, NerpLabels._Labels.Labels.Export, NerpLabels._Labels.Labels.Export_Img,
                ButtonDictionary.WithLabelAndImage, ImageDictionary.Small, LabelDictionary.Normal);
            _btnExport.Click += btnExportClick;
        }

        protected override void CreateFastTabFilter(System.Windows.Controls.WrapPanel wrapPanel)
        {
            _txtDeviceCode = CiD.AddTextBox(wrapPanel, NerpLabels._Labels.Labels.DeviceCode, TextBoxDictionary.Normal, LabelDictionary.Long);
            _txtHardwareId = CiD.AddTextBox(wrapPanel, NerpLabels._Labels.Labels.HardwareId, TextBoxDictionary.Normal, LabelDictionary.Long);
            _chkEnabled = CiD.AddCheckBox(wrapPanel, NerpLabels._Labels.Labels.Enabled, LabelDictionary.Long,
                CheckBoxDictionary.Normal);
            // The third state lets the enabled filter stay open. Null is the starting value and
            // the value ClearFieldFilter restores, and it reaches filter.Enabled as null, while
            // checked and unchecked pass true or false.
            _chkEnabled.IsThreeState = true;
            _chkEnabled.IsChecked = null;
        }

        protected override void CreateVirtualNavigator()
        {
            // The repeater gets the provider that loads the rows, plus this page's
            // InitColumnsBinding and Search as callbacks. It appears on the page only once it is
            // added to DetailBlock.
            _virtualNavigator = new VirtualRepeater<RestaurantWaiterDeviceModel>(_provider,
                    InitColumnsBinding, 100, true, Search);

            DetailBlock.Children.Add(_virtualNavigator);
        }

        protected override void InitColumnsBinding(DataGridCustom gridView)
        {
            // The fixed columns take 30 + 50 + 50 = 130 pixels. The star columns share the rest of
            // the width in proportion to 1, 1.6, 1, 1.2 and 0.6, for 5.4 stars in all, so
            // HardwareId gets 1.6/5.4, about 30 percent of the remaining width.
            gridView.Columns.Add(new DataGridCheckBoxColumnCustom("Selected", "", new System.Windows.Controls.DataGridLength(30, System.Windows.Controls.DataGridLengthUnitType.Pixel), false, true, gridView, SelectorHandler, 0, null, null, false));
            gridView.Columns.Add(new DataGridColumnTxt("DeviceCode", NerpLabels._Labels.Labels.DeviceCode, new System.Windows.Controls.DataGridLength(1, System.Windows.Controls.DataGridLengthUnitType.Star), true, ""));
            gridView.Columns.Add(new DataGridColumnTxt("HardwareId", NerpLabels._Labels.Labels.HardwareId, new System.Windows.Controls.DataGridLength(1.6, System.Windows.Controls.DataGridLengthUnitType.Star), true, ""));
            gridView.Columns.Add(new DataGridColumnTxt("_DefaultHallName", NerpLabels._Labels.Labels.DefaultHall, new System.Windows.Controls.DataGridLength(1, System.Windows.Controls.DataGridLengthUnitType.Star), true, ""));
            gridView.Columns.Add(new DataGridColumnTxt("Description", NerpLabels._Labels.Labels.Description, new System.Windows.Controls.DataGridLength(1.2, System.Windows.Controls.DataGridLengthUnitType.Star), true, ""));
            gridView.Columns.Add(new DataGridCheckBoxColumnCustom("Enabled", NerpLabels._Labels.Labels.Enabled, new System.Windows.Controls.DataGridLength(0.6, System.Windows.Controls.DataGridLengthUnitType.Star), true, false, gridView, null, 0, null, null, false));
            // The row edit and delete buttons act on the navigator's CurrentItem, while the top
            // Delete button works on GetSelectedRow.
            _btnEditRow = new DataGridColumnButtonCustom(NerpLabels._Labels.Labels.Edit_Img, new System.Windows.Controls.DataGridLength(50, System.Windows.Controls.DataGridLengthUnitType.Pixel), ButtonDictionary.NormalWithImage, false);
            gridView.Columns.Add(_btnEditRow);
            _btnEditRow.OnClick += btnEditRow;
            _btnDeleteRow = new DataGridColumnButtonCustom(NerpLabels._Labels.Labels.Delete_Img,
                       new System.Windows.Controls.DataGridLength(50, System.Windows.Controls.DataGridLengthUnitType.Pixel), ButtonDictionary.NormalWithImage, false);
            gridView.Columns.Add(_btnDeleteRow);
            _btnDeleteRow.OnClick += btnDeleteRow;
        }
        #endregion

        protected override void ClearFieldFilter()
        {
            // Each control is checked because this can run before CreateFastTabFilter has created
            // the filter controls.
            if (_txtDeviceCode != null) _txtDeviceCode.Text = null;
            if (_txtHardwareId != null) _txtHardwareId.Text = null;
            if (_chkEnabled != null) _chkEnabled.IsChecked = null;
            _virtualNavigator?.Clear();
        }

        protected override GenericFilter GetFilter()
        {
            RestaurantWaiterDevicesFilter filter = new RestaurantWaiterDevicesFilter("", null, false, false);
            // Dispatcher.Invoke runs on the UI thread and waits, so the filter is fully filled
            // before it is returned, even when the provider calls from a background thread, where
            // reading WPF controls directly would throw.
            Dispatcher.Invoke(() =>
            {
                filter.DeviceCode = _txtDeviceCode?.Text;
                filter.HardwareId = _txtHardwareId?.Text;
                filter.Enabled = _chkEnabled?.IsChecked;
            });
            return filter;
        }

        protected override void Search()
        {
            try
            {
                // The buttons are disabled during the refresh so Search, Add or Delete cannot be
                // started again while the grid reloads. If Refresh throws, the catch logs the
                // error and the finally enables the buttons again.
                ButtonEnable(false);
                _virtualNavigator.Refresh();
            }
            catch (Exception ex)
            {
                Common.Helper.Logger.Error(ex);
            }
            finally
            {
                ButtonEnable(true);
            }
        }

        protected override void ButtonEnable(bool enable)
        {
            // BeginInvoke posts the change to the UI thread, so this can be called from any thread
            // without touching the buttons off that thread.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                _btnSearch.IsEnabled = enable;
                _btnClear.IsEnabled = enable;
                _btnAdd.IsEnabled = enable;
                _btnDeleteTop.IsEnabled = enable;
                _btnExport.IsEnabled = enable;
            }));
        }

        protected override object GetVirtualNavigator()
        {
            return _virtualNavigator;
        }

        #region Event
        private void btnDeleteRow(object sender, RoutedEventArgs e)
        {
            // Confirmation comes first and asks about one row. If there is no current item, the
            // method then returns without calling the service.
            if (!PopUp.ShowConfirmDelete(1)) return;
            RestaurantWaiterDeviceModel current = _virtualNavigator.CurrentItem;
            if (current == null) return;

            if (_service.DeleteRestaurantWaiterDevices(current))
            {
                // After a successful delete, the refresh is queued onto the dispatcher from a
                // worker task, so it runs on the UI thread after this handler has returned.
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
                new PopUp(TypePopUp.Error, NerpLabels._Labels.Labels.DeleteError, this).ShowEx();
            }
        }

        private void btnEditRow(object sender, RoutedEventArgs e)
        {
            // The device is loaded again from the service by the row's ID, so the wizard starts
            // from stored values rather than from the grid row. If the service returns null, the
            // method ends without any message.
            var current = _service.GetRestaurantWaiterDevice((_virtualNavigator.CurrentItem as Common.Model.Models).ID);
            if (current != null)
            {
                RestaurantWaiterDeviceModel saved = addOrUpdate(new Wizard_RestaurantWaiterDevice(current, NerpLabels._Labels.Labels.RestaurantWaiterDevices, _service, _client), NerpLabels._Labels.Labels.Edit_Img.ToBitmap());
                // The grid row is updated with the saved copy returned by addOrUpdate, only when
                // the save succeeded.
                if (saved != null)
                {
                    _virtualNavigator.UpdateGrid(saved);
                }
            }
        }

        private void btnExportClick(object sender, RoutedEventArgs e)
        {
            Export<RestaurantWaiterDeviceModel>(_virtualNavigator);
        }

        private void btnDeleteTopClick(object sender, RoutedEventArgs e)
        {
            // Confirmation uses the number of checked rows, so three rows give a prompt for 3. An
            // empty selection returns after the prompt without calling the service.
            var selected = _virtualNavigator.GetSelectedRow(false).Cast<RestaurantWaiterDeviceModel>().ToList();
            if (!PopUp.ShowConfirmDelete(selected.Count)) return;
            if (selected.Count == 0) return;

            if (_service.DeleteRestaurantWaiterDevices(selected.ToArray()))
            {
                // A successful multi-row delete reloads the whole grid through Search instead of
                // removing the rows one by one.
                Search();
            }
            else
            {
                new PopUp(TypePopUp.Error, NerpLabels._Labels.Labels.DeleteError, this).ShowEx();
            }
        }

        private void btnAddClick(object sender, RoutedEventArgs e)
        {
            // A new model with ID 0 opens the wizard without the Update step type. The returned
            // model is ignored and Search always runs, so the grid reloads whether the wizard
            // saved, was cancelled or failed.
            addOrUpdate(new Wizard_RestaurantWaiterDevice(new RestaurantWaiterDeviceModel(), NerpLabels._Labels.Labels.RestaurantWaiterDevices, _service, _client), NerpLabels._Labels.Labels.Edit_Img.ToBitmap());
            Search();
        }

        private void btnClearClick(object sender, RoutedEventArgs e)
        {
            // The buttons are turned off while the filter fields and the grid are cleared, and
            // turned back on afterwards.
            ButtonEnable(false);
            ClearFieldFilter();
            ButtonEnable(true);
        }

        private void btnSearchClick(object sender, RoutedEventArgs e)
        {
            Search();
        }

        private RestaurantWaiterDeviceModel addOrUpdate(AncestralStepWizard ancestralStepWizard, Bitmap logo)
        {
            PageWizard wizard = new PageWizard(this, ancestralStepWizard, NerpLabels._Labels.Labels.RestaurantWaiterDevices, logo, UtilityModules.CanSave);
            // ShowDialog blocks until the wizard closes. Only a true result goes on, and a false
            // or null result returns null with no message.
            bool? dialogResult = wizard.ShowDialog();
            if (dialogResult != null && dialogResult.Value)
            {
                if (wizard.TryGetModel(out RestaurantWaiterDeviceModel tnkDefinition))
                {
                    AddOrUpdateRestaurantWaiterDeviceResponse response = _service.AddOrUpdateRestaurantWaiterDevice(tnkDefinition);
                    // All three checks must pass to return the saved device. A response whose
                    // Result is true but which carries no model still counts as a failure and
                    // shows the error popup.
                    if (response != null && response.Result && response.RestaurantWaiterDeviceModel != null)
                    {
                        return response.RestaurantWaiterDeviceModel;
                    }
                    else
                    {
                        // The error popup shows the server exception's message when it has text,
                        // and the generic add-or-update error when the message is missing or
                        // blank.
                        string ex = response?.Ex?.Message;
                        new PopUp(TypePopUp.Error, string.IsNullOrWhiteSpace(ex) ? NerpLabels._Labels.Labels.AddOrUpdateError : ex, this).ShowEx();
                    }
                }
                else
                {
                    new PopUp(TypePopUp.Error, NerpLabels._Labels.Labels.AddOrUpdateError, this).ShowEx();
                }
            }
            return null;
        }
        #endregion

        protected override void OnDispose()
        {
            // The navigator is disposed before the fields are cleared, so its resources are
            // released together with the page.
            _virtualNavigator.Dispose();
            _virtualNavigator = null;
            _provider = null;
        }

        protected override void OnFinalize()
        {

        }
    }
}
