/*
 * Lists restaurant totem devices in a paged grid, filters them, and lets the user add, edit,
 * delete and export them. The filter panel and buttons are built by the overrides the base page
 * calls. The provider gets GetFilter as a delegate, so it reads the current filter values each
 * time the grid fetches rows. Add and edit both go through addOrUpdate, which opens the wizard in
 * a modal page and saves its model through the service. After a change, the grid is refreshed or
 * updated in place.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Client.ObjectProviders;
using Client.Services;
using SolteRel.Utility;
using Common.Helper;
using Common.Helper.Extention;
using Common.Model;
using Common.Model.Filter;
using Common.Service.ServiceHelper;
using NerpLabels._Labels;
using VisualApplicationFramework;
using VisualApplicationFramework.Controls.CustomControl;
using VisualApplicationFramework.Controls.Virtualization;
using VisualApplicationFramework.Wizard;

namespace Client.Modules._RestaurantTotemDevices
{
    public partial class RestaurantTotemDevices : PageAncestralNavigator
    {
        #region variables

        /// <summary>
        /// Filter inputs, created in CreateFastTabFilter and read by GetFilter and
        /// ClearFieldFilter, which null-check them because they may not exist yet.
        /// </summary>
        private TextBox _txtDeviceCode;
        private TextBox _txtHardwareId;
        private CheckBox _chkEnabled;

        private readonly Services.Service _service;

        private VisualApplicationFramework.Controls.CustomControl.VirtualRepeater<RestaurantTotemDeviceModel> _virtualNavigator;
        private RestaurantTotemDevicesProvider _provider;
        /// <summary>
        /// Kept so it can be passed on to each wizard; the service wraps the same client.
        /// </summary>
        private readonly CR_ClientManagerService.ClientManagerService _client;
        #endregion

        #region Constructor

        public RestaurantTotemDevices(string namePage, CR_ClientManagerService.ClientManagerService clientManager)
            : base(
                Labels.RestaurantTotemDevices,
                Labels.DeviceTotem_Img,
                namePage,
                UtilityModules.CanAdd,
                UtilityModules.CanDelete)
        {
            InitializeComponent();

            _client = clientManager;
            _service = new Services.Service(_client);

            // GetFilter is passed as a callback rather than a value, so each fetch sees whatever
            // the filter fields hold at that moment.
            _provider = new RestaurantTotemDevicesProvider(_service, GetFilter);
        }

        #endregion

        #region AbstractMethod

        protected override void CreateButton(WrapPanel wrapPanel)
        {
            // IsDefault makes Enter in the filter fields run a search.
            _btnSearch = wrapPanel.AddButton(Labels.Search, Labels.Search_Img, ButtonDictionary.ButtonAction,
                ImageDictionary.Normal, LabelDictionary.L_avant_defaut);
            _btnSearch.Click += btnSearchClick;
            _btnSearch.IsDefault = true;

            _btnClear = wrapPanel.AddButton(Labels.Clear, Labels.Clear_Img, ButtonDictionary.ButtonAction,
                ImageDictionary.Normal, LabelDictionary.L_avant_defaut);
            _btnClear.Click += btnClearClick;

            _btnAdd = wrapPanel.AddButton(Labels.Add, Labels.Add_Img, ButtonDictionary.ButtonAction,
                ImageDictionary.Normal, LabelDictionary.L_avant_defaut);
            _btnAdd.Click += btnAddClick;

            _btnDeleteTop = wrapPanel.AddButton(Labels.Delete, Labels.Delete_Img, ButtonDictionary.ButtonAction,
                ImageDictionary.Normal, LabelDictionary.L_avant_defaut);
            _btnDeleteTop.Click += btnDeleteTopClick;

            _btnExport = wrapPanel.AddButton(Labels.Export, Labels.Export_Img, ButtonDictionary.ButtonAction,
                ImageDictionary.Normal, LabelDictionary.L_avant_defaut);
            _btnExport.Click += btnExportClick;
        }

        protected override void CreateFastTabFilter(WrapPanel wrapPanel)
        {
            _txtDeviceCode = wrapPanel.AddTextBox(Labels.DeviceCode, TextBoxDictionary.Normal,
                LabelDictionary.Normal);
            _txtHardwareId = wrapPanel.AddTextBox(Labels.HardwareId, TextBoxDictionary.Normal,
                LabelDictionary.Normal);
            _chkEnabled = wrapPanel.AddCheckBox(Labels.Enabled, LabelDictionary.Normal,
                CheckBoxDictionary.Normal, true, false, false);
            // Three-state lets the filter leave Enabled unset: the indeterminate state puts null
            // into filter.Enabled, unlike checked (true) or unchecked (false).
            _chkEnabled.IsThreeState = true;
            _chkEnabled.IsChecked = null;
        }

        protected override void CreateVirtualNavigator()
        {
            // The repeater takes the provider for data, InitColumnsBinding for its columns and
            // Search as a callback.
            _virtualNavigator =
                new VirtualRepeater<RestaurantTotemDeviceModel>(_provider, InitColumnsBinding, 100, true, Search);
            DetailBlock.Children.Add(_virtualNavigator);
        }

        protected override void InitColumnsBinding(DataGridCustom gridView)
        {
            // Unlabelled 30-pixel checkbox column bound to "Selected"; GetSelectedRow reads it for
            // the top delete button.
            gridView.Columns.Add(new
                VisualApplicationFramework.Controls.CustomControl.CustomDateColums.DataGridCheckBoxColumnCustom("Selected", "",
                    new DataGridLength(30, DataGridLengthUnitType.Pixel), false, true, gridView, SelectorHandler));

            // Star widths share the space left after the fixed 30 + 50 + 50 = 130 pixels: 1 + 1.6
            // + 1 + 1.2 + 0.6 = 5.4 stars, so HardwareId gets 1.6 / 5.4, about 30% of it.
            gridView.Columns.Add(new
                VisualApplicationFramework.Controls.CustomControl.CustomDateColums.DataGridColumnTxt("DeviceCode",
                    Labels.DeviceCode,
                    new DataGridLength(1, DataGridLengthUnitType.Star), true));
            gridView.Columns.Add(new
                VisualApplicationFramework.Controls.CustomControl.CustomDateColums.DataGridColumnTxt("HardwareId",
                    Labels.HardwareId,
                    new DataGridLength(1.6, DataGridLengthUnitType.Star), true));
            gridView.Columns.Add(new
                VisualApplicationFramework.Controls.CustomControl.CustomDateColums.DataGridColumnTxt("_CashBarrierName",
                    Labels.CashBarrier,
                    new DataGridLength(1, DataGridLengthUnitType.Star), true));
            gridView.Columns.Add(new
                VisualApplicationFramework.Controls.CustomControl.CustomDateColums.DataGridColumnTxt("Description",
                    Labels.Description,
                    new DataGridLength(1.2, DataGridLengthUnitType.Star), true));
            gridView.Columns.Add(new
                VisualApplicationFramework.Controls.CustomControl.CustomDateColums.DataGridCheckBoxColumnCustom("Enabled",
                    Labels.Enabled,
                    new DataGridLength(0.6, DataGridLengthUnitType.Star), true, false, gridView));

            // Row buttons act on the repeater's CurrentItem, not on the checked rows.
            _btnEditRow = new VisualApplicationFramework.Controls.CustomControl.CustomDateColums.DataGridColumnButtonCustom(
                Labels.Edit_Img, new DataGridLength(50, DataGridLengthUnitType.Pixel),
                ButtonDictionary.ButtonInList);
            gridView.Columns.Add(_btnEditRow);
            _btnEditRow.OnClick += btnEditRow;

            _btnDeleteRow = new VisualApplicationFramework.Controls.CustomControl.CustomDateColums.DataGridColumnButtonCustom(
                Labels.Delete_Img, new DataGridLength(50, DataGridLengthUnitType.Pixel),
                ButtonDictionary.ButtonInList);
            gridView.Columns.Add(_btnDeleteRow);
            _btnDeleteRow.OnClick += btnDeleteRow;
        }

        protected override void ClearFieldFilter()
        {
            if (_txtDeviceCode != null) _txtDeviceCode.Text = null;
            if (_txtHardwareId != null) _txtHardwareId.Text = null;
            if (_chkEnabled != null) _chkEnabled.IsChecked = null;
            // Clearing the fields also empties the grid, so no rows remain from a filter that no
            // longer shows.
            _virtualNavigator?.Clear();
        }

        protected override Common.Model.Filter.GenericFilter GetFilter()
        {
            var filter = new Common.Model.Filter.RestaurantTotemDevicesFilter("", null, false, false);

            // Invoke runs synchronously on the UI thread, so the controls are read on their own
            // thread and the filter is filled before it is returned, even when the provider calls
            // this from another thread.
            Dispatcher.Invoke(new Action(() =>
            {
                filter.DeviceCode = _txtDeviceCode?.Text;
                filter.HardwareId = _txtHardwareId?.Text;
                filter.Enabled = _chkEnabled?.IsChecked;
            }));

            return filter;
        }

        protected override void Search()
        {
            try
            {
                // The buttons are disabled while the grid reloads so a second search, add or
                // delete cannot start mid-refresh. They are enabled again even when the refresh
                // throws.
                ButtonEnable(false);
                _virtualNavigator.Refresh();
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

        protected override void ButtonEnable(bool enable)
        {
            // BeginInvoke only queues the change and returns at once, so it can be called from any
            // thread; enable and disable calls take effect in the order they were queued.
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

        #endregion

        #region Private Methods

        #endregion

        #region Events

        private void btnDeleteRow(object sender, RoutedEventArgs e)
        {
            // The user confirms before the current row is checked, so a null CurrentItem returns
            // only after the prompt.
            if (!PopUp.ShowConfirmDelete(1))
                return;

            var model = _virtualNavigator.CurrentItem;
            if (model == null) return;

            // The single row is wrapped in an array because the service deletes in batches, like
            // the top delete button.
            if (_service.DeleteRestaurantTotemDevices(new[] { model }))
            {
                // The refresh is queued on the dispatcher, so it runs after this click handler
                // returns, not inside it.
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
                new PopUp(TypePopUp.Error, Labels.DeleteError, this).ShowEx();
            }
        }

        private void btnEditRow(object sender, RoutedEventArgs e)
        {
            // The device is fetched again by ID, so the wizard edits the stored record rather than
            // the grid's row object.
            var updatemodel = _service.GetRestaurantTotemDevice(_virtualNavigator.CurrentItem.ID);

            if (updatemodel != null)
            {
                var saved = addOrUpdate(new Wizard.Wizard_RestaurantTotemDevice(updatemodel, Labels.RestaurantTotemDevices, _service, _client), Labels.Edit_Img.ToBitmap());
                // The grid is updated with the saved model, only when the dialog was saved.
                if (saved != null)
                    _virtualNavigator.UpdateGrid(saved);
            }
        }

        private void btnExportClick(object sender, RoutedEventArgs e)
        {
            Export<RestaurantTotemDeviceModel>(_virtualNavigator);
        }

        private void btnDeleteTopClick(object sender, RoutedEventArgs e)
        {
            // GetSelectedRow(false) returns the rows checked in the Selected column; the prompt
            // shows their count.
            var models = _virtualNavigator.GetSelectedRow(false).Cast<RestaurantTotemDeviceModel>().ToList();

            if (!PopUp.ShowConfirmDelete(models.Count)) return;
            if (models.Count == 0) return;

            if (_service.DeleteRestaurantTotemDevices(models.ToArray()))
            {
                // A top delete can remove several rows, so the whole grid is searched again
                // instead of removing rows one by one.
                Search();
            }
            else
            {
                new PopUp(TypePopUp.Error, Labels.DeleteError, this).ShowEx();
            }
        }

        private void btnAddClick(object sender, RoutedEventArgs e)
        {
            // The returned model is ignored, and Search reloads the grid whether the dialog was
            // saved, cancelled or failed.
            addOrUpdate(new Wizard.Wizard_RestaurantTotemDevice(new RestaurantTotemDeviceModel(), Labels.RestaurantTotemDevices, _service, _client), Labels.Edit_Img.ToBitmap());
            Search();
        }

        private void btnClearClick(object sender, RoutedEventArgs e)
        {
            // Clear disables and re-enables the buttons like Search, but both changes are queued
            // asynchronously.
            ButtonEnable(false);
            ClearFieldFilter();
            ButtonEnable(true);
        }

        private void btnSearchClick(object sender, RoutedEventArgs e)
        {
            Search();
        }

        /// <summary>
        /// Returns the model saved by the service, or null when the dialog is cancelled, no model
        /// comes back, or saving fails. Each failure shows its own error popup first.
        /// </summary>
        private RestaurantTotemDeviceModel addOrUpdate(AncestralStepWizard ancestralStepWizard, System.Drawing.Bitmap logo)
        {
            var page = new PageWizard(this, ancestralStepWizard, Labels.RestaurantTotemDevices,
                logo,
                UtilityModules.CanSave, false, WindowsDictionary.Maximized);

            // ShowDialog blocks until the wizard page closes; only a true result goes on to save.
            if (page.ShowDialog().Value)
            {
                if (page.TryGetModel<RestaurantTotemDeviceModel>(out var model))
                {
                    var serviceResponse = _service.AddOrUpdateRestaurantTotemDevice(model);

                    // Saving counts only when a response came back, its Result is true and it
                    // carries the stored model; that model, not the edited one, is returned so the
                    // grid shows server values.
                    if (serviceResponse != null && serviceResponse.Result && serviceResponse.RestaurantTotemDeviceModel != null)
                    {
                        return serviceResponse.RestaurantTotemDeviceModel;
                    }
                    else
                    {
                        // The error popup shows the service's exception message when one exists;
                        // otherwise it shows the generic add-or-update label.
                        var msg = serviceResponse?.Ex?.Message;
                        new PopUp(TypePopUp.Error,
                            string.IsNullOrWhiteSpace(msg) ? Labels.AddOrUpdateError : msg,
                            this).ShowEx();
                    }
                }
                else
                {
                    new PopUp(TypePopUp.Error, Labels.AddOrUpdateError, this).ShowEx();
                }
            }

            return null;
        }

        #endregion

        #region Dispose

        protected override void OnDispose()
        {
            // The repeater is disposed and the references dropped, so any later Search or row
            // handler on this page would hit a null repeater.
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
