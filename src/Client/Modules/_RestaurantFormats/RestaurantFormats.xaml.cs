/*
 * Lists restaurant formats in a virtualized grid, filters them by format text and a three-state
 * enabled checkbox, and lets the user add, edit, delete and export them. The constructor wraps the
 * given ClientManagerService in a Service and builds a RestaurantFormatsProvider that reads its
 * filter through GetFilter, so the filter controls are read each time the grid queries. The
 * overrides create the toolbar buttons, the filter fields and the grid, and AfterLoad runs the
 * first search. Adds and edits go through addOrUpdate, which shows a PageWizard dialog and saves
 * its model through the service. Deletes are refused for any set that contains a default format.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Client.Modules._RestaurantFormats.Wizard;
using Client.ObjectProviders;
using Client.Services;
using SolteRel.Utility;
using Common.Helper;
using Common.Helper.Extention;
using Common.Model;
using Common.Model.Filter;
using CR_ClientManagerService;
using VisualApplicationFramework;
using VisualApplicationFramework.Controls.CustomControl;
using VisualApplicationFramework.Controls.CustomControl.CustomDateColums;
using VisualApplicationFramework.Controls.Virtualization;


namespace Client.Modules._RestaurantFormats
{
    public partial class RestaurantFormats : PageAncestralNavigator
    {
        /// <summary>
        /// Filter controls stay null until CreateFastTabFilter runs, which is why GetFilter and
        /// ClearFieldFilter guard them.
        /// </summary>
        private TextBox _txtFormat;
        private CheckBox _chkEnabled;
        private Service _service;
        private VirtualRepeater<RestaurantFormatModel> _virtualNavigator;
        /// <summary>
        /// Holds GetFilter as a delegate, so each query reads the current control values rather
        /// than a snapshot from construction.
        /// </summary>
        private RestaurantFormatsProvider _provider;
        private ClientManagerService _client;

        public RestaurantFormats(string namePage, ClientManagerService clientManager) : base(NerpLabels._Labels.Labels.RestaurantFormats, NerpLabels._Labels.Labels.RestaurantTableService_Img, namePage, UtilityModules.CanAdd, UtilityModules.CanDelete)
        {
            InitializeComponent();

            _client = clientManager;
            // The service must exist before the provider is built, because the provider receives
            // it.
            _service = new Service(_client);
            _provider = new RestaurantFormatsProvider(_service, GetFilter);
        }

        protected override void AfterLoad(object sender, EventArgs e)
        {
            base.AfterLoad(sender, e);
            // Loads the grid once the page has loaded, using the empty filter set up in
            // CreateFastTabFilter.
            Search();
        }

        #region create old ui

        /// <summary>
        /// These five buttons are the ones ButtonEnable toggles; a button added here must also be
        /// added there, and all five must exist before ButtonEnable runs.
        /// </summary>
        protected override void CreateButton(WrapPanel wrapPanel)
        {
            _btnSearch = CiD.AddButton(wrapPanel, NerpLabels._Labels.Labels.Search, NerpLabels._Labels.Labels.Search_Img, ButtonDictionary.LeftSearch);
            _btnSearch.Click += btnSearchClick;
            // As the default button, Search is triggered by Enter while typing in the filter
            // fields.
            _btnSearch.IsDefault = true;

            _btnClear = CiD.AddButton(wrapPanel, NerpLabels._Labels.Labels.Clear, NerpLabels._Labels.Labels.Clear_Img, ButtonDictionary.LeftSearch);
            _btnClear.Click += btnClearClick;

            _btnAdd = CiD.AddButton(wrapPanel, NerpLabels._Labels.Labels.Add, NerpLabels._Labels.Labels.Add_Img, ButtonDictionary.LeftSearch);
            _btnAdd.Click += btnAddClick;

            _btnDeleteTop = CiD.AddButton(wrapPanel, NerpLabels._Labels.Labels.Delete, NerpLabels._Labels.Labels.Delete_Img, ButtonDictionary.LeftSearch);
            _btnDeleteTop.Click += btnDeleteTopClick;

            _btnExport = CiD.AddButton(wrapPanel, NerpLabels._Labels.Labels.Export, NerpLabels._Labels.Labels.Export_Img, ButtonDictionary.LeftSearch);
            _btnExport.Click += btnExportClick;
        }

        protected override void CreateFastTabFilter(WrapPanel wrapPanel)
        {
            _txtFormat = CiD.AddTextBox(wrapPanel, NerpLabels._Labels.Labels.RestaurantFormat);
            _chkEnabled = CiD.AddCheckBox(wrapPanel, NerpLabels._Labels.Labels.Enabled);
            // Three states let the filter express enabled, disabled or either; null is the
            // "either" state, and GetFilter passes it on as a null Enabled value.
            _chkEnabled.IsThreeState = true;
            _chkEnabled.IsChecked = null;
        }

        protected override void CreateVirtualNavigator()
        {
            // Search is handed to the grid as a callback alongside the provider and the column
            // setup.
            _virtualNavigator = new VirtualRepeater<RestaurantFormatModel>(_provider, InitColumnsBinding, 100, true, Search);
            DetailBlock.Children.Add(_virtualNavigator);
        }

        protected override void InitColumnsBinding(DataGridCustom gridView)
        {

            // The only editable column (read-only flag false); its SelectorHandler drives the
            // selection that btnDeleteTopClick reads through GetSelectedRow.
            gridView.Columns.Add(new DataGridCheckBoxColumnCustom("Selected",
                                                                  "",

                                                                  new System.Windows.Controls.DataGridLength(30, DataGridLengthUnitType.Pixel),
                                                                  false, // bIsReadOnly
                                                                  true,
                                                                  gridView,
                                                                  SelectorHandler));

            // Data columns bind by property name on RestaurantFormatModel and are read-only, so
            // the grid never edits a record; changes go through the wizard.
            gridView.Columns.Add(new DataGridColumnTxt("GroupName",
                                                 NerpLabels._Labels.Labels.RestaurantFormatGroup,
                                                 new System.Windows.Controls.DataGridLength(1.2, DataGridLengthUnitType.Star),
                                                 true, // bIsReadOnly
                                                 "",   // cTxtBinding
                                                 System.Windows.Data.BindingMode.TwoWay,
                                                 System.Windows.Data.UpdateSourceTrigger.PropertyChanged));

            gridView.Columns.Add(new DataGridColumnTxt("Format",
                                                 NerpLabels._Labels.Labels.RestaurantFormat,
                                                 new System.Windows.Controls.DataGridLength(1.5, DataGridLengthUnitType.Star),
                                                 true, // bIsReadOnly
                                                 "",   // cTxtBinding
                                                 System.Windows.Data.BindingMode.TwoWay,
                                                 System.Windows.Data.UpdateSourceTrigger.PropertyChanged));

            gridView.Columns.Add(new DataGridColumnTxt("_RuleText",
                                                 NerpLabels._Labels.Labels.RestaurantFormatRule,
                                                 new System.Windows.Controls.DataGridLength(1, DataGridLengthUnitType.Star),
                                                 true, // bIsReadOnly
                                                 "",   // cTxtBinding
                                                 System.Windows.Data.BindingMode.TwoWay,
                                                 System.Windows.Data.UpdateSourceTrigger.PropertyChanged));

            gridView.Columns.Add(new DataGridColumnTxt("ExtrasMultiplier",
                                                 NerpLabels._Labels.Labels.RestaurantFormatExtrasMultiplier,
                                                 new System.Windows.Controls.DataGridLength(1, DataGridLengthUnitType.Star),
                                                 true, // bIsReadOnly
                                                 "",   // cTxtBinding
                                                 System.Windows.Data.BindingMode.TwoWay,
                                                 System.Windows.Data.UpdateSourceTrigger.PropertyChanged));

            gridView.Columns.Add(new DataGridColumnTxt("RoundingStep",
                                                 NerpLabels._Labels.Labels.RestaurantFormatRoundingStep,
                                                 new System.Windows.Controls.DataGridLength(0.8, DataGridLengthUnitType.Star),
                                                 true, // bIsReadOnly
                                                 "",   // cTxtBinding
                                                 System.Windows.Data.BindingMode.TwoWay,
                                                 System.Windows.Data.UpdateSourceTrigger.PropertyChanged));

            gridView.Columns.Add(new DataGridColumnTxt("StockMultiplier",
                                                 NerpLabels._Labels.Labels.RestaurantFormatStockMultiplier,
                                                 new System.Windows.Controls.DataGridLength(0.8, DataGridLengthUnitType.Star),
                                                 true,
                                                 "",
                                                 System.Windows.Data.BindingMode.TwoWay,
                                                 System.Windows.Data.UpdateSourceTrigger.PropertyChanged));

            gridView.Columns.Add(new DataGridColumnTxt("SortOrder",
                                                 NerpLabels._Labels.Labels.RestaurantFormatSortOrder,
                                                 new System.Windows.Controls.DataGridLength(0.6, DataGridLengthUnitType.Star),
                                                 true,
                                                 "",
                                                 System.Windows.Data.BindingMode.TwoWay,
                                                 System.Windows.Data.UpdateSourceTrigger.PropertyChanged));

            // Shows the IsDefault flag that canDelete checks before any delete.
            gridView.Columns.Add(new DataGridCheckBoxColumnCustom("IsDefault",
                                                            NerpLabels._Labels.Labels.RestaurantFormatIsDefault,
                                                            new System.Windows.Controls.DataGridLength(0.8, DataGridLengthUnitType.Star),
                                                            true,
                                                            false,
                                                            gridView));

            gridView.Columns.Add(new DataGridCheckBoxColumnCustom("Enabled",
                                                            NerpLabels._Labels.Labels.Enabled,
                                                            new System.Windows.Controls.DataGridLength(0.8, DataGridLengthUnitType.Star),
                                                            true,
                                                            false,
                                                            gridView));

            // The per-row buttons are kept in base-class fields and act on the grid's CurrentItem
            // rather than on the checkbox selection.
            _btnEditRow = new DataGridColumnButtonCustom(NerpLabels._Labels.Labels.Edit_Img,
                                                         new System.Windows.Controls.DataGridLength(50, DataGridLengthUnitType.Pixel),
                                                         ButtonDictionary.Modify);

            gridView.Columns.Add(_btnEditRow);
            _btnEditRow.OnClick += btnEditRow;

            _btnDeleteRow = new DataGridColumnButtonCustom(NerpLabels._Labels.Labels.Delete_Img,
                                                           new System.Windows.Controls.DataGridLength(50, DataGridLengthUnitType.Pixel),
                                                           ButtonDictionary.Delete);
            gridView.Columns.Add(_btnDeleteRow);
            _btnDeleteRow.OnClick += btnDeleteRow;

        }

        /// <summary>
        /// Resets both filters to their empty state and clears the rows, but does not query again;
        /// the user must press Search to reload.
        /// </summary>
        protected override void ClearFieldFilter()
        {
            if (_txtFormat != null)
            {
                _txtFormat.Text = null;
            }

            if (_chkEnabled != null)
            {
                _chkEnabled.IsChecked = null;
            }

            _virtualNavigator?.Clear();
        }

        #endregion

        #region methods

        protected override GenericFilter GetFilter()
        {
            var filter = new RestaurantFormatsFilter(null, false, false);
            // Dispatcher.Invoke reads the controls synchronously on the UI thread, so this works
            // even when the provider calls it from another thread, and the filter is complete
            // before it is returned.
            Dispatcher.Invoke(() =>
            {
                filter.Format = _txtFormat?.Text;
                // An indeterminate checkbox yields null here, a checked one true, an unchecked one
                // false.
                filter.Enabled = _chkEnabled?.IsChecked;
            });
            return filter;
        }

        protected override void Search()
        {
            try
            {
                // Buttons are disabled during the refresh so a second search, delete or export
                // cannot start while the grid is reloading. Any exception is only logged, and the
                // buttons are enabled again in either case.
                ButtonEnable(false);
                _virtualNavigator.Refresh();

            }
            catch (Exception e)
            {
                Logger.Error(e);
            }
            finally
            {
                ButtonEnable(true);
            }
        }

        /// <summary>
        /// BeginInvoke queues the change on the UI thread without waiting, so this can be called
        /// from any thread.
        /// </summary>
        protected override void ButtonEnable(bool enable)
        {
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
            // Exposes the grid to the base page as a plain object.
            return _virtualNavigator;
        }
        #endregion

        #region events

        /// <summary>
        /// Deletes only the grid's current item: a default row is refused, the user confirms a
        /// count of one, then the service deletes it.
        /// </summary>
        private void btnDeleteRow(object sender, RoutedEventArgs e)
        {
            var row = _virtualNavigator.CurrentItem;
            if (row == null || !canDelete(new[] { row }))
            {
                return;
            }
            if (!PopUp.ShowConfirmDelete(1))
            {
                return;
            }
            if (_service.DeleteRestaurantFormats(new[] { row }))
            {
                // The refresh is queued back onto the UI thread to run after this handler returns;
                // it calls Refresh directly rather than Search, so the buttons are not toggled.
                Task.Run(delegate()
                {
                    base.Dispatcher.BeginInvoke(new Action(delegate()
                    {
                        _virtualNavigator.Refresh();
                    }));
                });
                return;
            }

            // Reached only when the service reports failure; the grid is left as it was.
            new PopUp(TypePopUp.Error, NerpLabels._Labels.Labels.DeleteError, this, TextBlockDictionary.StandardMessageError, LabelDictionary.StandarMessage, WindowsDictionary.StandardMessage).ShowEx();
        }

        /// <summary>
        /// All-or-nothing check: if any model is default, the whole batch is refused. For example,
        /// three selected rows with one default delete none and show one info popup; an empty set
        /// returns true.
        /// </summary>
        private bool canDelete(IEnumerable<RestaurantFormatModel> models)
        {
            if (!models.Any(m => m.IsDefault))
            {
                return true;
            }

            new PopUp(TypePopUp.Info, NerpLabels._Labels.Labels.RestaurantFormatDefaultNotDeletable, this, TextBlockDictionary.StandardMessageError, LabelDictionary.StandarMessage, WindowsDictionary.StandardMessage).ShowEx();
            return false;
        }

        /// <summary>
        /// Edits the current row by reloading its full record by ID, so the wizard works on the
        /// service's copy rather than the grid row.
        /// </summary>
        private void btnEditRow(object sender, RoutedEventArgs e)
        {
            var view = _virtualNavigator.CurrentItem;
            if (view == null)
            {
                return;
            }

            var wizard = _service.GetRestaurantFormats(new RestaurantFormatsFilter(view.ID, false, true))
                                 .FirstOrDefault();
            // A record no longer found by its ID ends the edit silently, without a message.
            if (wizard == null)
            {
                return;
            }

            // Search runs only when addOrUpdate returns a saved model; cancelling or a failed save
            // leaves the grid as is.
            var model = addOrUpdate(new Wizard_RestaurantFormat(wizard, NerpLabels._Labels.Labels.RestaurantFormats, groupNames()), NerpLabels._Labels.Labels.Edit_Img.ToBitmap());
            if (model != null)
            {
                Search();
            }

        }

        private void btnExportClick(object sender, RoutedEventArgs e)
        {
            Export(_virtualNavigator);
        }

        /// <summary>
        /// Deletes every row ticked in the Selected column; an empty selection returns without a
        /// message.
        /// </summary>
        private void btnDeleteTopClick(object sender, RoutedEventArgs e)
        {
            var allSelect = _virtualNavigator.GetSelectedRow(false).Cast<RestaurantFormatModel>().ToList();
            if (allSelect.Count == 0 || !canDelete(allSelect))
            {
                return;
            }

            // The confirmation shows how many rows will be deleted.
            if (!PopUp.ShowConfirmDelete(allSelect.Count))
            {
                return;
            }

            if (_service.DeleteRestaurantFormats(allSelect.ToArray()))
            {
                // Search, unlike the per-row delete, also disables and re-enables the buttons
                // around the refresh.
                Search();
                return;
            }

            new PopUp(TypePopUp.Error, NerpLabels._Labels.Labels.DeleteError, this, TextBlockDictionary.StandardMessageError, LabelDictionary.StandarMessage, WindowsDictionary.StandardMessage).ShowEx();
        }

        /// <summary>
        /// Starts the wizard on a new empty model; Search runs even when the dialog is cancelled or
        /// the save fails.
        /// </summary>
        private void btnAddClick(object sender, RoutedEventArgs e)
        {
            addOrUpdate(new Wizard_RestaurantFormat(new RestaurantFormatModel(), NerpLabels._Labels.Labels.RestaurantFormats, groupNames()), NerpLabels._Labels.Labels.Edit_Img.ToBitmap());
            Search();
        }

        /// <summary>
        /// Builds the group choices for the wizard from every stored format: names are taken, blank
        /// or null ones dropped, duplicates removed and the rest sorted. For example "Bar", null,
        /// "Pizza", "Bar", " " gives "Bar", "Pizza". Each call queries the service again.
        /// </summary>
        private string[] groupNames() => _service.GetRestaurantFormats(new RestaurantFormatsFilter(null, false, true))
                                                 .Select(f => f.GroupName)
                                                 .Where(n => !string.IsNullOrWhiteSpace(n))
                                                 .Distinct()
                                                 .OrderBy(n => n)
                                                 .ToArray();

        /// <summary>
        /// Buttons are disabled while the filters are cleared and then enabled again; no search
        /// follows.
        /// </summary>
        private void btnClearClick(object sender, RoutedEventArgs e)
        {
            ButtonEnable(false);
            ClearFieldFilter();
            ButtonEnable(true);
        }

        private void btnSearchClick(object sender, RoutedEventArgs e) => Search();
        
        #endregion

        #region popup

        /// <summary>
        /// Shows the wizard as a modal dialog and, when it is confirmed, saves its model through
        /// the service. It returns the saved model on success; it returns null without a message
        /// when the dialog is cancelled or closed, and null with an error popup when the wizard has
        /// no model or the service returns null.
        /// </summary>
        private RestaurantFormatModel addOrUpdate(AncestralStepWizard ancestralStepWizard, System.Drawing.Bitmap logo)
        {
            var wizard = new PageWizard(this, ancestralStepWizard, NerpLabels._Labels.Labels.RestaurantFormats, logo, UtilityModules.CanSave);
            var bResult = wizard.ShowDialog();
            // ShowDialog can return null as well as false; both count as cancel.
            if (bResult == null || !bResult.Value)
            {
                return null;
            }

            if (wizard.TryGetModel<RestaurantFormatModel>(out var model))
            {
                var result = _service.AddOrUpdateRestaurantFormat(model);
                if (result != null)
                {
                    return result;
                }
            }

            new PopUp(TypePopUp.Error, NerpLabels._Labels.Labels.AddOrUpdateError, this, TextBlockDictionary.StandardMessageError, LabelDictionary.StandarMessage, WindowsDictionary.StandardMessage).ShowEx();

            return null;
        }

        #endregion

        #region Dispose

        /// <summary>
        /// Disposes the grid and drops the references, so no handler that uses the grid or provider
        /// may run after this.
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

}
