/*
 * Lists restaurant table devices in a virtualized grid, filtered by device code, hardware id and
 * an optional enabled flag, and lets the user add, edit, delete and export them. The override
 * methods build the toolbar buttons, the filter fields and the grid columns. The grid asks the
 * provider for rows, and the provider reads the current filter through the GetFilter delegate. Add
 * and edit go through addOrUpdate, which shows the device wizard as a modal dialog and saves the
 * model it returns through the shared Service. Deletes go straight to the service and then reload
 * the grid.
 */
using Client.ObjectProviders;
using Client.Services;
using CR_ClientManagerService;
using SolteRel.Utility;
using NerpLabels._Labels;
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Common.GlobalProperties;
using Common.Helper;
using Common.Helper.Extention;
using Common.Model;
using Common.Model.Filter;
using Common.Service.ServiceModel.Restaurant.Response;
using VisualApplicationFramework;
using VisualApplicationFramework.Controls.CustomControl;
using VisualApplicationFramework.Controls.CustomControl.CustomDateColums;
using VisualApplicationFramework.Controls.Virtualization;
using ButtonDictionary = VisualApplicationFramework.ButtonDictionary;
using CheckBoxDictionary = VisualApplicationFramework.CheckBoxDictionary;
using Bitmap = System.Drawing.Bitmap;
using TabControlDictionary = VisualApplicationFramework.TabControlDictionary;
using TabItemDictionary = VisualApplicationFramework.TabItemDictionary;
using WindowsDictionary = VisualApplicationFramework.WindowsDictionary;
using WrapPanelDictionary = VisualApplicationFramework.WrapPanelDictionary;

namespace Client.Modules._RestaurantTableDevices;

/// <summary>
/// Restaurant Table Devices Master Page
/// </summary>
public partial class RestaurantTableDevices : PageAncestralNavigator
{
    #region Members

    /// <summary>
    /// Filter controls stay null until CreateFastTabFilter runs, which is why ClearFieldFilter and
    /// GetFilter check them for null.
    /// </summary>
    private TextBox _txtDeviceCode;
    private TextBox _txtHardwareId;
    private CheckBox _chkEnabled;

    #endregion  //Members

    #region Property

    private Service _service;
    /// <summary>
    /// Created in CreateVirtualNavigator and disposed and set to null in OnDispose, so the handlers
    /// below expect it to exist between those two calls.
    /// </summary>
    private VirtualRepeater<RestaurantTableDeviceModel> _virtualNavigator = null;
    private RestaurantTableDevicesProvider _provider = null;
    private ClientManagerService _client;

    #endregion //Property
    #region Constructor

    /// <summary>
    /// RestaurantTableDevices
    /// </summary>
    public RestaurantTableDevices(string namePage, ClientManagerService clientManager) : base(Labels.RestaurantTableDevices, Labels.DeviceTable_Img, namePage, UtilityModules.CanAdd, UtilityModules.CanDelete)
    {
        InitializeComponent();
        _client = clientManager;
        _service = new Service(_client);
        // The provider gets GetFilter as a delegate rather than a filter value, so the filter is
        // read from the fields whenever the provider calls it, not once here.
        _provider = new RestaurantTableDevicesProvider(_service, GetFilter);
    }

    #endregion //Constructor
    #region Protected

    protected override void CreateButton(WrapPanel wrapPanel)
    {
        _btnSearch = CiD.AddButton(wrapPanel, Labels.Search, Labels.Search_Img, ButtonDictionary.Medium, ImageDictionary.LitleMedium, LabelDictionary.Normal);
        _btnSearch.Click += btnSearchClick;
        // IsDefault lets the Enter key start a search from anywhere on the page.
        _btnSearch.IsDefault = true;
        _btnClear = CiD.AddButton(wrapPanel, Labels.Clear, Labels.Clear_Img, ButtonDictionary.Medium, ImageDictionary.LitleMedium, LabelDictionary.Normal);
        _btnClear.Click += btnClearClick;
        _btnAdd = CiD.AddButton(wrapPanel, Labels.Add, Labels.Add_Img, ButtonDictionary.Medium, ImageDictionary.LitleMedium, LabelDictionary.Normal);
        _btnAdd.Click += btnAddClick;
        _btnDeleteTop = CiD.AddButton(wrapPanel, Labels.Delete, Labels.Delete_Img, ButtonDictionary.Medium, ImageDictionary.LitleMedium, LabelDictionary.Normal);
        _btnDeleteTop.Click += btnDeleteTopClick;
        _btnExport = CiD.AddButton(wrapPanel, Labels.Export, Labels.Export_Img, ButtonDictionary.Medium, ImageDictionary.LitleMedium, LabelDictionary.Normal);
        _btnExport.Click += btnExportClick;
    }

    protected override void CreateFastTabFilter(WrapPanel wrapPanel)
    {
        _txtDeviceCode = CiD.AddTextBox(wrapPanel, Labels.DeviceCode, TextBoxDictionary.Normal, LabelDictionary.Column100);
        _txtHardwareId = CiD.AddTextBox(wrapPanel, Labels.HardwareId, TextBoxDictionary.Normal, LabelDictionary.Column100);
        _chkEnabled = CiD.AddCheckBox(wrapPanel, Labels.Enabled, LabelDictionary.Column100, CheckBoxDictionary.Normal, true, false, false);
        // Three states let null mean "don't filter on Enabled"; true or false limits the rows to
        // that value. It starts as null, and ClearFieldFilter resets it to null.
        _chkEnabled.IsThreeState = true;
        _chkEnabled.IsChecked = null;
    }

    protected override void CreateVirtualNavigator()
    {
        _virtualNavigator = new VirtualRepeater<RestaurantTableDeviceModel>(_provider, InitColumnsBinding, 100, true, Search);
        DetailBlock.Children.Add(_virtualNavigator);
    }

    protected override void InitColumnsBinding(DataGridCustom gridView)
    {
        // Rows ticked in this "Selected" column are the ones btnDeleteTopClick reads through
        // GetSelectedRow.
        gridView.Columns.Add(
            new DataGridCheckBoxColumnCustom("Selected", "",
                new DataGridLength(30, DataGridLengthUnitType.Pixel), false, true, gridView, base.SelectorHandler, 0, null,
                null, false));

        gridView.Columns.Add(
            new DataGridColumnTxt("DeviceCode", Labels.DeviceCode, new DataGridLength(1, DataGridLengthUnitType.Star), true,
                "", BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged, 0, null, 0, 
                null, null, null,
                null));

        gridView.Columns.Add(
            new DataGridColumnTxt("HardwareId", Labels.HardwareId, new DataGridLength(1.6, DataGridLengthUnitType.Star), true,
                "", BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged, 0, null, 0,
                null, null, null,
                null));

        gridView.Columns.Add(
            new DataGridColumnTxt("_HallName", Labels.RestaurantHalls, new DataGridLength(0.8, DataGridLengthUnitType.Star), true,
                "", BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged, 0, null, 0,
                null, null, null,
                null));

        gridView.Columns.Add(
            new DataGridColumnTxt("_TableName", Labels.RestaurantTable, new DataGridLength(0.8, DataGridLengthUnitType.Star), true,
                "", BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged, 0, null, 0,
                null, null, null,
                null));
        
        gridView.Columns.Add(
            new DataGridColumnTxt("Description", Labels.Description, new DataGridLength(1.2, DataGridLengthUnitType.Star), true,
                "", BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged, 0, null, 0,
                null, null, null,
                null));

        gridView.Columns.Add(
            new DataGridCheckBoxColumnCustom("Enabled", Labels.Enabled, new DataGridLength(0.6, DataGridLengthUnitType.Star), true, false,
                gridView, null, 0, null, null, false)); 

        // The per-row edit and delete buttons act on the grid's CurrentItem, not on the ticked
        // rows.
        _btnEditRow = new DataGridColumnButtonCustom(Labels.Edit_Img, 
            new DataGridLength(50, DataGridLengthUnitType.Pixel), ButtonDictionary.Minimal, false, null, null, null, null, "");
        gridView.Columns.Add(_btnEditRow);
        _btnEditRow.OnClick += btnEditRow;

        _btnDeleteRow = new DataGridColumnButtonCustom(Labels.Delete_Img, new DataGridLength(50, DataGridLengthUnitType.Pixel),
            ButtonDictionary.Minimal, false, null, null, null, null, "");
        gridView.Columns.Add(_btnDeleteRow);
        _btnDeleteRow.OnClick += btnDeleteRow;
    }

    protected override void ClearFieldFilter()
    {
        if (_txtDeviceCode != null) _txtDeviceCode.Text = null;
        if (_txtHardwareId != null) _txtHardwareId.Text = null;
        if (_chkEnabled != null) _chkEnabled.IsChecked = null;
        // Clearing the filter also empties the grid; rows come back only on the next search.
        _virtualNavigator?.Clear();
    }

    protected override GenericFilter GetFilter()
    {
        // Dispatcher.Invoke runs the block on the UI thread and waits for it, so the fields can be
        // read even when the provider calls from another thread. For example, code "T1", empty
        // hardware id and an unchecked-state null give DeviceCode "T1", HardwareId "" and Enabled
        // null.
        RestaurantTableDevicesFilter filter = new RestaurantTableDevicesFilter("", null, false, false);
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
            // Buttons are disabled while Refresh runs so a second search or delete cannot start at
            // the same time. If Refresh throws, the error is logged and the buttons are enabled
            // again in finally.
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
        // BeginInvoke queues the change on the UI thread and returns at once, so this can be
        // called from any thread and the button states change later, in the order they were
        // queued.
        Dispatcher.BeginInvoke((Action)(() =>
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

    private void btnDeleteRow(object sender, RoutedEventArgs e)
    {
        // The user confirms first; only then is the current row checked, and a missing row ends
        // the handler silently.
        if (!PopUp.ShowConfirmDelete(1)) return;
        var rowToDelete = (RestaurantTableDeviceModel)_virtualNavigator.CurrentItem;
        if (rowToDelete == null) return;
        bool result = _service.DeleteRestaurantTableDevices(new RestaurantTableDeviceModel[] { rowToDelete });
        if (result)
            Task.Run(() => { Dispatcher.BeginInvoke((Action)(() => { _virtualNavigator.Refresh(); })); });
        else
        {
            new PopUp(TypePopUp.Normal, Labels.DeleteError, this).ShowEx();
        }
    }

    private void btnEditRow(object sender, RoutedEventArgs e)
    {
        // Editing reloads the device from the service by ID instead of using the grid row, so the
        // wizard starts from the stored values; a null result means nothing opens.
        var tableDevice = _service.GetRestaurantTableDevice(_virtualNavigator.CurrentItem.ID);
        if (tableDevice != null)
        {
            var saved = addOrUpdate(new Wizard.Wizard_RestaurantTableDevice(tableDevice, Labels.RestaurantTableDevices, _service, _client),
                Labels.Edit_Img.ToBitmap());
            // The grid row is updated with the saved model only; nothing changes when the dialog
            // was cancelled or the save failed.
            if (saved != null)
                _virtualNavigator.UpdateGrid(saved);
        }
    }

    private void btnExportClick(object sender, RoutedEventArgs e)
    {
        Export<RestaurantTableDeviceModel>(_virtualNavigator);
    }

    private void btnDeleteTopClick(object sender, RoutedEventArgs e)
    {
        // The count of ticked rows goes into the confirmation prompt; with zero rows the handler
        // returns after the prompt without calling the service.
        var devices = _virtualNavigator.GetSelectedRow(false).Cast<RestaurantTableDeviceModel>().ToList();
        if (!PopUp.ShowConfirmDelete(devices.Count)) return;
        if (devices.Count == 0) return;
        bool result = _service.DeleteRestaurantTableDevices(devices.ToArray());
        if (result)
        {
            // A successful bulk delete reruns the whole search so the removed rows leave the grid.
            Search();
        }
        else
        {
            new PopUp(TypePopUp.Normal, Labels.DeleteError, this).ShowEx();
        }
    }

    private void btnAddClick(object sender, RoutedEventArgs e)
    {
        // A new model has ID 0, which puts the wizard in insert mode; the search after it runs
        // whether the dialog was saved, cancelled or failed.
        addOrUpdate(new Wizard.Wizard_RestaurantTableDevice(new RestaurantTableDeviceModel(), Labels.RestaurantTableDevices, _service, _client),
            Labels.Edit_Img.ToBitmap());
        Search();
    }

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

    private RestaurantTableDeviceModel addOrUpdate(AncestralStepWizard ancestralStepWizard, Bitmap logo)
    {
        // Returns the model saved by the service, or null when the dialog is cancelled, no model
        // comes back or the save fails.
        var pageWizard = new PageWizard(this, ancestralStepWizard, Labels.RestaurantTableDevices, logo, UtilityModules.CanSave, false, WindowsDictionary.Normal);
        if (pageWizard.ShowDialog().Value)
        {
            // When the wizard does not yield a model after OK, a generic error is shown and null
            // is returned.
            if (pageWizard.TryGetModel<RestaurantTableDeviceModel>(out RestaurantTableDeviceModel model))
            {
                AddOrUpdateRestaurantTableDeviceResponse response = _service.AddOrUpdateRestaurantTableDevice(model);
                // The save counts only when the response exists, Result is true and it carries a
                // model. That returned model, not the one sent, goes back to the caller.
                if (response != null && response.Result && response.RestaurantTableDeviceModel != null) return response.RestaurantTableDeviceModel;
                string ex = response?.Ex?.Message;
                // The server's exception message is shown when there is one; otherwise the generic
                // add-or-update label is used.
                new PopUp(TypePopUp.Normal, string.IsNullOrWhiteSpace(ex) ? Labels.AddOrUpdateError : ex, this).ShowEx();
            }
            else
            {
                new PopUp(TypePopUp.Normal, Labels.AddOrUpdateError, this).ShowEx();
            }
        }

        return null;
    }

    #endregion //Protected
    protected override void OnDispose()
    {
        // Releases the grid and drops the references; the handlers that use _virtualNavigator must
        // not run after this.
        _virtualNavigator.Dispose();
        _virtualNavigator = null;
        _provider = null;
    }

    protected override void OnFinalize()
    {
    }
}
