/*
 * Lists restaurant kitchen devices in a paged grid and lets the user search, add, edit, delete and
 * export them. The filter fields (device code, hardware id and a three-state enabled box) are read
 * by GetFilter, which the provider calls back to fetch rows for the VirtualRepeater grid. Search
 * refreshes that grid while the toolbar buttons are disabled. Add and edit open
 * Wizard_RestaurantKitchenDevice in a modal PageWizard through addOrUpdate, which saves the result
 * through the shared Service. Deletes go through the same service, either for the current row or
 * for the ticked rows.
 */
using Client.Modules._RestaurantKitchenDevices.Wizard;
using Client.ObjectProviders;
using Client.Services;
using SolteRel.Utility;
using Common.Helper;
using Common.Helper.Extention;
using Common.Model;
using Common.Model.Filter;
using CR_ClientManagerService;
using VisualApplicationFramework;
using _Labels = NerpLabels._Labels.Labels;
using System;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace Client.Modules._RestaurantKitchenDevices
{
    public partial class RestaurantKitchenDevices : VisualApplicationFramework.PageAncestralNavigator
    {
        private TextBox _txtDeviceCode = null;
        private TextBox _txtHardwareId = null;
        private CheckBox _chkEnabled = null;
        /// <summary>
        /// One Service instance, built on the client manager, is shared by the provider, the
        /// wizards and the delete calls.
        /// </summary>
        private Services.Service _service = null;
        private VisualApplicationFramework.Controls.CustomControl.VirtualRepeater<RestaurantKitchenDeviceModel> _virtualNavigator = null;
        private Client.ObjectProviders.RestaurantKitchenDevicesProvider _provider = null;
        /// <summary>
        /// Kept so it can be passed on to each wizard this page opens.
        /// </summary>
        private CR_ClientManagerService.ClientManagerService _client;

        public RestaurantKitchenDevices(string namePage, CR_ClientManagerService.ClientManagerService clientManager)
            : base(_Labels.RestaurantKitchenDevices, _Labels.DeviceKitchen_Img, namePage, UtilityModules.CanAdd, UtilityModules.CanDelete, false)
        {
            InitializeComponent();

            _client = clientManager;
            _service = new Services.Service(_client);
            // The provider gets GetFilter as a callback, so each fetch uses whatever the filter
            // controls hold at that moment.
            _provider = new Client.ObjectProviders.RestaurantKitchenDevicesProvider(_service, GetFilter);
        }

        protected override void CreateButton(WrapPanel wrapPanel)
        {
            _btnSearch = wrapPanel.AddButton(_Labels.Search, _Labels.Search_Img);
            _btnSearch.Click += btnSearchClick;
            _btnSearch.IsDefault = true;

            _btnClear = wrapPanel.AddButton(_Labels.Clear, _Labels.Clear_Img);
            _btnClear.Click += btnClearClick;

            _btnAdd = wrapPanel.AddButton(_Labels.Add, _Labels.Add_Img);
            _btnAdd.Click += btnAddClick;

            _btnDeleteTop = wrapPanel.AddButton(_Labels.Delete, _Labels.Delete_Img);
            _btnDeleteTop.Click += btnDeleteTopClick;

            _btnExport = wrapPanel.AddButton(_Labels.Export, _Labels.Export_Img);
            _btnExport.Click += btnExportClick;
        }

        protected override void CreateFastTabFilter(WrapPanel wrapPanel)
        {
            _txtDeviceCode = wrapPanel.AddTextBox(_Labels.DeviceCode);
            _txtHardwareId = wrapPanel.AddTextBox(_Labels.HardwareId);
            _chkEnabled = wrapPanel.AddCheckBox(_Labels.Enabled);
            // Three-state lets the enabled filter be left unset: null is the starting value and
            // the one ClearFieldFilter restores, and it is copied as-is into filter.Enabled.
            _chkEnabled.IsThreeState = true;
            _chkEnabled.IsChecked = null;
        }

        protected override void CreateVirtualNavigator()
        {
            // Search is handed to the repeater as a callback, so the repeater can start the same
            // refresh path as the Search button.
            _virtualNavigator = new VisualApplicationFramework.Controls.CustomControl.VirtualRepeater<RestaurantKitchenDeviceModel>(_provider, InitColumnsBinding, 100, true, Search);
            DetailBlock.Children.Add(_virtualNavigator);
        }

        protected override void InitColumnsBinding(VisualApplicationFramework.Controls.CustomControl.DataGridCustom gridView)
        {
            // The "Selected" tick column with SelectorHandler marks rows for selection and has no
            // header text.
            gridView.Columns.Add(new VisualApplicationFramework.Controls.CustomControl.CustomDateColums.DataGridCheckBoxColumnCustom("Selected", "", new System.Windows.Controls.DataGridLength(30, DataGridLengthUnitType.Pixel), false, true, gridView, SelectorHandler));
            gridView.Columns.Add(new VisualApplicationFramework.Controls.CustomControl.CustomDateColums.DataGridColumnTxt("DeviceCode", _Labels.DeviceCode, new System.Windows.Controls.DataGridLength(1, DataGridLengthUnitType.Star), true));
            gridView.Columns.Add(new VisualApplicationFramework.Controls.CustomControl.CustomDateColums.DataGridColumnTxt("HardwareId", _Labels.HardwareId, new System.Windows.Controls.DataGridLength(1.6, DataGridLengthUnitType.Star), true));
            // Bound to the model's _PrinterName property and shown under the kitchen station
            // label.
            gridView.Columns.Add(new VisualApplicationFramework.Controls.CustomControl.CustomDateColums.DataGridColumnTxt("_PrinterName", _Labels.KitchenStation, new System.Windows.Controls.DataGridLength(1, DataGridLengthUnitType.Star), true));
            gridView.Columns.Add(new VisualApplicationFramework.Controls.CustomControl.CustomDateColums.DataGridColumnTxt("Description", _Labels.Description, new System.Windows.Controls.DataGridLength(1.2, DataGridLengthUnitType.Star), true));
            gridView.Columns.Add(new VisualApplicationFramework.Controls.CustomControl.CustomDateColums.DataGridCheckBoxColumnCustom("Enabled", _Labels.Enabled, new System.Windows.Controls.DataGridLength(0.6, DataGridLengthUnitType.Star), true, false, gridView));

            // The edit and delete row buttons are kept in base-class fields and wired to the row
            // handlers below.
            _btnEditRow = new VisualApplicationFramework.Controls.CustomControl.CustomDateColums.DataGridColumnButtonCustom(_Labels.Edit_Img, new System.Windows.Controls.DataGridLength(50, DataGridLengthUnitType.Pixel));
            gridView.Columns.Add(_btnEditRow);
            _btnEditRow.OnClick += btnEditRow;

            _btnDeleteRow = new VisualApplicationFramework.Controls.CustomControl.CustomDateColums.DataGridColumnButtonCustom(_Labels.Delete_Img, new System.Windows.Controls.DataGridLength(50, DataGridLengthUnitType.Pixel));
            gridView.Columns.Add(_btnDeleteRow);
            _btnDeleteRow.OnClick += btnDeleteRow;
        }

        protected override void ClearFieldFilter()
        {
            // Each control is null-checked, so clearing does not throw if the filter panel or
            // repeater has not been created.
            if (_txtDeviceCode != null) _txtDeviceCode.Text = null;
            if (_txtHardwareId != null) _txtHardwareId.Text = null;
            if (_chkEnabled != null) _chkEnabled.IsChecked = null;
            _virtualNavigator?.Clear();
        }

        protected override GenericFilter GetFilter()
        {
            var filter = new RestaurantKitchenDevicesFilter();
            // The WPF controls are read on their UI thread. Invoke blocks until the lambda has
            // run, so the filter is complete when it is returned, whatever thread called
            // GetFilter.
            this.Dispatcher.Invoke(() =>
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
                // Buttons are disabled before the refresh and re-enabled in finally, so they come
                // back even when Refresh throws.
                ButtonEnable(false);
                _virtualNavigator.Refresh();
            }
            catch (Exception ex)
            {
                // On a failed refresh the exception is only logged.
                Logger.Error(ex);
            }
            finally
            {
                ButtonEnable(true);
            }
        }

        protected override void ButtonEnable(bool enable)
        {
            // BeginInvoke only queues the change on the UI thread and returns at once. It relies
            // on the five buttons already created by CreateButton.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                _btnSearch.IsEnabled = enable;
                _btnClear.IsEnabled = enable;
                _btnAdd.IsEnabled = enable;
                _btnDeleteTop.IsEnabled = enable;
                _btnExport.IsEnabled = enable;
            }));
        }

        protected override object GetVirtualNavigator() => _virtualNavigator;

        #region "Actions"

        private void btnDeleteRow(object sender, RoutedEventArgs e)
        {
            // The user confirms for a single item before the current row is even read; a missing
            // current row then simply ends the handler.
            if (!PopUp.ShowConfirmDelete(1)) return;

            var model = _virtualNavigator.CurrentItem as RestaurantKitchenDeviceModel;
            if (model == null) return;

            // Only the current row is deleted, wrapped in a one-element array for the batch delete
            // call.
            if (_service.DeleteRestaurantKitchenDevices(new[] { model }))
            {
                // The refresh is queued back onto the UI thread from a task, so the click handler
                // returns before the grid reloads.
                Task.Run(() => { Dispatcher.BeginInvoke(new Action(() => { _virtualNavigator.Refresh(); })); });
            }
            else
                new PopUp(TypePopUp.ERROR, _Labels.DeleteError, this).ShowEx();
        }

        private void btnEditRow(object sender, RoutedEventArgs e)
        {
            // The full record is reloaded from the service by the current row's ID, so the wizard
            // edits fresh data rather than the grid's row object.
            var rowSelected = _service.GetRestaurantKitchenDevice(_virtualNavigator.CurrentItem.ID);
            if (rowSelected != null)
            {
                var saved = addOrUpdate(new Wizard_RestaurantKitchenDevice(rowSelected, _Labels.RestaurantKitchenDevices, _service, _client), _Labels.Edit_Img.ToBitmap());
                // The grid is updated with the model the service saved, only when the save
                // succeeded.
                if (saved != null)
                    _virtualNavigator.UpdateGrid(saved);
            }
        }

        private void btnExportClick(object sender, RoutedEventArgs e)
        {
            Export<RestaurantKitchenDeviceModel>(_virtualNavigator);
        }

        private void btnDeleteTopClick(object sender, RoutedEventArgs e)
        {
            // Works on the rows ticked in the Selected column, not on the current row.
            var lista = _virtualNavigator.GetSelectedRow().Cast<RestaurantKitchenDeviceModel>().ToList();
            if (!PopUp.ShowConfirmDelete(lista.Count)) return;
            if (lista.Count == 0) return;

            // On success Search reloads the whole grid, unlike the single-row delete, which
            // refreshes the repeater directly.
            if (_service.DeleteRestaurantKitchenDevices(lista.ToArray()))
            {
                Search();
            }
            else
                new PopUp(TypePopUp.ERROR, _Labels.DeleteError, this).ShowEx();
        }

        private void btnAddClick(object sender, RoutedEventArgs e)
        {
            // The new model has the default ID, so the wizard opens in NEW mode. The saved model
            // is ignored, and Search reloads the grid whether the dialog was saved or cancelled.
            addOrUpdate(new Wizard_RestaurantKitchenDevice(new RestaurantKitchenDeviceModel(), _Labels.RestaurantKitchenDevices, _service, _client), _Labels.Edit_Img.ToBitmap());
            Search();
        }

        private void btnClearClick(object sender, RoutedEventArgs e)
        {
            // Both ButtonEnable calls are queued on the dispatcher in order, so the buttons end
            // enabled after the fields are cleared.
            ButtonEnable(false);
            ClearFieldFilter();
            ButtonEnable(true);
        }

        private void btnSearchClick(object sender, RoutedEventArgs e)
        {
            Search();
        }

        private RestaurantKitchenDeviceModel addOrUpdate(AncestralStepWizard ancestralStepWizard, Bitmap logo)
        {
            // The wizard step is hosted in a modal PageWizard window; ShowDialog blocks until it
            // closes.
            var treeKeyStepWizard = new PageWizard(this, ancestralStepWizard, _Labels.RestaurantKitchenDevices, logo, UtilityModules.CanSave, false);
            if (treeKeyStepWizard.ShowDialog().Value)
            {
                // Reads the model the wizard produced; if none can be read, a generic save error
                // is shown.
                if (treeKeyStepWizard.TryGetModel<RestaurantKitchenDeviceModel>(out RestaurantKitchenDeviceModel wizardModel))
                {
                    var response = _service.AddOrUpdateRestaurantKitchenDevice(wizardModel);
                    // A save counts only when the response exists, reports success and carries the
                    // saved model; anything else falls through to the error popup.
                    if (response != null && response.Result && response.RestaurantKitchenDeviceModel != null)
                        return response.RestaurantKitchenDeviceModel;
                    else
                    {
                        string exMessage = response?.Ex?.Message;
                        // The service's exception message is shown when it has text; otherwise the
                        // generic add-or-update label is used.
                        new PopUp(TypePopUp.ERROR, !string.IsNullOrWhiteSpace(exMessage) ? exMessage : _Labels.AddOrUpdateError, this).ShowEx();
                    }
                }
                else
                    new PopUp(TypePopUp.ERROR, _Labels.AddOrUpdateError, this).ShowEx();
            }
            // Null means cancelled or failed.
            return null;
        }

        #endregion

        #region "Dispose"

        protected override void OnDispose()
        {
            // The repeater is disposed and the references are dropped so the grid and provider can
            // be released with the page.
            _virtualNavigator.Dispose();
            _virtualNavigator = null;
            _provider = null;
        }

        protected override void OnFinalize() { }

        #endregion
    }
}
