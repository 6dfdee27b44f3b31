/*
 * A WPF page that lists restaurant printers in a virtualized grid, with filter fields, toolbar
 * buttons and per-row edit and delete buttons. The constructor builds a Service from the client
 * manager and a provider that is handed GetFilter, so the provider reads the filter controls each
 * time it asks for it. CreateVirtualNavigator joins that provider, the column setup and Search
 * into a VirtualRepeater, and Search refreshes it while disabling the toolbar. Adding and editing
 * go through addOrUpdate, which shows a wizard dialog and saves through the service. Deletes call
 * the service and then reload the grid.
 */
using Client.ObjectProviders;
using Client.Services;
using CR_ClientManagerService;
using Common.Helper.Extention;
using Common.MessageDictionary;
using Common.Model;
using Common.Model.Filter;
using SolteRel.Utility;
using NerpLabels._Labels;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using VisualApplicationFramework;
using VisualApplicationFramework.Controls.CustomControl;
using VisualApplicationFramework.Controls.CustomControl.CustomDateColums;
using VisualApplicationFramework.Controls.Virtualization;
using Common.Helper;
using System.Windows.Data;
using DataGridCustom = VisualApplicationFramework.Controls.CustomControl.DataGridCustom;

namespace Client.Modules._RestaurantPrinters
{
    /// <summary>
    /// Interaction logic for RestaurantPrinters
    /// </summary>
    public partial class RestaurantPrinters : PageAncestralNavigator
    {
        #region Proprietà

        /// <summary>
        /// Filter controls created in CreateFastTabFilter and null until then, which is why
        /// GetFilter and ClearFieldFilter check them for null.
        /// </summary>
        private TextBox _txtPrinter;
        private CheckBox _chkEnabled;

        /// <summary>
        /// Created in the constructor and shared by the provider, the wizards, and the save and
        /// delete calls.
        /// </summary>
        private Service _service;
        /// <summary>
        /// Created in CreateVirtualNavigator and set to null in OnDispose; Search and the button
        /// handlers use it without a null check.
        /// </summary>
        private VirtualRepeater<RestaurantPrinterModel> _virtualNavigator;
        private RestaurantPrintersProvider _provider;
        private ClientManagerService _client;
        #endregion

        public RestaurantPrinters(string namePage, ClientManagerService clientManager)
            : base(
                Labels.RestaurantPrinters,
                Labels.Printer_Img,
                namePage,
                UtilityModules.CanAdd,
                UtilityModules.CanDelete)
        {
            InitializeComponent();

            _client = clientManager;
            _service = new Service(_client);
            // The provider gets the GetFilter method itself rather than a filter value, so every
            // load it performs sees the current text and checkbox state.
            _provider = new RestaurantPrintersProvider(_service, this.GetFilter);
        }

        #region Override SearchIn

        protected override void AfterLoad(object sender, EventArgs e)
        {
            base.AfterLoad(sender, e);
        }
        protected override void CreateButton(WrapPanel wrapPanel)
        {
            // IsDefault makes Enter trigger Search. These five buttons are the ones ButtonEnable
            // switches on and off.
            _btnSearch = CiD.AddButton(wrapPanel, Labels.Search, Labels.Search_Img, ButtonDictionary.BtnBgWhiteBlue, ImageDictionary.ImageWhite, LabelDictionary.LblButton);
            _btnSearch.Click += btnSearchClick;
            _btnSearch.IsDefault = true;
            _btnClear = CiD.AddButton(wrapPanel, Labels.Clear, Labels.Clear_Img, ButtonDictionary.BtnBgWhiteBlue, ImageDictionary.ImageWhite, LabelDictionary.LblButton);
            _btnClear.Click += btnClearClick;
            _btnAdd = CiD.AddButton(wrapPanel, Labels.Add, Labels.Add_Img, ButtonDictionary.BtnBgWhiteBlue, ImageDictionary.ImageWhite, LabelDictionary.LblButton);
            _btnAdd.Click += btnAddClick;
            _btnDeleteTop = CiD.AddButton(wrapPanel, Labels.Delete, Labels.Delete_Img, ButtonDictionary.BtnBgWhiteBlue, ImageDictionary.ImageWhite, LabelDictionary.LblButton);
            _btnDeleteTop.Click += btnDeleteTopClick;
            _btnExport = CiD.AddButton(wrapPanel, Labels.Export, Labels.Export_Img, ButtonDictionary.BtnBgWhiteBlue, ImageDictionary.ImageWhite, LabelDictionary.LblButton);
            _btnExport.Click += btnExportClick;
        }

        protected override void CreateFastTabFilter(WrapPanel wrapPanel)
        {
            _txtPrinter = CiD.AddTextBox(wrapPanel, Labels.RestaurantPrinters, TextBoxDictionary.FilterTextBox, LabelDictionary.LblFilter);
            _chkEnabled = CiD.AddCheckBox(wrapPanel, Labels.Enabled, LabelDictionary.LblFilter, CheckBoxDictionary.FilterCheckBox);
            // The checkbox starts indeterminate, so GetFilter passes Enabled = null until the user
            // picks a state; ClearFieldFilter returns it to null.
            _chkEnabled.IsThreeState = true;
            _chkEnabled.IsChecked = null;
        }

        protected override void CreateVirtualNavigator()
        {
            // The repeater gets the provider for data, InitColumnsBinding to build its columns,
            // and Search as its callback.
            _virtualNavigator = new VirtualRepeater<RestaurantPrinterModel>(_provider, this.InitColumnsBinding, 100, true, this.Search);
            DetailBlock.Children.Add(_virtualNavigator);
        }

        protected override void InitColumnsBinding(DataGridCustom gridView)
        {
            var dictionary = MessageDictonaryManager.Instance();
            // The selection column binds to a property named "Selected" by string, so renaming
            // that model property would not be caught at compile time.
            gridView.Columns.Add(new DataGridCheckBoxColumnCustom("Selected", "", new DataGridLength(30, DataGridLengthUnitType.Pixel), false, true, gridView, SelectorHandler, 0, null, null, false));
            gridView.Columns.Add(new DataGridColumnTxt(nameof(RestaurantPrinterModel.Printer), Labels.RestaurantPrinters, new DataGridLength(1.5, DataGridLengthUnitType.Star), true, "", BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged, 0, null, 0, null, null, null, null));
            // Context and connection type are shown through the model's _ContextString and
            // _ConnectionTypeString string properties.
            gridView.Columns.Add(new DataGridColumnTxt(nameof(RestaurantPrinterModel._ContextString), Labels.PrinterContext, new DataGridLength(1, DataGridLengthUnitType.Star), true, "", BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged, 0, null, 0, null, null, null, null));
            gridView.Columns.Add(new DataGridColumnTxt(nameof(RestaurantPrinterModel._ConnectionTypeString), Labels.ConnectionType, new DataGridLength(0.8, DataGridLengthUnitType.Star), true, "", BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged, 0, null, 0, null, null, null, null));
            gridView.Columns.Add(new DataGridColumnTxt(nameof(RestaurantPrinterModel.Address), Labels.IpAddress, new DataGridLength(1.2, DataGridLengthUnitType.Star), true, "", BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged, 0, null, 0, null, null, null, null));
            gridView.Columns.Add(new DataGridColumnTxt(nameof(RestaurantPrinterModel.PrinterPath), Labels.PrinterPath, new DataGridLength(1.5, DataGridLengthUnitType.Star), true, "", BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged, 0, null, 0, null, null, null, null));
            gridView.Columns.Add(new DataGridColumnTxt(nameof(RestaurantPrinterModel.Port), Labels.Port, new DataGridLength(0.6, DataGridLengthUnitType.Star), true, "", BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged, 0, null, 0, null, null, null, null));

            gridView.Columns.Add(new DataGridCheckBoxColumnCustom(nameof(RestaurantPrinterModel.Enabled), Labels.Enabled, new DataGridLength(0.8, DataGridLengthUnitType.Star), true, false, gridView, null, 0, null, null, false));

            // The row buttons act on the repeater's CurrentItem, not on the checked rows.
            _btnEditRow = new DataGridColumnButtonCustom(Labels.Edit_Img, new DataGridLength(50, DataGridLengthUnitType.Pixel), ButtonDictionary.BtnBgTransparentDarkBlue);
            gridView.Columns.Add(_btnEditRow);
            _btnEditRow.OnClick += this.btnEditRow;

            _btnDeleteRow = new DataGridColumnButtonCustom(Labels.Delete_Img, new DataGridLength(50, DataGridLengthUnitType.Pixel), ButtonDictionary.BtnBgTransparentDarkBlue);
            gridView.Columns.Add(_btnDeleteRow);
            _btnDeleteRow.OnClick += this.btnDeleteRow;
        }

        protected override void ClearFieldFilter()
        {
            if (_txtPrinter != null)
            {
                _txtPrinter.Text = null;
            }
            if (_chkEnabled != null)
            {
                _chkEnabled.IsChecked = null;
            }
            // Clearing also empties the grid; no new search is started until the user runs one.
            _virtualNavigator?.Clear();
        }

        protected override GenericFilter GetFilter()
        {
            RestaurantPrintersFilter filter = new RestaurantPrintersFilter("");
            // Invoke runs synchronously on the UI thread, so the filter is filled before it is
            // returned even when the provider calls GetFilter from another thread.
            Dispatcher.Invoke(() =>
            {
                filter.Printer = _txtPrinter?.Text;
                filter.Enabled = _chkEnabled?.IsChecked;
            });
            return filter;
        }

        protected override void Search()
        {
            try
            {
                // ButtonEnable posts its work through BeginInvoke, so the disable and re-enable
                // run in order on the UI thread after this method returns. If Refresh throws, the
                // error is logged and the buttons are still re-enabled.
                this.ButtonEnable(false);
                _virtualNavigator.Refresh();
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
        /// Callable from any thread. The buttons change only when the UI thread runs the queued
        /// action, so the change happens after the caller returns.
        /// </summary>
        protected override void ButtonEnable(bool enable)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                _btnSearch.IsEnabled = enable;
                _btnClear.IsEnabled = enable;
                _btnAdd.IsEnabled = enable;
                _btnDeleteTop.IsEnabled = enable;
                _btnExport.IsEnabled = enable;
            }));
        }
        /// <summary>
        /// Exposes the repeater to the base class as a plain object. It is null before
        /// CreateVirtualNavigator runs and after OnDispose.
        /// </summary>
        protected override object GetVirtualNavigator()
        {
            return _virtualNavigator;
        }
    #endregion

    #region Events

        #region Delete / Edit Row from DataGrid
        private void btnDeleteRow(object sender, RoutedEventArgs e)
        {
            // The prompt for one item appears before CurrentItem is checked. With no current row,
            // the user confirms and nothing is deleted.
            if (!PopUp.ShowConfirmDelete(1))
            {
                return;
            }
            RestaurantPrinterModel model = _virtualNavigator.CurrentItem;
            if (model != null)
            {
                // On failure an error popup is shown and the grid is left as it was.
                if (_service.DeleteRestaurantPrinters(new[] { model }))
                {
                    // The reload is queued to the UI thread from a pool task, so this handler
                    // returns before the grid refreshes. Only the repeater is refreshed here,
                    // whereas the toolbar delete reruns Search.
                    Task.Run(() =>
                    {
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            _virtualNavigator.Refresh();
                        }));
                    });
                }
                else
                {
                    PopUp popUp = new PopUp(TypePopUp.Error, Labels.DeleteError, this, default(TextBlockDictionary), LabelDictionary.LBL_025, WindowsDictionary.WindowO, null);
                    popUp.ShowEx();
                }
            }
        }

        private void btnEditRow(object sender, RoutedEventArgs e)
        {
            // The record is fetched again by ID, so the wizard edits the service's copy rather
            // than the grid row. CurrentItem is dereferenced without a null check.
            RestaurantPrinterModel model = _service.GetRestaurantPrinter(_virtualNavigator.CurrentItem.ID);
            if (model != null)
            {
                RestaurantPrinterModel saved = this.addOrUpdate(new Wizard.Wizard_RestaurantPrinter(model, Labels.RestaurantPrinters, _service), Labels.Edit_Img.ToBitmap());
                // The grid is updated with the value returned by addOrUpdate, and only when the
                // save succeeded.
                if (saved != null)
                {
                    _virtualNavigator.UpdateGrid(saved);
                }
            }
        }
        #endregion

        private void btnExportClick(object sender, RoutedEventArgs e)
        {
            this.Export<RestaurantPrinterModel>(_virtualNavigator);
        }

        private void btnDeleteTopClick(object sender, RoutedEventArgs e)
        {
            // The confirmation shows the count of selected rows. With zero rows the prompt still
            // appears, and the Count check below then skips the service call.
            var sel = _virtualNavigator.GetSelectedRow(false).Cast<RestaurantPrinterModel>().ToList();
            if (!PopUp.ShowConfirmDelete(sel.Count))
            {
                return;
            }
            var selected = sel;
            if (selected.Count > 0)
            {
                // All selected printers go to the service in one call. On success, Search reloads
                // the grid and disables the toolbar while it runs.
                if (_service.DeleteRestaurantPrinters(selected.ToArray()))
                {
                    this.Search();
                }
                else
                {
                    PopUp popUp = new PopUp(TypePopUp.Error, Labels.DeleteError, this, default(TextBlockDictionary), LabelDictionary.LBL_025, WindowsDictionary.WindowO, null);
                    popUp.ShowEx();
                }
            }
        }

        private void btnAddClick(object sender, RoutedEventArgs e)
        {
            // The result is ignored and Search runs even when the dialog was cancelled or the save
            // failed.
            this.addOrUpdate(new Wizard.Wizard_RestaurantPrinter(new RestaurantPrinterModel(), Labels.RestaurantPrinters, _service), Labels.Edit_Img.ToBitmap());
            this.Search();
        }

        private void btnClearClick(object sender, RoutedEventArgs e)
        {
            // Disable and re-enable are queued through ButtonEnable, so they run on the UI thread
            // after the clear has finished.
            this.ButtonEnable(false);
            this.ClearFieldFilter();
            this.ButtonEnable(true);
        }

        private void btnSearchClick(object sender, RoutedEventArgs e)
        {
            this.Search();
        }
        #endregion

        #region Method

        private RestaurantPrinterModel addOrUpdate(AncestralStepWizard ancestralStepWizard, System.Drawing.Bitmap logo)
        {
            PageWizard window = new PageWizard(this, ancestralStepWizard, Labels.RestaurantPrinters, logo, UtilityModules.CanSave, false);
            // Only a dialog that closes with true goes on to save; otherwise the method returns
            // null without a popup.
            if (window.ShowDialog().Value)
            {
                // Null comes back in three cases: cancel, no model from the wizard, or a failed
                // save. Callers cannot tell these apart. A non-null result is the model returned
                // by the service, not the wizard's copy.
                if (window.TryGetModel<RestaurantPrinterModel>(out RestaurantPrinterModel model))
                {
                    RestaurantPrinterModel rateModel = _service.AddOrUpdateRestaurantPrinter(model);
                    if (rateModel == null)
                    {
                        PopUp popUp = new PopUp(TypePopUp.Error, Labels.AddOrUpdateError, this, default(TextBlockDictionary), LabelDictionary.LBL_025, WindowsDictionary.WindowO, null);
                        popUp.ShowEx();
                    }
                    return rateModel;
                }
                else
                {
                    PopUp popUp = new PopUp(TypePopUp.Error, Labels.AddOrUpdateError, this, default(TextBlockDictionary), LabelDictionary.LBL_025, WindowsDictionary.WindowO, null);
                    popUp.ShowEx();
                }
            }
            return null;
        }
        #endregion

        protected override void OnDispose()
        {
            // After disposal the repeater and provider references are dropped, so Search,
            // GetFilter-driven loads and the grid handlers must not run on this page again.
            _virtualNavigator.Dispose();
            _virtualNavigator = null;
            _provider = null;
        }

        protected override void OnFinalize()
        {
        }
    }
}
