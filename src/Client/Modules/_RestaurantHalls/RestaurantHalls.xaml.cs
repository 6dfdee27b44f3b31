/*
 * Shows restaurant halls in a paged, multi-select grid where the user can search, add, edit,
 * delete and export them. The constructor wraps the client in a Service and gives
 * RestaurantHallsProvider that service plus GetFilter, so every grid load reads the filter fields
 * as they are at that moment. Adding and editing go through addOrUpdate, which opens a modal
 * wizard and saves through the Service. Deletes call the Service directly and then reload the
 * grid. Search disables the toolbar buttons while it runs and turns them back on afterwards, even
 * when it fails.
 */
using Client.ObjectProviders;
using Client.Services;
using Common.Helper;
using Common.Helper.Extention;
using Common.Model;
using Common.Model.Filter;
using CR_ClientManagerService;
using Microsoft.Win32;
using SolteRel.Utility;
using CynerenLabels._Labels;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using VisualApplicationFramework;
using VisualApplicationFramework.Controls.CustomControl;
using VisualApplicationFramework.Controls.CustomControl.CustomDateColums;
using VisualApplicationFramework.Controls.Virtualization;
using Common.MessageDictionary;

namespace Client.Modules._RestaurantHalls
{
     /// <summary>
    /// Interaction logic for RestaurantHalls.xaml
    /// </summary>
    public partial class RestaurantHalls : PageAncestralNavigator
    {
        private TextBox _txtHall;
        private CheckBox _chkEnabled;
        /// <summary>
        /// The one Service instance used by the provider, the wizards and every save and delete
        /// call on this page.
        /// </summary>
        private Services.Service _service;
        /// <summary>
        /// Set in CreateVirtualNavigator. Every grid action on the page goes through it: reloads,
        /// the current and ticked rows, and in-place updates.
        /// </summary>
        private VisualApplicationFramework.Controls.CustomControl.VirtualRepeater<RestaurantHallModel> _virtualNavigator;
        private RestaurantHallsProvider _provider;
        /// <summary>
        /// Kept only so it can be passed on to each Wizard_RestaurantHall.
        /// </summary>
        private ClientManagerService _client;

        public RestaurantHalls(string namePage, ClientManagerService clientManager) :
            base(Labels.RestaurantHalls, Labels.RestaurantHalls_Img, namePage, new VisualApplicationFramework.CanAdd(UtilityModules.CanAdd), new VisualApplicationFramework.CanDelete(UtilityModules.CanDelete), false)
        {
            InitializeComponent();
            _client = clientManager;
            _service = new Services.Service(_client);
            // GetFilter is passed as a callback rather than a filter value, so the provider gets
            // the current search fields each time it loads.
            _provider = new RestaurantHallsProvider(_service, GetFilter);
        }

        protected override void AfterLoad(object sender, EventArgs e)
        {
            base.AfterLoad(sender, e);
        }

        protected override void CreateButton(WrapPanel wrapPanel)
        {
            _btnSearch = CiD.AddButton(wrapPanel, Labels.Search, Labels.Search_Img, ButtonDictionary.Load_BTN_16_Blue, ImageDictionary.Load_IMG_16_Blue, LabelDictionary.Load_LBL_12_Blue);
            _btnSearch.Click += btnSearchClick;
            // IsDefault lets the Enter key run Search from the filter fields.
            _btnSearch.IsDefault = true;

            _btnClear = CiD.AddButton(wrapPanel, Labels.Clear, Labels.Clear_Img, ButtonDictionary.Load_BTN_16_Blue, ImageDictionary.Load_IMG_16_Blue, LabelDictionary.Load_LBL_12_Blue);
            _btnClear.Click += btnClearClick;

            _btnAdd = CiD.AddButton(wrapPanel, Labels.Add, Labels.Add_Img, ButtonDictionary.Load_BTN_16_Blue, ImageDictionary.Load_IMG_16_Blue, LabelDictionary.Load_LBL_12_Blue);
            _btnAdd.Click += btnAddClick;

            _btnDeleteTop = CiD.AddButton(wrapPanel, Labels.Delete, Labels.Delete_Img, ButtonDictionary.Load_BTN_16_Blue, ImageDictionary.Load_IMG_16_Blue, LabelDictionary.Load_LBL_12_Blue);
            _btnDeleteTop.Click += btnDeleteTopClick;

            _btnExport = CiD.AddButton(wrapPanel, Labels.Export, Labels.Export_Img, ButtonDictionary.Load_BTN_16_Blue, ImageDictionary.Load_IMG_16_Blue, LabelDictionary.Load_LBL_12_Blue);
            _btnExport.Click += btnExportClick;
        }
        protected override void CreateFastTabFilter(WrapPanel wrapPanel)
        {
            _txtHall = CiD.AddTextBox(wrapPanel, Labels.RestaurantHalls, TextBoxDictionary.Search_TXT_Red, LabelDictionary.Search_LBL_Red);

            _chkEnabled = CiD.AddCheckBox(wrapPanel, Labels.Enabled, LabelDictionary.Search_LBL_Red, CheckBoxDictionary.Search_CHK_Red);
            // Three-state box: ticked, unticked, or the null state set next. GetFilter copies that
            // null into the filter's Enabled value unchanged.
            _chkEnabled.IsThreeState = true;
            _chkEnabled.IsChecked = null;
        }

        protected override void CreateVirtualNavigator()
        {
            // Loads 100 rows per page; the ticked rows are the selection, and methodOpen runs
            // Search as soon as the grid is shown.
            _virtualNavigator = new VisualApplicationFramework.Controls.CustomControl.VirtualRepeater<RestaurantHallModel>(
                                                           _provider,
                                                           new VisualApplicationFramework.Controls.CustomControl.VirtualRepeater<RestaurantHallModel>.InitColumnsBinding(InitColumnsBinding),
                                                           pageSize: 100,
                                                           multiSelect: true,
                                                           methodOpen: Search);
            DetailBlock.Children.Add(_virtualNavigator);
        }


        protected override void InitColumnsBinding(DataGridCustom gridView)
        {
            MessageDictonaryManager messageMgr = MessageDictonaryManager.Instance();
            // Tick-box column bound to Selected, with SelectorHandler attached. The rows ticked
            // here are the ones btnDeleteTopClick collects through GetSelectedRow.
            gridView.Columns.Add(new DataGridCheckBoxColumnCustom(@"Selected", "", new System.Windows.Controls.DataGridLength(30, System.Windows.Controls.DataGridLengthUnitType.Pixel), false, true, gridView, SelectorHandler));
            gridView.Columns.Add(new DataGridColumnTxt("Hall", Labels.RestaurantHalls, new System.Windows.Controls.DataGridLength(1.5, System.Windows.Controls.DataGridLengthUnitType.Star), true, "", BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged));
            gridView.Columns.Add(new DataGridColumnTxt("Description", Labels.Description, new System.Windows.Controls.DataGridLength(2, System.Windows.Controls.DataGridLengthUnitType.Star), true, "", BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged));
            gridView.Columns.Add(new DataGridCheckBoxColumnCustom("Enabled", Labels.Enabled, new System.Windows.Controls.DataGridLength(.8, System.Windows.Controls.DataGridLengthUnitType.Star), true, false, gridView));
            // The edit and delete buttons in each row act on the navigator's CurrentItem, not on
            // the ticked rows.
            _btnEditRow = new DataGridColumnButtonCustom(Labels.Edit_Img, new DataGridLength(50, DataGridLengthUnitType.Pixel), ButtonDictionary.Row_BTN_Red, false);
            gridView.Columns.Add(_btnEditRow);
            _btnEditRow.OnClick += btnEditRow;
            _btnDeleteRow = new DataGridColumnButtonCustom(Labels.Delete_Img, new DataGridLength(50, DataGridLengthUnitType.Pixel), ButtonDictionary.Row_BTN_Red, false);
            gridView.Columns.Add(_btnDeleteRow);
            _btnDeleteRow.OnClick += btnDeleteRow;
        }

        protected override void ClearFieldFilter()
        {
            // Each null check lets this run before the filter controls or the navigator exist,
            // without throwing.
            if (_txtHall != null)
            {
                _txtHall.Text = null;
            }
            if (_chkEnabled != null)
            {
                _chkEnabled.IsChecked = null;
            }
            _virtualNavigator?.Clear();
        }

        protected override GenericFilter GetFilter()
        {
            RestaurantHallsFilter filter = new RestaurantHallsFilter();

            // WPF controls may only be read on the thread that owns them. Invoke runs
            // synchronously on that thread, so both fields are filled in before the filter is
            // returned, even when the caller is a worker thread.
            Dispatcher.Invoke(() =>
            {
                filter.Hall = _txtHall?.Text;
                filter.Enabled = _chkEnabled?.IsChecked;
            });
            return filter;
        }

        protected override void Search()
        {
            try
            {
                // ButtonEnable queues its work with BeginInvoke. When Search runs on the UI
                // thread, the disable and the later enable are applied in the order they were
                // queued.
                ButtonEnable(false);

                _virtualNavigator.Refresh();

                ButtonEnable(true);
            }
            catch (Exception ex)
            {
                // The exception is logged and the buttons are switched back on, so a failed
                // refresh does not leave the toolbar disabled.
                Logger.Error(ex);
                ButtonEnable(true);
            }
        }

        protected override void ButtonEnable(bool enable)
        {
            // BeginInvoke returns without waiting, so any thread can call this to change the
            // buttons.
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
        
        #region Events
        void btnDeleteRow(object sender, RoutedEventArgs e)
        {
            // The confirmation is asked for a count of 1, because this button removes only the
            // current row.
            if (!PopUp.ShowConfirmDelete(1))
            {
                return;
            }

            var row = _virtualNavigator.CurrentItem;
            if (row != null)
            {
                if (_service.DeleteRestaurantHalls(new RestaurantHallModel[] { row }))
                {
                    // The refresh is posted back to the dispatcher, so the grid reloads on the UI
                    // thread after this handler has finished.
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
                    PopUp pop = new PopUp(TypePopUp.ERROR, Labels.DeleteError, this, TextBlockDictionary.PopUp_TXT_Red, LabelDictionary.PopUp_LBL_NFS_Red, WindowsDictionary.PopUp_BDR_Red);
                    pop.ShowEx();
                }
            }
        }


        void btnEditRow(object sender, RoutedEventArgs e)
        {
            // The hall is reloaded by its ID, and the wizard gets that copy instead of the grid's
            // instance. Cancelling the wizard therefore leaves the grid row as it was.
            var row = _service.GetRestaurantHall(_virtualNavigator.CurrentItem.ID);

            if (row != null)
            {
                var saved = addOrUpdate(new Modules._RestaurantHalls.Wizard.Wizard_RestaurantHall(row, Labels.RestaurantHalls, _service, _client),Labels.Edit_Img.ToBitmap());
                // Pushes the saved instance into the grid in place, without a full Search.
                if (saved != null)
                {
                    _virtualNavigator.UpdateGrid(saved);
                }
            }
        }

        void btnExportClick(object sender, RoutedEventArgs e)
        {
            Export(_virtualNavigator);
        }        

        void btnDeleteTopClick(object sender, RoutedEventArgs e)
        {
            // The ticked rows, cast to the model type so they can be passed to
            // DeleteRestaurantHalls.
            var rows = _virtualNavigator.GetSelectedRow().Cast<RestaurantHallModel>().ToList();
            // The confirmation comes before the count check. With nothing ticked, it asks about 0
            // rows, and answering yes does nothing.
            if (!PopUp.ShowConfirmDelete(rows.Count))
            {
                return;
            }

            if (rows.Count > 0)
            {
                if (_service.DeleteRestaurantHalls(rows.ToArray()))
                {
                    // After a bulk delete the whole grid is searched again, using the current
                    // filter.
                    Search();
                }
                else
                {
                    PopUp pop = new PopUp(TypePopUp.ERROR, Labels.DeleteError, this, TextBlockDictionary.PopUp_TXT_Red, LabelDictionary.PopUp_LBL_NFS_Red, WindowsDictionary.PopUp_BDR_Red);
                    pop.ShowEx();
                }
            }
        }
        void btnAddClick(object sender, RoutedEventArgs e)
        {
            addOrUpdate(new Wizard.Wizard_RestaurantHall(new RestaurantHallModel(), Labels.RestaurantHalls, _service,_client), Labels.Edit_Img.ToBitmap());
            // Search runs whether the wizard saved, was cancelled or failed. The value returned by
            // addOrUpdate is not used here.
            Search();
        }
        void btnClearClick(object sender, RoutedEventArgs e)
        {
            ButtonEnable(false);
            ClearFieldFilter();
            ButtonEnable(true);
        }
        void btnSearchClick(object sender, RoutedEventArgs e)
        {
            Search();
        }
        private RestaurantHallModel addOrUpdate(AncestralStepWizard ancestralStepWizard, System.Drawing.Bitmap logo)
        {
            PageWizard pW = new PageWizard(this, ancestralStepWizard, Labels.RestaurantHalls, logo, new VisualApplicationFramework.CanSave(UtilityModules.CanSave), false, VisualApplicationFramework.WindowsDictionary.Wizard_BDR_Red);
            // ShowDialog blocks until the wizard closes. Only an accepted dialog goes on to save.
            // A cancelled one falls through and returns null with no message.
            if (pW.ShowDialog().Value)
            {
                RestaurantHallModel item;
                // TryGetModel gives back the model the wizard edited. If it fails, the same error
                // popup is shown as for a failed save.
                if (pW.TryGetModel(out item))
                {
                    var toBeSaved = _service.AddOrUpdateRestaurantHall(item);
                    // A null result from AddOrUpdateRestaurantHall counts as a failed save. Any
                    // other result is the saved hall, which callers such as btnEditRow push into
                    // the grid.
                    if (toBeSaved == null)
                    {
                        PopUp popUp = new PopUp(TypePopUp.ERROR, Labels.AddOrUpdateError, this, TextBlockDictionary.PopUp_TXT_Red, LabelDictionary.PopUp_LBL_NFS_Red, WindowsDictionary.PopUp_BDR_Red);
                        popUp.ShowEx();
                    }
                    else
                    {
                        return toBeSaved;
                    }
                }
                else
                {
                    PopUp popUp = new PopUp(TypePopUp.ERROR, Labels.AddOrUpdateError, this, TextBlockDictionary.PopUp_TXT_Red, LabelDictionary.PopUp_LBL_NFS_Red, WindowsDictionary.PopUp_BDR_Red);
                    popUp.ShowEx();
                }
            }

            // Reached on cancel, on a model that could not be read and on a failed save. Callers
            // treat null as nothing saved.
            return null;
        }
        protected override void OnDispose()
        {
            // Disposes the grid control, then drops the page's references to it and to the
            // provider.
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
