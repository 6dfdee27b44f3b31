/*
 * Lists warehouses in a virtualized, filterable grid and lets the user search, clear, add, edit,
 * delete and export them. The constructor builds a Service over the given client manager and a
 * WarehousesProvider that is handed GetFilter as a callback, so each fetch the repeater makes
 * reads the current text of the warehouse filter box. Add and edit open a Wizard_Warehouse inside
 * a PageWizard through addOrUpdate, which saves the wizard's model through the same service.
 * Deletes also go through the service and then reload the grid, and ButtonEnable greys out the
 * toolbar while a search refreshes the repeater.
 */
using Client.Modules.Warehouses.Wizard;
using Client.ObjectProviders;
using Client.Services;
using Common.Enum;
using Common.Helper;
using Common.Helper.Extention;
using Common.MessageDictionary;
using Common.Model;
using Common.Model.Filter;
using SolteRel.Utility;
using NerpLabels;
using NerpLabels._Labels;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using VisualApplicationFramework;
using VisualApplicationFramework.Controls;
using VisualApplicationFramework.Controls.CustomControl;
using VisualApplicationFramework.Controls.CustomControl.CustomDateColums;
using VisualApplicationFramework.Controls.Virtualization;
using CR_ClientManagerService;
namespace Client.Modules.Warehouses
{
    public partial class WarehousesConfig : PageAncestralNavigator
    {
        #region Field

        private TextBox _txtWarehouse = null;
        private ClientManagerService _client = null;
        private Service _service = null;
        private VirtualRepeater<WarehouseModel> _virtualNavigator = null;
        private WarehousesProvider _provider = null;
        #endregion Field

        #region Constructors

        public WarehousesConfig(string namePage, ClientManagerService clientManager)
            : base(Labels.Warehouses, Labels.Warehouse_Img, namePage, UtilityModules.CanAdd, UtilityModules.CanDelete, false)
        {
            InitializeComponent();
            this._client = clientManager;
            this._service = new Service(_client);
            // The provider receives GetFilter as a delegate rather than a finished filter, so the
            // filter is rebuilt from the textbox on every request the provider makes.
            this._provider = new WarehousesProvider(_service, GetFilter);
        }

        #endregion Constructors

        #region Event

        protected override void AfterLoad(object sender, EventArgs e)
        {
            base.AfterLoad(sender, e);

            // Binding the method group _virtualNavigator.GetSelectedIds dereferences the repeater
            // at this point, so it must already exist when AfterLoad runs; the assign button then
            // reads whatever ids are selected when it is used.
            DrawingBtnAssingServerSlave(EntityType.Warehouses, _service.GetServerSlaves, _service.AssignServerSlave, _virtualNavigator.GetSelectedIds);
        }

        #endregion Event

        #region Method

        protected override void CreateButton(WrapPanel wrapPanel)
        {
            // Search is the default button, so pressing Enter in the filter box runs a search.
            _btnSearch = CiD.AddButton(wrapPanel, Labels.Search, Labels.Search_Img, ButtonDictionary.WithMeButton, ImageDictionary.WithMeImage, LabelDictionary.WithMeLabel);
            _btnSearch.Click += btnSearchClick;
            _btnSearch.IsDefault = true;

            _btnClear = CiD.AddButton(wrapPanel, Labels.Clear, Labels.Clear_Img, ButtonDictionary.WithMeButton, ImageDictionary.WithMeImage, LabelDictionary.WithMeLabel);
            _btnClear.Click += btnClearClick;

            _btnAdd = CiD.AddButton(wrapPanel, Labels.Add, Labels.Add_Img, ButtonDictionary.WithMeButton, ImageDictionary.WithMeImage, LabelDictionary.WithMeLabel);
            _btnAdd.Click += btnAddClick;

            _btnDeleteTop = CiD.AddButton(wrapPanel, Labels.Delete, Labels.Delete_Img, ButtonDictionary.WithMeButton, ImageDictionary.WithMeImage, LabelDictionary.WithMeLabel);
            _btnDeleteTop.Click += btnDeleteTopClick;

            // Every button created here is also toggled in ButtonEnable; a new button needs a line
            // there too, or it stays enabled during searches.
            _btnExport = CiD.AddButton(wrapPanel, Labels.Export, Labels.Export_Img, ButtonDictionary.WithMeButton, ImageDictionary.WithMeImage, LabelDictionary.WithMeLabel);
            _btnExport.Click += btnExportClick;

        }

        protected override void CreateFastTabFilter(WrapPanel wrapPanel)
        {
            // This is the only filter field: GetFilter reads it and ClearFieldFilter empties it.
            _txtWarehouse = CiD.AddTextBox(wrapPanel, Labels.Warehouse, TextBoxDictionary.WizardTextBox, LabelDictionary.FilterRequiredMarginLabel);
        }

        protected override void CreateVirtualNavigator()
        {
            // The repeater is given the provider, the column setup and Search as callbacks; every
            // row handler below reads the current row, the selection and refreshes through it.
            _virtualNavigator = new VirtualRepeater<WarehouseModel>(_provider, InitColumnsBinding, 100, true, Search);
            DetailBlock.Children.Add(_virtualNavigator);
        }
        protected override void InitColumnsBinding(DataGridCustom gridView)
        {
            var dict = MessageDictonaryManager.Instance();
            gridView.Columns.Add(new DataGridCheckBoxColumnCustom("Selected", "", new DataGridLength(30, DataGridLengthUnitType.Pixel), false, true, gridView, SelectorHandler));
            // Star widths share the space left after the fixed pixel columns: Warehouse at 1 and
            // Value at 0.2 means Warehouse gets 1/1.2, about 83%, and Value about 17%.
            gridView.Columns.Add(new DataGridColumnTxt(nameof(WarehouseModel.Warehouse), Labels.Warehouse, new DataGridLength(1, DataGridLengthUnitType.Star), true, ""));
            gridView.Columns.Add(new DataGridColumnTxt(nameof(WarehouseModel.Value), Labels.Value, new DataGridLength(0.2, DataGridLengthUnitType.Star), true, Common.StringFormat.LR_StringFormat.CurrencyDateGridColumn));

            // Bottone Edit
            _btnEditRow = new DataGridColumnButtonCustom(Labels.Edit_Img, new DataGridLength(50, DataGridLengthUnitType.Pixel), ButtonDictionary.DataGridButton);
            // The edit and delete row buttons do not receive the row itself; their handlers act on
            // the repeater's CurrentItem.
            gridView.Columns.Add(_btnEditRow);
            _btnEditRow.OnClick += btnEditRow;

            // Bottone Delete
            _btnDeleteRow = new DataGridColumnButtonCustom(Labels.Delete_Img, new DataGridLength(50, DataGridLengthUnitType.Pixel), ButtonDictionary.DataGridButton);
            gridView.Columns.Add(_btnDeleteRow);
            _btnDeleteRow.OnClick += btnDeleteRow;
        }


        protected override GenericFilter GetFilter()
        {
            string warehouse = null;
            // The textbox is read through Dispatcher.Invoke so this method can build the filter
            // even when the provider calls it from a thread other than the UI thread.
            Dispatcher.Invoke(() =>
            {
                warehouse = _txtWarehouse?.Text;
            });
            // The two false arguments are isExport and fillServers, as named in btnEditRow; an
            // empty box yields an empty or null Warehouse value.
            return new WarehouseFilter(false, false)
            {
                Warehouse = warehouse
            };
        }
        protected override void Search()
        {
            try
            {
                // The toolbar is disabled for the refresh, and the finally block re-enables it
                // even if Refresh throws; errors are only logged, not shown to the user.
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

        protected override void ClearFieldFilter()
        {
            // Both null checks allow clearing before the filter box or the repeater has been
            // created.
            if (_txtWarehouse != null)
            {
                _txtWarehouse.Text = null;
            }
            _virtualNavigator?.Clear();
        }


        protected override void ButtonEnable(bool enable)
        {
            // BeginInvoke queues the change on the UI thread without waiting, so this can be
            // called from any thread; in Search the disable and re-enable calls are queued in that
            // order.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                _btnSearch.IsEnabled = enable;
                _btnClear.IsEnabled = enable;
                _btnAdd.IsEnabled = enable;
                _btnDeleteTop.IsEnabled = enable;
                _btnExport.IsEnabled = enable;
            }), null);
        }

        protected override object GetVirtualNavigator()
        {
            return _virtualNavigator;
        }



        #endregion Method

        #region EventField

        private void btnDeleteRow(object sender, RoutedEventArgs e)
        {
            // Confirmation comes first; if the repeater has no current item after the user
            // confirms, nothing is deleted and no message is shown.
            if (PopUp.ShowConfirmDelete())
            {
                var wareHouse = _virtualNavigator.CurrentItem;
                if (wareHouse != null)
                {
                    if (_service.DeleteWarehouse(new WarehouseModel[] { wareHouse }))
                    {
                        // On success the grid is reloaded on a background task; on failure a
                        // DeleteError popup is shown and the grid is left unchanged.
                        Task.Run(() =>
                        {
                            _virtualNavigator.Refresh();
                        });
                    }
                    else
                    {
                        new PopUp(TypePopUp.OkOnly, Labels.DeleteError, this, TextBlockDictionary.DefaultTextBlock, LabelDictionary.NormalLabel, WindowsDictionary.DefaultPopUp).ShowEx(); ;
                    }
                }
            }
        }

        private void btnEditRow(object sender, RoutedEventArgs e)
        {
            // The warehouse is fetched again by ID instead of editing the grid row, so the wizard
            // works on stored data; if the service returns null or no match, no wizard opens.
            var warehouse = _service.GetWarehouses(new WarehouseFilter(isExport: false, fillServers: false) { ID = _virtualNavigator.CurrentItem.ID })?.FirstOrDefault();
            if (warehouse != null)
            {
                var saved = addOrUpdate(new Wizard_Warehouse(_service, _client, warehouse, Labels.WizardWarehouse), Labels.Edit_Img.ToBitmap());
                // The row is replaced with the saved result only; nothing changes when the wizard
                // was cancelled or the save failed.
                if (saved != null)
                    _virtualNavigator.UpdateGrid(saved);
            }
        }

        private void btnExportClick(object sender, RoutedEventArgs e)
        {
            Export(_virtualNavigator);
        }

        private ListViewItemExtended<Common.Model.Internal.KeyString> constrLine(Common.Model.Internal.KeyString keyString)
        {
            return new ListViewItemExtended<Common.Model.Internal.KeyString>(null, keyString, ListViewItemDictionary.Default)
            {
                Content = CiD.AddLabel(null, keyString.Value, LabelDictionary.ButtonlLbl),
            };
        }

        private void btnDeleteTopClick(object sender, RoutedEventArgs e)
        {
            // The selection is collected before the prompt, and the prompt shows its count; with
            // zero rows selected the prompt still appears, but nothing is sent to the service.
            var selected = _virtualNavigator.GetSelectedRow().Cast<WarehouseModel>().ToList();
            if (!PopUp.ShowConfirmDelete(selected.Count))
            {
                return;
            }

            if (selected.Count > 0)
            {
                if (_service.DeleteWarehouse(selected.ToArray()))
                {
                    // A successful bulk delete reloads through Search, which also disables the
                    // toolbar while the refresh runs.
                    Search();
                }
                else
                {
                    PopUp popUp = new PopUp(TypePopUp.OkOnly, Labels.DeleteError, this, TextBlockDictionary.DefaultTextBlock, LabelDictionary.NormalLabel, WindowsDictionary.DefaultPopUp);
                    popUp.ShowEx();
                }
            }
        }

        private void btnAddClick(object sender, RoutedEventArgs e)
        {
            // The returned model is ignored: Search runs whether the wizard saved, was cancelled
            // or failed.
            addOrUpdate(new Wizard_Warehouse(_service, _client, new WarehouseModel(), Labels.WizardWarehouse), Labels.Edit_Img.ToBitmap());
            Search();
        }

        private void btnClearClick(object sender, RoutedEventArgs e)
        {
            ButtonEnable(false);
            // ClearFieldFilter empties both the filter box and the grid.
            ClearFieldFilter();
            ButtonEnable(true);
        }

        private void btnSearchClick(object sender, RoutedEventArgs e)
        {
            Search();
        }

        /// <summary>
        /// Shows the wizard as a modal dialog and returns the model saved by the service. It
        /// returns null when the dialog is not confirmed, when no WarehouseModel can be taken from
        /// it, or when the save returns null; the last two cases also show an AddOrUpdateError
        /// popup.
        /// </summary>
        private WarehouseModel addOrUpdate(AncestralStepWizard ancestralStepWizard, System.Drawing.Bitmap logo)
        {
            var wizardWh = new PageWizard(this, ancestralStepWizard, Labels.Warehouses, logo, UtilityModules.CanSave, false, WindowsDictionary.WithMeWindow);
            if (wizardWh.ShowDialog().Value)
            {
                if (wizardWh.TryGetModel(out WarehouseModel warehouse))
                {
                    // The service's return value replaces the wizard's model, so the caller gets
                    // the object the service sent back, not the one that was edited.
                    warehouse = _service.AddOrUpdateWarehouse(warehouse);
                    if (warehouse == null)
                    {
                        PopUp popUp = new PopUp(TypePopUp.OkOnly, Labels.AddOrUpdateError, this, TextBlockDictionary.DefaultTextBlock, LabelDictionary.NormalLabel, WindowsDictionary.DefaultPopUp);
                        popUp.ShowEx();
                    }
                    else
                    {
                        return warehouse;
                    }
                }
                else
                {
                    PopUp popUp = new PopUp(TypePopUp.OkOnly, Labels.AddOrUpdateError, this, TextBlockDictionary.DefaultTextBlock, LabelDictionary.NormalLabel, WindowsDictionary.DefaultPopUp);
                    popUp.ShowEx();
                }
            }
            return null;
        }

        #endregion EventField

        protected override void OnDispose()
        {
            // References are cleared after disposing, so anything still using the repeater
            // afterwards finds null.
            _virtualNavigator.Dispose();
            _virtualNavigator = null;
            _provider = null;
        }

        protected override void OnFinalize()
        {

        }
    }
}
