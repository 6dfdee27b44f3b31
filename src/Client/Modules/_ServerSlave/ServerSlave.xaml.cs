/*
 * Shows a filterable grid of server slave records and lets the user add, edit, delete and export
 * them. The overrides build the toolbar, the name and type filters and a VirtualRepeater whose
 * ServerSlaveProvider is handed GetFilter to read the current filter values. Search, deletes and
 * saves all finish by refreshing the repeater. Adding and editing both go through addOrUpdate,
 * which shows a wizard dialog, saves its model on a background task and refreshes on the UI
 * thread.
 */
using Client.Modules._ServerSlave.Wizard;
using Client.ObjectProviders;
using Client.Services;
using Common.BindingConverter;
using Common.Enum;
using Common.GlobalProperties;
using Common.Helper;
using Common.Helper.Extention;
using Common.Model;
using Common.Model.Filter;
using Common.Service.ServiceHelper;
using Common.StringFormat;
using SolteRel.Utility;
using NerpLabels._Labels;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using VisualApplicationFramework;
using VisualApplicationFramework.Controls.CustomControl;
using VisualApplicationFramework.Controls.CustomControl.CustomDateColums;
using VisualApplicationFramework.Controls.Virtualization;

namespace Client.Modules._ServerSlave {
  /// <summary>
  /// Logica di interazione per ServerSlave.xaml
  /// </summary>
  public partial class ServerSlave : PageAncestralNavigator {
    /// <summary>
    /// Created in CreateVirtualNavigator and set to null in OnDispose; every search, delete, edit
    /// and export goes through it.
    /// </summary>
    VirtualRepeater<ServerSlaveModel> _virtualNavigator;
    TextBox _txtName;
    ComboBox _cmbServerType;
    ServerSlaveProvider _provider;
    Client.Services.Service _service;
    CR_ClientManagerService.ClientManagerService _client;

    /// <summary>
    /// The service is built before the provider because the provider takes it, together with
    /// GetFilter as a delegate, so the provider can obtain the filter later rather than at
    /// construction.
    /// </summary>
    public ServerSlave(String namePage, CR_ClientManagerService.ClientManagerService client)
      : base(Labels.ServerSlave, Labels.ServerSlave_Img, namePage, SolteRel.Utility.UtilityModules.CanAdd, SolteRel.Utility.UtilityModules.CanDelete, false) {
      this.InitializeComponent();
      _client = client;
      _service = new Client.Services.Service(client);
      _provider = new ServerSlaveProvider(_service, this.GetFilter);
    }

    protected override void AfterLoad(object sender, EventArgs e) {
      base.AfterLoad(sender, e);
    }
    protected override void CreateButton(WrapPanel wrapPanel) {
      // IsDefault makes the Enter key trigger Search while the page has focus.
      _btnSearch = CiD.AddButton(wrapPanel, Labels.Search, Labels.Search_Img, ButtonDictionary.ToolbarSearch, ImageDictionary.NSizeToolbar, LabelDictionary.ToolbarButton);
      _btnSearch.Click += this.btnSearchClick;
      _btnSearch.IsDefault = true;

      _btnClear = CiD.AddButton(wrapPanel, Labels.Clear, Labels.Clear_Img, ButtonDictionary.ToolbarSearch, ImageDictionary.NSizeToolbar, LabelDictionary.ToolbarButton);
      _btnClear.Click += this.btnClearClick;

      _btnAdd = CiD.AddButton(wrapPanel, Labels.Add, Labels.Add_Img, ButtonDictionary.ToolbarSearch, ImageDictionary.NSizeToolbar, LabelDictionary.ToolbarButton);
      _btnAdd.Click += this.btnAddClick;

      _btnDeleteTop = CiD.AddButton(wrapPanel, Labels.Delete, Labels.Delete_Img, ButtonDictionary.ToolbarSearch, ImageDictionary.NSizeToolbar, LabelDictionary.ToolbarButton);
      _btnDeleteTop.Click += this.btnDeleteTopClick;

      _btnExport = CiD.AddButton(wrapPanel, Labels.Export, Labels.Export_Img, ButtonDictionary.ToolbarSearch, ImageDictionary.NSizeToolbar, LabelDictionary.ToolbarButton);
      _btnExport.Click += this.btnExportClick;
    }

    protected override void CreateFastTabFilter(WrapPanel wrapPanel) {
      _txtName = CiD.AddTextBox(wrapPanel, Labels.Name, TextBoxDictionary._1, LabelDictionary.Standard);
      _cmbServerType = CiD.AddComboBox(wrapPanel, Labels.Type, LabelDictionary.Standard, ComboboxDictionary._1);
      // The type combo is filled from the ServerType enum, with the integer of ServerType.Both
      // passed as the extra array argument.
      CiD.AddSourceEnum(_cmbServerType, typeof(ServerType), new int[1] { EnumsExtend.ToInt(ServerType.Both) });
    }

    protected override void CreateVirtualNavigator() {
      // The repeater receives the provider, the column setup and Search as its callback.
      _virtualNavigator = new VirtualRepeater<ServerSlaveModel>(_provider, InitColumnsBinding, 100, true, Search);
      base.DetailBlock.Children.Add(_virtualNavigator);
    }

    protected override void InitColumnsBinding(DataGridCustom gridView) {
      Common.MessageDictionary.MessageDictonaryManager.Instance();
      // The checkbox column binds to Selected, so ticked rows are the ones btnDeleteTopClick
      // collects through GetSelectedRow.
      gridView.Columns.Add(new DataGridCheckBoxColumnCustom("Selected", "", new DataGridLength(30, DataGridLengthUnitType.Pixel), false, true, gridView, SelectorHandler, 0));
      gridView.Columns.Add(new DataGridColumnTxt("_ServerTypeLocal", Labels.Type, new DataGridLength(1.0, DataGridLengthUnitType.Star), true, "", System.Windows.Data.BindingMode.OneWay, System.Windows.Data.UpdateSourceTrigger.PropertyChanged));
      gridView.Columns.Add(new DataGridColumnTxt("Name", Labels.Name, new DataGridLength(1.0, DataGridLengthUnitType.Star), true));
      gridView.Columns.Add(new DataGridColumnTxt("Ip", Labels.Ip, new DataGridLength(1.0, DataGridLengthUnitType.Star), true));
      gridView.Columns.Add(new DataGridColumnTxt("Port", Labels.ServerPort, new DataGridLength(1.0, DataGridLengthUnitType.Star), true));
      gridView.Columns.Add(new DataGridColumnTxt("Import", Labels.Import, new DataGridLength(1.0, DataGridLengthUnitType.Star), true));
      gridView.Columns.Add(new DataGridColumnTxt("Enabled", Labels.Enabled, new DataGridLength(1.0, DataGridLengthUnitType.Star), true));
      // State is shown as text through BindConvEnumToText over Common.Enum.State.
      gridView.Columns.Add(new DataGridColumnTxt("State", Labels.State, new DataGridLength(1.0, DataGridLengthUnitType.Star), true, "", System.Windows.Data.BindingMode.TwoWay, System.Windows.Data.UpdateSourceTrigger.PropertyChanged, 0, new BindConvEnumToText(typeof(Common.Enum.State))));
      gridView.Columns.Add(new DataGridColumnTxt("LastUpdate", Labels.LastUpdate, new DataGridLength(1.0, DataGridLengthUnitType.Star), true, LR_StringFormat.YearMonthDayHourMinutSec));
      gridView.Columns.Add(new DataGridColumnTxt("LastImport", Labels.LastImport, new DataGridLength(1.0, DataGridLengthUnitType.Star), true, LR_StringFormat.YearMonthDayHourMinutSec));

      _btnEditRow = new DataGridColumnButtonCustom(Labels.Edit_Img, new DataGridLength(50, DataGridLengthUnitType.Pixel), ButtonDictionary.ToolbarGrid);
      gridView.Columns.Add(_btnEditRow);
      _btnEditRow.OnClick += editBtn_OnClick;

      _btnDeleteRow = new DataGridColumnButtonCustom(Labels.Delete_Img, new DataGridLength(50, DataGridLengthUnitType.Pixel), ButtonDictionary.ToolbarGrid);
      gridView.Columns.Add(_btnDeleteRow);
      _btnDeleteRow.OnClick += btnDeleteRow;

      // Colours each row as it loads: Active and OnError get their own brushes, and every other
      // state falls to StateInactive. Items that are not ServerSlaveModel keep their default
      // background.
      gridView.LoadingRow += (sender, e) => {
        var x = e.Row.Item as ServerSlaveModel;
        if (x != null) {
          if (x.State == State.Active) {
            e.Row.Background = GlobalProperty.Instance().StateActive;
          } else if (x.State == State.OnError) {
            e.Row.Background = GlobalProperty.Instance().StateOnError;
          } else {
            e.Row.Background = GlobalProperty.Instance().StateInactive;
          }
        }
      };
    }

    /// <summary>
    /// The controls are read inside Dispatcher.Invoke, so the filter can be built from a thread
    /// other than the UI thread. A name that IsNullOrEmpties accepts stays null. An unselected type
    /// also stays null, leaving ServerType unset in the filter.
    /// </summary>
    protected override GenericFilter GetFilter() {
      string name = null;
      ServerType? serverType = null;
      this.Dispatcher.Invoke(() => {
        if (_txtName != null && !_txtName.Text.IsNullOrEmpties()) {
          name = (string)_txtName.Text;
        }
        if (_cmbServerType.SelectedValue != null) {
          // The selected value is converted to an int and then to ServerType.
          serverType = (_cmbServerType.SelectedValue).ToInt().ToEnum<ServerType>();
        }
      });
      ServerSlaveFilter filter = new ServerSlaveFilter(false, false) {
        Name = name,
        ServerType = serverType,
      };
      return filter;
    }
    protected override void Search() {
      try {
        // ButtonEnable posts its changes with BeginInvoke, so the disable and re-enable are queued
        // in order on the dispatcher and do not take effect during Refresh. The re-enable runs in
        // finally, so the buttons are enabled again even when Refresh throws.
        this.ButtonEnable(false);
        _virtualNavigator.Refresh();
      } catch (Exception ex) {
        Logger.Error(ex);
      } finally {
        this.ButtonEnable(true);
      }
    }

    /// <summary>
    /// Only the five toolbar buttons are toggled. The per-row edit and delete columns stay active.
    /// </summary>
    protected override void ButtonEnable(bool enable) {
      this.Dispatcher.BeginInvoke(new Action(() => {
        _btnSearch.IsEnabled = enable;
        _btnClear.IsEnabled = enable;
        _btnAdd.IsEnabled = enable;
        _btnDeleteTop.IsEnabled = enable;
        _btnExport.IsEnabled = enable;
      }));
    }

    /// <summary>
    /// The null checks allow this to run before CreateFastTabFilter has built the controls. The
    /// repeater is cleared too, so clearing empties the grid instead of re-running the search.
    /// </summary>
    protected override void ClearFieldFilter() {
      if (_txtName != null) {
        _txtName.Text = null;
      }
      if (_cmbServerType != null) {
        _cmbServerType.SelectedValue = null;
      }
      _virtualNavigator?.Clear();
    }
    protected override object GetVirtualNavigator() {
      return _virtualNavigator;
    }

    /// <summary>
    /// Deletes the grid's current item. Only an explicit false from the confirmation stops it, so a
    /// null dialog result goes ahead with the delete.
    /// </summary>
    private void btnDeleteRow(object sender, RoutedEventArgs e) {
      bool? resultDialog = PopUp.ShowConfirmDelete(1);
      if (resultDialog == false) {
        return;
      }

      ServerSlaveModel row = _virtualNavigator.CurrentItem as ServerSlaveModel;
      if (row != null) {

        if (_service.DeleteServerSlaves(new ServerSlaveModel[1] { row })) {
          // The task only posts the refresh to the dispatcher, so the refresh runs later on the UI
          // thread, after this handler returns.
          System.Threading.Tasks.Task.Run(() => {
            this.Dispatcher.BeginInvoke(new Action(() => {
              _virtualNavigator.Refresh();
            }));
          });
        } else {
          PopUp x = new PopUp(TypePopUp.AllErrors, Labels.DeleteError, this, TextBlockDictionary._12, LabelDictionary.Popup, WindowsDictionary._1);
          x.ShowEx();
        }
      }
    }
    private void editBtn_OnClick(object sender, RoutedEventArgs e) {
      // A fresh copy is loaded from the service by the current row's ID, so the wizard edits
      // stored data rather than the grid item.
      var row = _service.GetServerSlave((_virtualNavigator.CurrentItem).ID);
      if (row != null) {
        // The save in addOrUpdate runs in the background; the refresh queued by a successful save
        // brings in the stored values, so the edited copy is not pushed into the grid.
        this.addOrUpdate(new Wizard_ServerSlave(row, Labels.WizardServerSlave, _service), (Labels.Edit_Img).ToBitmap());
      }
    }
    private void btnExportClick(object sender, RoutedEventArgs e) {
      this.Export<ServerSlaveModel>(_virtualNavigator);
    }
    private void btnDeleteTopClick(object sender, RoutedEventArgs e) {
      // GetSelectedRow returns the checked rows, not the current row.
      var rows = _virtualNavigator.GetSelectedRow(false).Cast<ServerSlaveModel>().ToList();

      // The confirmation shows even when nothing is checked. With zero rows a confirmed delete
      // does nothing, because of the Count check below.
      bool? resultDialog = 
      PopUp.ShowConfirmDelete(rows.Count);
      if (resultDialog == false) {
        return;
      }

      if (rows.Count > 0) {       
        if (_service.DeleteServerSlaves(rows.ToArray())) {
          // Unlike the row delete, success here calls Search, which also locks and unlocks the
          // toolbar around the refresh.
          this.Search();
        } else {
          PopUp x = new PopUp(TypePopUp.AllErrors, Labels.DeleteError, this, TextBlockDictionary._12, LabelDictionary.Popup, WindowsDictionary._1);
          x.ShowEx();
        }
      }
    }
    private void btnAddClick(object sender, RoutedEventArgs e) {
      // The wizard starts from an empty ServerSlaveModel. addOrUpdate saves in the background, so
      // this Search can run before the save finishes; the refresh queued by a successful save
      // brings in the new row.
      this.addOrUpdate(new Wizard_ServerSlave(new ServerSlaveModel(), Labels.ServerSlave, _service), (Labels.ServerSlave_Img).ToBitmap());
      this.Search();
    }
    private void btnClearClick(object sender, RoutedEventArgs e) {
      this.ButtonEnable(false);
      this.ClearFieldFilter();
      this.ButtonEnable(true);
    }
    private void btnSearchClick(object sender, RoutedEventArgs e) {
      this.Search();
    }
    /// <summary>
    /// Nothing happens unless ShowDialog returns true. If the dialog has no model to give, an error
    /// popup shows at once. Otherwise the save waits on .Result inside Task.Run, keeping the UI
    /// thread free, and uses Dispatcher.Invoke to refresh or show the error on the UI thread. The
    /// return value is null on every path, and both callers ignore it.
    /// </summary>
    private ServerSlaveModel addOrUpdate(AncestralStepWizard ancestralStepWizard, System.Drawing.Bitmap logo) {
      PageWizard _pageWizard = new PageWizard(this, ancestralStepWizard, Labels.ServerSlave, logo, SolteRel.Utility.UtilityModules.CanSave, false, WindowsDictionary._8);
      if (_pageWizard.ShowDialog().Value) {
        ServerSlaveModel document;
        if (_pageWizard.TryGetModel<ServerSlaveModel>(out document)) {
          System.Threading.Tasks.Task.Run(() => {
            if (_service.AddOrUpdateServerSlave(document).Result) {
              this.Dispatcher.Invoke(() => {
                _virtualNavigator.Refresh();
              });
            } else {
              this.Dispatcher.Invoke(() => {
                PopUp x = new PopUp(TypePopUp.AllErrors, Labels.AddOrUpdateError, this, TextBlockDictionary._12, LabelDictionary.Popup, WindowsDictionary._1);
                x.ShowEx();
              });
            }
          });
        }
        else {
          PopUp x = new PopUp(TypePopUp.AllErrors, Labels.AddOrUpdateError, this, TextBlockDictionary._12, LabelDictionary.Popup, WindowsDictionary._1);
          x.ShowEx();
        }
      }
      return null;
    }


    /// <summary>
    /// After this, _virtualNavigator is null. ClearFieldFilter uses ?. on it, but the other
    /// handlers do not.
    /// </summary>
    protected override void OnDispose() {
      _virtualNavigator.Dispose();
      _virtualNavigator = null;
      _provider = null;
    }

    protected override void OnFinalize() {

    }
  }
}
