/*
 * Shows item lots and their expirations in a virtualized grid, filtered by the fields on a
 * fast-tab panel, and lets the user edit rows, save them, export them or print them as a report.
 * The provider built in the constructor calls GetFilter whenever the navigator refreshes.
 * GetFilter reads the controls on the UI thread and also keeps a copy of the filter and a readable
 * text of it for the report. Edited rows collect in _dctToUpdate, keyed by ID, until save sends
 * them to the service. An expiration range can be handed in through FiltraScadenze before or after
 * the page loads; it is held as pending and applied once.
 */
using Common;
using Common.BindingConverter;
using Common.GlobalProperties;
using Common.Helper;
using Common.Helper.Extention;
using Common.Model;
using Common.Model.Filter;
using Common.Service.ServiceModel.Items;
using Common.StringFormat;
using Microsoft.Reporting.WinForms;
using ReportManager;
using ReportManager.Enum;
using ReportManager.ReportModel.ReportModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using VisualApplicationFramework;
using VisualApplicationFramework.Controls.CustomControl;
using VisualApplicationFramework.Controls.CustomControl.CustomDateColums;
using VisualApplicationFramework.Controls.Virtualization;
using Xceed.Wpf.Toolkit;

namespace Client.Modules._ItemsLotsAndExpirations
{
    /// <summary>
    /// Logica di interazione per ItemsLotsAndExpirations.xaml
    /// </summary>
    public partial class ItemsLotsAndExpirations : PageAncestralNavigator
    {
        private Button _btnSave;
        private Button _btnClose;
        private Button _btnReport;

        private TextBox _txtItemCode;
        private TextBox _txtBarcode;
        private TextBox _txtDescription;
        private TextBox _txtLot;
        private CheckBox _chkExpired;
        private CheckBox _chkClosed;
        private ComboBox _cmbWarehouse;
        private ComboBox _cmbSupplier;

        private TimeSpanUpDown _tspExpNext;
        private DatePicker _dtpExpMin;

        private Services.Service _service;
        private VirtualRepeater<ItemLotsAndExpirationModel> _virtualNavigator;
        private ObjectProviders.ItemsLotsAndExpirationsProvider _provider;
        private CR_ClientManagerService.ClientManagerService _client;


        private Dictionary<long, ItemLotsAndExpirationModel> _dctToUpdate;   // Dizionario con gli item modificati nel DataGrid
        private DataGrid _grid; // Data GRID

        //UiFilter attuale
        private ItemLotsAndExpirationsFilter _reportFilter;
        /// <summary>
        /// Readable "label: value" summary of the filter fields, built at the same moment as
        /// _reportFilter so the report header matches the rows it prints.
        /// </summary>
        private string _reportFilterText;

        // UiFilter attivi (periodo di scadenze per avviso servizio)
        private Tuple<DateTime, DateTime> _scadenzeAvviso;

        public ItemsLotsAndExpirations(string namePage, CR_ClientManagerService.ClientManagerService client)
            : base(NerpLabels._Labels.Labels.LotsAndExp, NerpLabels._Labels.Labels.LotsAndExp_Img, namePage, SolteRel.Utility.UtilityModules.CanAdd, SolteRel.Utility.UtilityModules.CanDelete, false)
        {
            InitializeComponent();
            _client = client;

            _service = new Services.Service(_client);
            // The provider gets GetFilter as a callback, so every load of the grid reads the
            // filter controls as they are at that moment rather than a filter fixed here.
            _provider = new ObjectProviders.ItemsLotsAndExpirationsProvider(_service, GetFilter);
            _dctToUpdate = new Dictionary<long, ItemLotsAndExpirationModel>();
        }

        protected override void AfterLoad(object sender, EventArgs e)
        {
            base.AfterLoad(sender, e);

            // Applies an expiration range that FiltraScadenze stored before the filter controls
            // existed; if none was stored, this does nothing.
            applicaScadenzeAvviso();
        }

        /// <summary>
        /// Entry point for setting an expiration window from outside the page. The range is stored
        /// first and applied immediately only when the filter controls already exist (_chkClosed is
        /// created last in CreateFastTabFilter); otherwise AfterLoad applies it.
        /// </summary>
        public void FiltraScadenze(DateTime da, DateTime a)
        {
            _scadenzeAvviso = Tuple.Create(da, a);

            if (_chkClosed != null)
                applicaScadenzeAvviso();
        }

        /// <summary>
        /// Takes the pending range and clears the field before using it, so the same range is
        /// applied once even if both FiltraScadenze and AfterLoad reach this method.
        /// </summary>
        private void applicaScadenzeAvviso()
        {
            var scadenze = _scadenzeAvviso;
            _scadenzeAvviso = null;

            if (scadenze == null) return;

            // Resets every filter and empties the grid first, so only the range below restricts
            // the search; this also drops the saved report filter until Search builds a new one.
            ClearFieldFilter();

            _chkClosed.IsChecked = false;

            _dtpExpMin.SelectedDate = scadenze.Item1;

            // The upper bound is stored as a span from now, which is how the ExpNext filter is
            // expressed. For example, if the range ends 5 days from now, the span is about 5 days,
            // and filterText later shows it as an expiration before that end date.
            _tspExpNext.Value = scadenze.Item2 - DateTime.Now;

            Search();
        }

        #region Components

        protected override void CreateButton(WrapPanel wrapPanel)
        {
            // IsDefault makes Enter run a search. Save and Close are left out of ButtonEnable, so
            // they stay clickable while a search runs.
            _btnSearch = CiD.AddButton(wrapPanel, NerpLabels._Labels.Labels.Search, NerpLabels._Labels.Labels.Search_Img, ButtonDictionary.Sfondo, ImageDictionary.Sfondo, LabelDictionary.LabelButton);
            _btnSearch.Click += btnSearchClick;
            _btnSearch.IsDefault = true;

            _btnSave = CiD.AddButton(wrapPanel, NerpLabels._Labels.Labels.Save, NerpLabels._Labels.Labels.Save_Img, ButtonDictionary.Sfondo, ImageDictionary.Sfondo, LabelDictionary.LabelButton);
            _btnSave.Click += _btnSave_Click;

            _btnClear = CiD.AddButton(wrapPanel, NerpLabels._Labels.Labels.Clear, NerpLabels._Labels.Labels.Clear_Img, ButtonDictionary.Sfondo, ImageDictionary.Sfondo, LabelDictionary.LabelButton);
            _btnClear.Click += btnClearClick;

            _btnExport = CiD.AddButton(wrapPanel, NerpLabels._Labels.Labels.Export, NerpLabels._Labels.Labels.Export_Img, ButtonDictionary.Sfondo, ImageDictionary.Sfondo, LabelDictionary.LabelButton);
            _btnExport.Click += btnExportClick;

            _btnReport = CiD.AddButton(wrapPanel, NerpLabels._Labels.Labels.Reports, NerpLabels._Labels.Labels.Report_Img, ButtonDictionary.Sfondo, ImageDictionary.Sfondo, LabelDictionary.LabelButton);
            _btnReport.Click += btnReportClick;

            _btnClose = CiD.AddButton(wrapPanel, NerpLabels._Labels.Labels.Close, NerpLabels._Labels.Labels.Close_Img, ButtonDictionary.Sfondo, ImageDictionary.Sfondo, LabelDictionary.LabelButton);
            _btnClose.Click += _btnClose_Click;
        }

        /// <summary>
        /// Builds the filter controls and their starting values: expirations from one year back, a
        /// 10-day ExpNext span, Expired in its third (null) state and Closed unchecked.
        /// </summary>
        protected override void CreateFastTabFilter(WrapPanel wrapPanel)
        {
            _txtItemCode = CiD.AddTextBox(wrapPanel, NerpLabels._Labels.Labels.ItemCode, TextBoxDictionary.Sfondo, LabelDictionary.Sfondo);

            _txtBarcode = CiD.AddTextBox(wrapPanel, NerpLabels._Labels.Labels.Barcode, TextBoxDictionary.Sfondo, LabelDictionary.Sfondo);

            _txtDescription = CiD.AddTextBox(wrapPanel, NerpLabels._Labels.Labels.Description, TextBoxDictionary.Sfondo, LabelDictionary.Sfondo);

            // Both combos load their items through their own providers, 20 per page, showing the
            // named text property and using ID as the value. The filter callbacks below read the
            // combo's own text or value.
            _cmbWarehouse = CiD.AddVirtualComboBox<WarehouseModel>(wrapPanel, NerpLabels._Labels.Labels.Warehouse, new ObjectProviders.WarehousesProvider(_service, getFilterWarehouse), 20, "Warehouse", "ID", LabelDictionary.Sfondo, ComboboxDictionary.Sfondo);

            _cmbSupplier = CiD.AddVirtualComboBox<SupplierModel>(wrapPanel, NerpLabels._Labels.Labels.Supplier, new ObjectProviders.SuppliersProvider(_service, getFilterSuppliers), 20, "Society", "ID", LabelDictionary.Sfondo, ComboboxDictionary.Sfondo);

            _dtpExpMin = CiD.AddDatePicker(wrapPanel, NerpLabels._Labels.Labels.FromExp, LabelDictionary.Sfondo, DatePickerDictionary.Sfondo);
            _dtpExpMin.DisplayDate = DateTime.Now.Date.AddYears(-1);
            _dtpExpMin.SelectedDate = DateTime.Now.Date.AddYears(-1);

            // Expired and Closed are three-state, so null is a value that newFilter passes on and
            // that filterText leaves out of the summary.
            _chkExpired = CiD.AddCheckBox(wrapPanel, NerpLabels._Labels.Labels.Expired, LabelDictionary.Sfondo, CheckBoxDictionary.Sfondo, true, false);
            _chkExpired.IsThreeState = true;
            _chkExpired.IsChecked = null;

            _tspExpNext = CiD.AddTimeSpanUpDown(wrapPanel, NerpLabels._Labels.Labels.ExpNext, LabelDictionary.Sfondo, TimeSpanUpDownDictionary.Sfondo);
            _tspExpNext.Value = new TimeSpan(10, 0, 0, 0);

            _txtLot = CiD.AddTextBox(wrapPanel, NerpLabels._Labels.Labels.Lot, TextBoxDictionary.Sfondo, LabelDictionary.Sfondo);

            _chkClosed = CiD.AddCheckBox(wrapPanel, NerpLabels._Labels.Labels.Closed, LabelDictionary.Sfondo, CheckBoxDictionary.Sfondo, true, false);
            _chkClosed.IsThreeState = true;
            _chkClosed.IsChecked = false;
        }

        protected override void CreateVirtualNavigator()
        {
            // The navigator gets the page provider, InitColumnsBinding to build its columns, and
            // Search to call when it needs to reload.
            _virtualNavigator = new VirtualRepeater<ItemLotsAndExpirationModel>(_provider, InitColumnsBinding, 100, true, Search);
            DetailBlock.Children.Add(_virtualNavigator);
        }

        protected override void InitColumnsBinding(DataGridCustom gridView)
        {
            // Keeps the grid so gridView_RowEditEnding can read the row being edited.
            _grid = gridView;
            var msgDict = Common.MessageDictionary.MessageDictonaryManager.Instance();

            // Leading check column for row selection; btnReportClick prints only the checked rows
            // when any are checked.
            gridView.Columns.Add(new DataGridCheckBoxColumnCustom("Selected", "", new DataGridLength(30, DataGridLengthUnitType.Pixel), false, true, gridView, SelectorHandler));

            gridView.Columns.Add(new DataGridColumnTxt("ItemCode", NerpLabels._Labels.Labels.ItemCode, new DataGridLength(2, DataGridLengthUnitType.Star), true));
            gridView.Columns.Add(new DataGridColumnTxt("ItemDescription", NerpLabels._Labels.Labels.Description, new DataGridLength(4, DataGridLengthUnitType.Star), true));
            gridView.Columns.Add(new DataGridColumnTxt("_supplierNameLocal", NerpLabels._Labels.Labels.Supplier, new DataGridLength(2, DataGridLengthUnitType.Star), true));
            gridView.Columns.Add(new DataGridColumnTxt("_warehouseNameLocal", NerpLabels._Labels.Labels.Warehouse, new DataGridLength(1, DataGridLengthUnitType.Star), true));

            gridView.Columns.Add(new DataGridColumnTxt("Quantity", NerpLabels._Labels.Labels.Quantity, new DataGridLength(1, DataGridLengthUnitType.Star), true, LR_StringFormat.Numeric2Digit));
            gridView.Columns.Add(new DataGridColumnTxt("QuantityRemains", NerpLabels._Labels.Labels.QuantityRemains, new DataGridLength(1, DataGridLengthUnitType.Star), true, LR_StringFormat.Numeric2Digit));

            // Lots and Expiration are the only text columns built with false in the fourth
            // argument. Expiration binds two-way on every change through a converter that accepts
            // two date formats.
            gridView.Columns.Add(new DataGridColumnTxt("Lots", NerpLabels._Labels.Labels.Lot, new DataGridLength(2, DataGridLengthUnitType.Star), false));
            gridView.Columns.Add(new DataGridColumnTxt("Expiration", NerpLabels._Labels.Labels.Expiration, new DataGridLength(2, DataGridLengthUnitType.Star), false, "", BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged, 0, new BindConvTextToDatetimeText(new[] { LR_StringFormat.YearMonthDay, LR_StringFormat.Year2MonthDay })));

            gridView.Columns.Add(new DataGridColumnTxt("DataRecived", NerpLabels._Labels.Labels.DateRecived, new DataGridLength(1, DataGridLengthUnitType.Star), true, LR_StringFormat.YearMonthDay));

            gridView.Columns.Add(new DataGridCheckBoxColumnCustom("Closed", NerpLabels._Labels.Labels.Closed, new DataGridLength(90, DataGridLengthUnitType.Pixel), true, false, gridView));

            // Every finished row edit is recorded in _dctToUpdate for the next save.
            gridView.RowEditEnding += gridView_RowEditEnding;
        }

        #endregion Components

        #region Virtualization

        /// <summary>
        /// The provider calls this method, so it marshals to the UI thread with Dispatcher.Invoke
        /// before reading any control. newFilter is called twice, which gives the report and the
        /// provider separate filter objects that are both built from the same control values.
        /// </summary>
        protected override Common.Model.Filter.GenericFilter GetFilter()
        {
            return Dispatcher.Invoke(() =>
            {
                // Salva il filtro corrente per la generazione del report
                _reportFilter = newFilter();
                _reportFilterText = filterText();

                return newFilter();
            });
        }

        /// <summary>
        /// The buttons are disabled during the refresh and enabled again whether or not the refresh
        /// throws, so a failed search does not leave the page locked.
        /// </summary>
        protected override void Search()
        {
            try
            {
                ButtonEnable(false);
                _virtualNavigator.Refresh();
                ButtonEnable(true);
            }
            catch (Exception ex)
            {
                // On failure the buttons are enabled again so the page stays usable.
                Logger.Error(ex);
                ButtonEnable(true);
            }
        }

        protected override void ButtonEnable(bool enable)
        {
            // BeginInvoke queues the change on the UI thread without waiting, so this method can
            // be called from any thread.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                _btnSearch.IsEnabled = enable;
                _btnClear.IsEnabled = enable;
                _btnExport.IsEnabled = enable;
                _btnReport.IsEnabled = enable;
            }));
        }

        /// <summary>
        /// Every control is null-checked because this may run before CreateFastTabFilter has built
        /// them. Unlike the starting state, Closed is reset to null here, not false.
        /// </summary>
        protected override void ClearFieldFilter()
        {
            if (_txtDescription != null) _txtDescription.Text = null;
            if (_txtBarcode != null) _txtBarcode.Text = null;
            if (_txtItemCode != null) _txtItemCode.Text = null;
            if (_txtLot != null) _txtLot.Text = null;
            if (_cmbWarehouse != null)
            {
                _cmbWarehouse.Text = null;
                _cmbWarehouse.SelectedItem = null;
            }
            if (_cmbSupplier != null)
            {
                _cmbSupplier.Text = null;
                _cmbSupplier.SelectedItem = null;
            }
            if (_tspExpNext != null) _tspExpNext.Value = null;
            if (_chkExpired != null) _chkExpired.IsChecked = null;
            if (_chkClosed != null) _chkClosed.IsChecked = null;
            if (_dtpExpMin != null) _dtpExpMin.SelectedDate = null;

            _virtualNavigator?.Clear();

            // With no saved filter, a report with no checked rows has nothing to load and shows
            // the "nothing to print" popup until the next search.
            _reportFilter = null;   // Reset del filtro
        }

        protected override object GetVirtualNavigator()
        {
            return _virtualNavigator;
        }

        #endregion Virtualization

        #region Event

        private void btnExportClick(object sender, RoutedEventArgs e)
        {
            Export(_virtualNavigator);
        }

        /// <summary>
        /// Prints the checked rows sorted by expiration. If none are checked, it fetches from the
        /// service all records matching the filter of the last search, in one call and not page by
        /// page.
        /// </summary>
        private void btnReportClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // If no rows are checked and no filter is saved, the list stays empty and the
                // check below stops with a popup.
                var selectedRows = _virtualNavigator.GetSelectedRow(true);
                string filterText;

                if (selectedRows.Count > 0)
                {
                    selectedRows = selectedRows.OrderBy(o => o.Expiration).ToList();
                    filterText = string.Format(NerpLabels._Labels.Labels.ReportSelectedRows, selectedRows.Count);
                }
                else
                {
                    // Nessuna riga checked → carica tutti i record del filtro corrente
                    if (_reportFilter != null)
                    {
                        GlobalStaticMethods.MouseStateWait();
                        // The wait cursor is set around the call, and the catch block resets it
                        // too, so an exception does not leave the cursor stuck.
                        var response = _service.GetItemLotsAndExpirations(_reportFilter);
                        selectedRows = response?.LotsAndExpirationModels?.ToList() ?? new List<ItemLotsAndExpirationModel>();
                        GlobalStaticMethods.MouseStateArrow();
                    }

                    // The header repeats the filter only for the filtered case; for checked rows
                    // it states their count instead.
                    filterText = _reportFilterText.IsNullOrEmpties() ? "" : NerpLabels._Labels.Labels.Filter + ": " + _reportFilterText;
                }

                if (selectedRows.Count == 0)
                {
                    new PopUp(TypePopUp.AlarmClock, NerpLabels._Labels.Labels.NoItemToPrint, textBlockDictionary: TextBlockDictionary.TextNormal, LabelDictionary: LabelDictionary.LabelNormal, windowsDictionary: WindowsDictionary.Header).ShowEx();
                    return;
                }

                var parameters = new List<ReportParameter>
                {
                    new ReportParameter("Header", NerpLabels._Labels.Labels.LotsAndExp),
                    new ReportParameter("Filter", NerpLabels._Labels.Labels.Date + ": " + DateTime.Now.ToString("d") + (filterText.IsNullOrEmpties() ? "" : " - " + filterText)),
                };

                // Each grid model is wrapped in a report model that matches the
                // ItemLotsAndExpirations dataset the layout expects.
                var lSource = selectedRows.Select(s => new LotsAndExpirationsReportModel(s)).ToList();

                var report = new ReportForm(ReportsLayout.ItemLotsAndExpirations, Datasets.ItemLotsAndExpirations, parameters, lSource);

                report.Show();
            }
            catch (Exception ex)
            {
                GlobalStaticMethods.MouseStateArrow();
                Logger.Error(ex);
                new PopUp(TypePopUp.Negative, NerpLabels._Labels.Labels.OperationFailed, textBlockDictionary: TextBlockDictionary.TextMedium, LabelDictionary: LabelDictionary.LabelNormal, windowsDictionary: WindowsDictionary.Header).ShowEx();
            }
        }

        /// <summary>
        /// Costruisce il filtro dai campi della UI.
        /// Ora include tutti i campi aggiunti: Lot, Expired, Closed, FromExp, WarehouseId, SupplierId.
        /// </summary>
        private ItemLotsAndExpirationsFilter newFilter()
        {
            // Reads the controls directly, so it must run on the UI thread, as GetFilter ensures.
            // An empty combo gives a null ID, and an unset date or span gives null.
            return new ItemLotsAndExpirationsFilter()
            {
                Closed = _chkClosed.IsChecked,
                Expired = _chkExpired.IsChecked,
                Lots = _txtLot.Text,
                Barcode = _txtBarcode.Text,
                ItemDescr = _txtDescription.Text,
                ItemCode = _txtItemCode.Text,
                ExpNext = _tspExpNext.Value,
                WarehouseId = (_cmbWarehouse.SelectedItem as WarehouseModel)?.ID,
                SupplierId = (_cmbSupplier.SelectedItem as SupplierModel)?.ID,
                FromExp = _dtpExpMin.SelectedDate,
            };
        }
        /// <summary>
        /// Produces "label: value" parts joined by " - ", skipping empty text fields and null
        /// checkboxes. Dates use the current culture's short date format.
        /// </summary>
        private string filterText()
        {
            // rende leggibile un valore nullable-boolean come etichetta (NerpLabels)
            string yesNo(bool? value) =>
                value == null ? null : !value.Value ? NerpLabels._Labels.Labels.NoText : NerpLabels._Labels.Labels.YesText;

            var parts = new System.Collections.Generic.List<string>();
            // aggiunge "etichetta: valore" solo se valore non vuoto
            void add(string label, string value)
            {
                if (!value.IsNullOrEmpties()) parts.Add(label + ": " + value);
            }

            add(NerpLabels._Labels.Labels.ItemCode, _txtItemCode.Text);
            add(NerpLabels._Labels.Labels.Barcode, _txtBarcode.Text);
            add(NerpLabels._Labels.Labels.Description, _txtDescription.Text);
            add(NerpLabels._Labels.Labels.Warehouse, (_cmbWarehouse.SelectedItem as WarehouseModel)?.Warehouse);
            add(NerpLabels._Labels.Labels.Supplier, (_cmbSupplier.SelectedItem as SupplierModel)?.Society);
            if (_dtpExpMin.SelectedDate != null) parts.Add(NerpLabels._Labels.Labels.Expiration + " > " + _dtpExpMin.SelectedDate.Value.ToString("d"));
            // The span is shown as the date it reaches from now. For example, a 10-day span read
            // on the 1st shows an expiration before the 11th.
            if (_tspExpNext.Value != null) parts.Add(NerpLabels._Labels.Labels.Expiration + " < " + DateTime.Now.Add(_tspExpNext.Value.Value).ToString("d"));
            add(NerpLabels._Labels.Labels.Expired, yesNo(_chkExpired.IsChecked));
            add(NerpLabels._Labels.Labels.Lot, _txtLot.Text);
            add(NerpLabels._Labels.Labels.Closed, yesNo(_chkClosed.IsChecked));

            return string.Join(" - ", parts);
        }

        private void btnClearClick(object sender, RoutedEventArgs e)
        {
            // Buttons are disabled around the reset, the same way Search does it.
            ButtonEnable(false);

            ClearFieldFilter();

            ButtonEnable(true);
        }

        private void btnSearchClick(object sender, RoutedEventArgs e)
        {
            Search();
        }

        #endregion Event

        #region Virtualization_Combo

        private Common.Model.Filter.SuppliersFilter getFilterSuppliers()
        {
            // The combo's typed text becomes the company-name filter, so the supplier list narrows
            // as the user types.
            var filter = new SuppliersFilter("");
            if (_cmbSupplier != null) filter.Society = _cmbSupplier.Text;

            return filter;
        }

        private Common.Model.Filter.WarehouseFilter getFilterWarehouse()
        {
            var filter = new WarehouseFilter();

            if (_cmbWarehouse != null)
            {
                // Filters warehouses by the combo's selected ID; with nothing selected the ID is
                // null.
                filter.ID = _cmbWarehouse.SelectedValue.ToIntOrNull();
            }

            return filter;
        }

        #endregion Virtualization_Combo

        #region Save

        private bool validate()
        {
            return true;
        }

        /// <summary>
        /// Returns true only when the edits were sent and accepted. On failure or an exception the
        /// edited rows stay in _dctToUpdate, so a later save sends them again.
        /// </summary>
        private bool save()
        {
            // Se la validazione del form è Ok
            try
            {
                if (validate())
                {
                    // Sends every row edited since the last successful save; the dictionary is
                    // cleared once the save succeeds, so those rows are not sent again.
                    if (!_service.UpdateLotAndExp(_dctToUpdate.Values.Cast<ItemLotsAndExpirationModel>().ToArray()))
                    {
                        new PopUp(TypePopUp.Negative, NerpLabels._Labels.Labels.AddOrUpdateError, this, TextBlockDictionary.TextMedium, LabelDictionary.LabelNormal, WindowsDictionary.Header).ShowEx();
                        return false;
                    }
                    else
                    {
                        _dctToUpdate.Clear();
                        new PopUp(TypePopUp.Positive, NerpLabels._Labels.Labels.SaveDone, this, TextBlockDictionary.TextMedium, LabelDictionary.LabelNormal, WindowsDictionary.Header).ShowEx();
                    }
                }
                else
                {
                    new PopUp(TypePopUp.AlarmClock, NerpLabels._Labels.Labels.ErrorValidation, textBlockDictionary: TextBlockDictionary.TextNormal, LabelDictionary: LabelDictionary.LabelNormal, windowsDictionary: WindowsDictionary.Header).ShowEx();
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                Logger.Error(ex);

                new PopUp(TypePopUp.Negative, NerpLabels._Labels.Labels.AddOrUpdateError, this, TextBlockDictionary.TextMedium, LabelDictionary.LabelNormal, WindowsDictionary.Header).ShowEx();
                return false;
            }
        }

        private void _btnSave_Click(object sender, RoutedEventArgs e)
        {
            // Save does nothing when no rows were edited, so no empty update reaches the service.
            if (_dctToUpdate.Count > 0)
                save();
        }

        private void _btnClose_Click(object sender, RoutedEventArgs e)
        {
            if (_dctToUpdate.Count > 0)
            {
                // Chiedo se vuole fare il salvataggio prima di uscire
                var saveBeforeClose = new PopUp(TypePopUp.Question, NerpLabels._Labels.Labels.SavingBeforeClose, textBlockDictionary: TextBlockDictionary.TextNormal, LabelDictionary: LabelDictionary.LabelNormal, windowsDictionary: WindowsDictionary.Header);
                saveBeforeClose.ShowEx();

                // A null dialog result is treated as yes. If the save fails, the page stays open
                // with its edits; answering no closes the page without saving.
                if (saveBeforeClose.DialogResult ?? true)
                {
                    if (!save())
                    {
                        return; // Non chiude la pagina
                    }
                }
            }

            Close();
        }

        /// <summary>
        /// Records the grid's selected item as the edited row. Keying by ID means that editing the
        /// same lot twice keeps one entry holding the latest object, so each lot is sent once per
        /// save.
        /// </summary>
        private void gridView_RowEditEnding(object sender, DataGridRowEditEndingEventArgs e)
        {
            if (_grid != null)
            {
                var current = _grid.SelectedItem as ItemLotsAndExpirationModel;
                if (current != null)
                {
                    if (_dctToUpdate.ContainsKey(current.ID))
                        _dctToUpdate[current.ID] = current;
                    else
                        _dctToUpdate.Add(current.ID, current);
                }
            }
        }

        #endregion Save

        protected override void OnDispose()
        {
            // Releases the navigator and drops the provider reference; the page's grid methods are
            // not meant to run after this.
            _virtualNavigator.Dispose();
            _virtualNavigator = null;
            _provider = null;
        }

        protected override void OnFinalize()
        {
        }
    }
}
