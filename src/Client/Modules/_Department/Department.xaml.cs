/*
 * Shows departments in a virtualized grid that can be filtered by name and by two three-state
 * ticket flags, with search, clear, add, bulk delete, export and per-row edit and delete actions.
 * The constructor builds a Service over the client manager and a DepartmentsProvider that is
 * handed GetFilter as a callback, so the grid's data source reads the current filter fields when
 * it queries. The base page calls the Create and InitColumnsBinding overrides to build the
 * buttons, the filter panel, the navigator and its columns. Adds and edits go through addOrUpdate,
 * which runs a wizard dialog and saves the result through the service. Deletes also go through the
 * service and then reload the grid.
 */
using Client.ObjectProviders;
using Client.Services;
using Client.Modules._Department.Wizard;
using CR_ClientManagerService;
using SolteRel.Utility;
using VisualApplicationFramework;
using VisualApplicationFramework.Controls.CustomControl;
using VisualApplicationFramework.Controls.CustomControl.CustomDateColums;
using VisualApplicationFramework.Controls.Virtualization;
using Common.Model.Filter;
using Common.Enum;
using Common.MessageDictionary;
using Common.Model;
using Common.Helper;
using Common.Helper.Extention;
using NerpLabels._Labels;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace Client.Modules._Department;
public partial class Department : PageAncestralNavigator
{
    #region [Variables Form]   
    /// <summary>
    /// Filter controls created in CreateFastTabFilter and read back by GetFilter and
    /// ClearFieldFilter.
    /// </summary>
    private TextBox? _txtDeparmentName; 
    private CheckBox? _chkEnabledTicket;
    private CheckBox? _chkEnabledTicketDiscount;
    private CR_ClientManagerService.ClientManagerService _client;
    /// <summary>
    /// Created in CreateVirtualNavigator over _provider, then disposed and set to null in
    /// OnDispose.
    /// </summary>
    VirtualRepeater<DepartmentModel>? _virtualNavigator = null;
    private DepartmentsProvider? _provider;
    private Service _service;
    #endregion

    #region [Builder]
    /// <summary>
    /// GetFilter is passed as a delegate rather than called here, so each query uses the filter
    /// values present at query time.
    /// </summary>
    public Department(string namePage, CR_ClientManagerService.ClientManagerService clientManager) 
        : base(Labels.Department, Labels.Department_Img, namePage, UtilityModules.CanAdd, UtilityModules.CanDelete, false)
    {
        InitializeComponent();
        _client = clientManager;
        _service = new Service(_client);
        _provider = new DepartmentsProvider(_service, GetFilter);
    }

    #endregion

    #region [Overrides]

    /// <summary>
    /// Adds the server-slave assignment control for departments, wiring the service's fetch and
    /// assign calls and the grid's selected ids, so _virtualNavigator must already exist when this
    /// runs.
    /// </summary>
    protected override void AfterLoad(object sender, EventArgs e)
    {
        base.AfterLoad(sender, e);
        DrawingBtnAssingServerSlave(EntityType.Department,
            _service.GetServerSlaves, _service.AssignServerSlave, _virtualNavigator.GetSelectedIds);
    }

    protected override void CreateButton(WrapPanel wrapPanel)
    {
        // IsDefault makes the Enter key activate Search while focus is in the filter panel.
        _btnSearch = (Button)CiD.AddButton(wrapPanel, Labels.Search, Labels.Search_Img,
            ButtonDictionary.Blue, ImageDictionary.Png, LabelDictionary.Black);
        _btnSearch.Click += btnSearchClick;
        _btnSearch.IsDefault = true;

        _btnClear = (Button)CiD.AddButton(wrapPanel, Labels.Clear, Labels.Clear_Img,
            ButtonDictionary.Blue, ImageDictionary.Png, LabelDictionary.Black);
        _btnClear.Click += btnClearClick;

        _btnAdd = (Button)CiD.AddButton(wrapPanel, Labels.Add, Labels.Add_Img,
            ButtonDictionary.Blue, ImageDictionary.Png, LabelDictionary.Black);
        _btnAdd.Click += btnAddClick;

        _btnDeleteTop = (Button)CiD.AddButton(wrapPanel, Labels.Delete, Labels.Delete_Img,
            ButtonDictionary.Blue, ImageDictionary.Png, LabelDictionary.Black);
        _btnDeleteTop.Click += btnDeleteTopClick;

        _btnExport = (Button)CiD.AddButton(wrapPanel, Labels.Export, Labels.Export_Img,
            ButtonDictionary.Blue, ImageDictionary.Png, LabelDictionary.Black);
        _btnExport.Click += btnExportClick;            
    }

    protected override void CreateFastTabFilter(WrapPanel wrapPanel)
    {
        _txtDeparmentName = (TextBox?)CiD.AddTextBox(wrapPanel, Labels.Department); 
        _chkEnabledTicket = (CheckBox?)CiD.AddCheckBox(wrapPanel, Labels.EnabledTicket);
        // Starts in the indeterminate state, so GetFilter sends null rather than false until the
        // user clicks the box.
        _chkEnabledTicket.IsThreeState = true;
        _chkEnabledTicket.IsChecked = default(bool?);
        _chkEnabledTicketDiscount = (CheckBox?)CiD.AddCheckBox(wrapPanel, Labels.EnabledTicketDiscount);
        _chkEnabledTicketDiscount.IsThreeState = true;
        _chkEnabledTicketDiscount.IsChecked = default(bool?);
    }

    protected override void CreateVirtualNavigator()
    {
        // With multiSelect on, the selected rows feed both the top Delete button and the
        // server-slave assignment, and Search is supplied as the navigator's search callback.
        _virtualNavigator = new (_provider , InitColumnsBinding,100, multiSelect: true, Search);
        DetailBlock.Children.Add(_virtualNavigator);        
    }

    protected override void InitColumnsBinding(DataGridCustom gridView)
    {
        MessageDictonaryManager.Instance();
        // The first column is a selection checkbox with SelectorHandler attached. The last two are
        // button columns whose handlers act on the grid's CurrentItem.
        gridView.Columns.Add(new DataGridCheckBoxColumnCustom("Selected", "",
            new DataGridLength(30, DataGridLengthUnitType.Pixel), false, true, gridView, SelectorHandler));
        gridView.Columns.Add(new DataGridColumnTxt("Department", Labels.Department, new DataGridLength(1, DataGridLengthUnitType.Star), true, ""));
        gridView.Columns.Add(new DataGridColumnTxt("DepartmentID", Labels.ID, new DataGridLength(1, DataGridLengthUnitType.Star), true, ""));
        gridView.Columns.Add(new DataGridCheckBoxColumnCustom("EnabledTicket", Labels.EnabledTicket, 
            new DataGridLength(1, DataGridLengthUnitType.Star), true,false, gridView));
        gridView.Columns.Add(new DataGridCheckBoxColumnCustom("EnabledTicketDiscount", Labels.EnabledTicketDiscount,
            new DataGridLength(1, DataGridLengthUnitType.Star), true,false, gridView));
        gridView.Columns.Add(_btnEditRow = new DataGridColumnButtonCustom(Labels.Edit_Img,
            new DataGridLength(50, DataGridLengthUnitType.Pixel), ButtonDictionary.BlueCustomCell));
        _btnEditRow.OnClick += btnEditRow;
        gridView.Columns.Add(_btnDeleteRow = new DataGridColumnButtonCustom(Labels.Delete_Img,
            new DataGridLength(50, DataGridLengthUnitType.Pixel), ButtonDictionary.BlueCustomCell));
        _btnDeleteRow.OnClick += btnDeleteRow;
    }

    protected override GenericFilter GetFilter()
    {
        string? deparmentName = null;
        bool? enabledticket = default(bool?);
        bool? enabledTicketDiscount = default(bool?);

        // The controls are read inside Dispatcher.Invoke so the method can be called from a non-UI
        // thread. Invoke blocks until the read finishes, so the locals are set before the filter
        // is built.
        Dispatcher.Invoke(() =>
        {
            deparmentName = _txtDeparmentName?.Text;
            enabledticket = _chkEnabledTicket.IsChecked;
            enabledTicketDiscount = _chkEnabledTicketDiscount.IsChecked;
        });

        DepartmentFilter filter = new("") { Department = deparmentName, EnabledTicket = enabledticket,EnabledTicketDiscount= enabledTicketDiscount  };

        return filter;
    }

    /// <summary>
    /// Buttons are disabled while the grid refreshes, and any exception is logged and swallowed.
    /// Because ButtonEnable only queues its work, the enable in finally is queued after the
    /// disable.
    /// </summary>
    protected override void Search()
    {
        try
        {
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

    /// <summary>
    /// Each checkbox is reset to null, the same indeterminate state it starts in. The grid rows are
    /// then cleared without running a new query.
    /// </summary>
    protected override void ClearFieldFilter()
    {
        if (_txtDeparmentName != null)
        {
            _txtDeparmentName.Text = null;
        }        
        if(_chkEnabledTicket != null)
        {
            _chkEnabledTicket.IsChecked=null;
        }
        if(_chkEnabledTicketDiscount!=null)
        {
            _chkEnabledTicketDiscount.IsChecked=null;
        }
        _virtualNavigator?.Clear();
    }

    protected override void ButtonEnable(bool enable)
    {
        // BeginInvoke queues the change on the UI thread and returns at once. Back-to-back calls,
        // as in btnClearClick, therefore apply in the order they were queued.
        Dispatcher.BeginInvoke(() =>
        {
            _btnSearch.IsEnabled = enable;
            _btnClear.IsEnabled = enable;
            _btnAdd.IsEnabled = enable;
            _btnDeleteTop.IsEnabled = enable;
            _btnExport.IsEnabled = enable;
        });
    }

    protected override object GetVirtualNavigator()
    {
        return _virtualNavigator;
    }

    #endregion

    #region [Events]

    private void btnDeleteRow(object sender, RoutedEventArgs e)
    {
        // Confirmation is asked for one item before checking whether a row is current. If no row
        // is current, the method then does nothing.
        if (!PopUp.ShowConfirmDelete(1)) return;
        DepartmentModel department = (DepartmentModel)_virtualNavigator.CurrentItem;
        if (department != null)
        {
            if (_service.DeleteDepartments([department]))
            {
                // The refresh is scheduled through Task.Run and BeginInvoke, so it runs after this
                // click handler has returned rather than inside it.
                Task.Run(() =>
                {
                    Dispatcher.BeginInvoke(() =>
                    {
                        _virtualNavigator.Refresh();
                    });

                });
            }
            else
            {
                PopUp pop = new(TypePopUp.error, Labels.DeleteError, this);
                pop.ShowEx();
            }
        }
    }

    private void btnEditRow(object sender, RoutedEventArgs e)
    {
        // The row is reloaded from the service by its ID, so the wizard edits fresh data rather
        // than the grid's own instance. If the lookup returns null or no match, nothing happens.
        DepartmentModel? department =_service.GetDepartments(new DepartmentFilter("") { ID = ((DepartmentModel)_virtualNavigator.CurrentItem).ID })?.FirstOrDefault();
        if (department != null)
        {
            var saved = addOrUpdate(new Wizard_Department((DepartmentModel)department, Labels.WizardDeparment, _service, _client), Labels.Edit_Img.ToBitmap());
            // The grid is updated with the saved result only; nothing changes when the wizard was
            // cancelled or the save failed.
            if (saved != null)
                _virtualNavigator.UpdateGrid(saved);
        }
    }

    private void btnExportClick(object sender, RoutedEventArgs e)
    {
        Export<DepartmentModel>(_virtualNavigator);
    }

    private void btnDeleteTopClick(object sender, RoutedEventArgs e)
    {
        // Only the checked rows are taken. The confirmation is still shown when the count is zero,
        // and nothing is deleted in that case.
        List<DepartmentModel> listModel = _virtualNavigator.GetSelectedRow(false).Cast<DepartmentModel>().ToList();
        if (!PopUp.ShowConfirmDelete(listModel.Count)) return;
        if (listModel.Count > 0)
        {
            if (_service.DeleteDepartments(listModel.ToArray()))
            {
                // After a successful delete, a full Search reloads the grid instead of removing
                // the rows locally.
                Search();
            }
            else
            {
                PopUp pop = new(TypePopUp.error, Labels.DeleteError, this);
                pop.ShowEx();
            }
        }
    }

    private void btnAddClick(object sender, RoutedEventArgs e)
    {
        // The wizard's result is ignored here, and Search runs whether the add was saved,
        // cancelled or failed.
        addOrUpdate(new Wizard_Department(new DepartmentModel(), Labels.WizardDeparment, _service, _client), Labels.Edit_Img.ToBitmap());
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

    /// <summary>
    /// Returns the model saved by the service, or null. Null is returned silently when the dialog
    /// is not accepted, and with an error popup when the wizard yields no model or the service
    /// returns null.
    /// </summary>
    private DepartmentModel? addOrUpdate(AncestralStepWizard ancestralStepWizard, Bitmap logo)
    {
        PageWizard pageWizard = new (this, ancestralStepWizard, Labels.Vats, 
            logo, UtilityModules.CanSave, windowsDictionary: WindowsDictionary.WhitePanelWizard);

        var dialogResult = pageWizard.ShowDialog();
        if ((bool)dialogResult)
        {
            if (pageWizard.TryGetModel(out DepartmentModel? department))
            {
                // The service's returned instance replaces the wizard's model, so callers receive
                // the saved version.
                department = _service.AddOrUpdateDepartment(department);
                if (department == null)
                {
                    PopUp pop = new(TypePopUp.error, Labels.AddOrUpdateError, this);
                    pop.ShowEx();
                }
                else
                {
                    return department;
                }

            }
            else
            {
                PopUp pop = new(TypePopUp.error, Labels.AddOrUpdateError, this);
                pop.ShowEx();
            }
        }
        return null;
    }
    #endregion

    #region [Dispose/Finalize]
    /// <summary>
    /// The navigator is disposed before its reference and the provider's are dropped. After this
    /// call, Search and the row handlers can no longer use them.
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
