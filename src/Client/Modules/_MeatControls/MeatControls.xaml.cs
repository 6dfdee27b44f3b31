/*
 * Lets the user filter meat-control rows by meat type, document code, lot, warehouse, supplier,
 * date range and document type, list them in a virtual grid, export them, and open a row's source
 * document in its edit wizard. The constructor builds one Service on the client and hands the grid
 * provider the GetFilter method rather than a filter value, so every refresh reads the current
 * control values. Search disables the buttons, refreshes the repeater and re-enables them. The
 * zoom button loads the selected row's document and opens the wizard that matches its type.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Client.Modules._Documents.Wizard;
using Client.ObjectProviders;
using Client.Services;
using Common;
using MessageDictionary = Common.MessageDictionary;
using Common.BindingConverter;
using Common.Enum;
using Common.Helper.Extention;
using Common.Model;
using Common.Model.Filter;
using Common.Model.View;
using Common.StringFormat;
using VisualApplicationFramework;
using VisualApplicationFramework.Controls.CustomControl;
using VisualApplicationFramework.Controls.CustomControl.CustomDateColums;
using IntExtender = Common.Helper.Extention.IntExtender;
using SolteRel.Utility;
using Logger = Common.Helper.Logger;
using CR_ClientManagerService;

namespace Client.Modules._MeatControls
{
    public partial class MeatControls : PageAncestralNavigator
    {
        /// <summary>
        /// The filter controls are created in CreateFastTabFilter, so they are null before it runs;
        /// ClearFieldFilter checks each one for null, but GetFilter reads them without checks.
        /// </summary>
        private TextBox _txtDocumentCode;
        private TextBox _txtLot;
        private ComboBox _cmbWarehouse;
        private ComboBox _cmbSuppliers;
        private ComboBox _cmbDocumentType;
        private ComboBox _cmbMeatType;
        private DatePicker _dtpDateFrom;
        private DatePicker _dtpDateTo;
        /// <summary>
        /// Built once in the constructor from the client and shared by the grid provider, both
        /// combo box providers, document loading and the wizards the zoom button opens.
        /// </summary>
        private readonly Services.Service _service;
        /// <summary>
        /// Created in CreateVirtualNavigator and set to null in OnDispose.
        /// </summary>
        private VirtualRepeater<ViewMeatControlModel> _virtualNavigator;
        private ViewMeatControlsProvider _provider;
        private ClientManagerService _client;
        private DataGridColumnButtonCustom _btnGoItem;

        public MeatControls(string namePage, ClientManagerService client) : base(NerpLabels._Labels.Labels.MeatControls, NerpLabels._Labels.Labels.MeatControls_Img, namePage, UtilityModules.CanAdd, UtilityModules.CanDelete, false)
        {
            InitializeComponent();

            _client = client;
            // The service must exist before the provider, which receives it along with the
            // GetFilter delegate.
            _service = new Services.Service(_client);
            _provider = new ViewMeatControlsProvider(_service, GetFilter);
        }

        protected override void AfterLoad(object sender, EventArgs e)
        {
            base.AfterLoad(sender, e);
        }

        protected override void CreateButton(WrapPanel wrapPanel)
        {
            _btnSearch = wrapPanel.AddButton(NerpLabels._Labels.Labels.Search, NerpLabels._Labels.Labels.Search_Img, ButtonDictionary.Default, ImageDictionary.Default, LabelDictionary.Default);
            _btnSearch.Click += btnSearchClick;
            // IsDefault makes this the WPF default button, so pressing Enter in the page runs a
            // search.
            _btnSearch.IsDefault = true;

            _btnClear = wrapPanel.AddButton(NerpLabels._Labels.Labels.Clear, NerpLabels._Labels.Labels.Clear_Img, ButtonDictionary.Default, ImageDictionary.Default, LabelDictionary.Default);
            _btnClear.Click += btnClearClick;

            _btnExport = wrapPanel.AddButton(NerpLabels._Labels.Labels.Export, NerpLabels._Labels.Labels.Export_Img, ButtonDictionary.Default, ImageDictionary.Default, LabelDictionary.Default);
            _btnExport.Click += btnExportClick;
        }

        protected override void CreateFastTabFilter(WrapPanel wrapPanel)
        {
            _cmbMeatType = wrapPanel.AddComboBox(NerpLabels._Labels.Labels.MeatType, LabelDictionary.Double, ComboboxDictionary.Default);
            // The meat type combo lists every MeatType value, while the document type combo below
            // lists only two types.
            _cmbMeatType.AddSourceEnum(typeof(MeatType));

            _txtDocumentCode = wrapPanel.AddTextBox(NerpLabels._Labels.Labels.DocumentCode, TextBoxDictionary.Default, LabelDictionary.Double);
            _txtLot = wrapPanel.AddTextBox(NerpLabels._Labels.Labels.Lot, TextBoxDictionary.Default, LabelDictionary.Double);

            // The provider is built inside the argument list, before _cmbWarehouse is assigned, so
            // getFilterWarehouse has to cope with the field still being null.
            _cmbWarehouse = wrapPanel.AddVirtualComboBox<WarehouseModel>(NerpLabels._Labels.Labels.Warehouse, new WarehousesProvider(_service, getFilterWarehouse), 20, "Warehouse", "ID", LabelDictionary.Double, ComboboxDictionary.Default);
            _cmbSuppliers = wrapPanel.AddVirtualComboBox<SupplierModel>(NerpLabels._Labels.Labels.Supplier, new SuppliersProvider(_service, getFilterSuppliers), 20, "Society", "ID", LabelDictionary.Double, ComboboxDictionary.Default);

            _dtpDateFrom = wrapPanel.AddDatePicker(NerpLabels._Labels.Labels.DateFrom, LabelDictionary.Double, DatePickerDictionary.Default);
            _dtpDateTo = wrapPanel.AddDatePicker(NerpLabels._Labels.Labels.DateTo, LabelDictionary.Double, DatePickerDictionary.Default);

            _cmbDocumentType = wrapPanel.AddComboBox(NerpLabels._Labels.Labels.DocumentType, LabelDictionary.Double, ComboboxDictionary.Default);
            // Only SuppInvoice and SuppPackingSlip are offered, the same two types the zoom button
            // knows how to open.
            _cmbDocumentType.AddSourceEnum(DocumentType.SuppInvoice, DocumentType.SuppPackingSlip);
        }

        protected override void CreateVirtualNavigator()
        {
            // The repeater gets the provider for data, InitColumnsBinding to build its columns and
            // Search so it can trigger a query itself.
            _virtualNavigator = new VirtualRepeater<ViewMeatControlModel>(_provider, InitColumnsBinding, 100, true, Search);

            DetailBlock.Children.Add(_virtualNavigator);
        }

        protected override void InitColumnsBinding(DataGridCustom gridView)
        {
            var dictonary = MessageDictionary.MessageDictonaryManager.Instance();

            // The check box column is bound to the row's Selected property and reports changes
            // through SelectorHandler.
            gridView.Columns.Add(new DataGridCheckBoxColumnCustom("Selected", "", new DataGridLength(30, DataGridLengthUnitType.Pixel), false, true, gridView, SelectorHandler, 0));
            // MeatType is shown through BindConvEnumToText, which turns the stored MeatType value
            // into its text.
            gridView.Columns.Add(new DataGridColumnTxt("MeatType", NerpLabels._Labels.Labels.MeatType, new DataGridLength(0.6, DataGridLengthUnitType.Star), true, "", BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged, 0, new BindConvEnumToText(typeof(MeatType))));
            gridView.Columns.Add(new DataGridColumnTxt("ProductDescription", NerpLabels._Labels.Labels.ProductDescription, new DataGridLength(1.5, DataGridLengthUnitType.Star), true, "", BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged, 0, null));
            gridView.Columns.Add(new DataGridColumnTxt("Supplier", NerpLabels._Labels.Labels.Supplier, new DataGridLength(1, DataGridLengthUnitType.Star), true, "", BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged, 0, null));
            // Both date columns, DocumentDate here and DateOfSlaughter below, use the
            // Year2MonthDay format.
            gridView.Columns.Add(new DataGridColumnTxt("DocumentDate", NerpLabels._Labels.Labels.Date, new DataGridLength(0.5, DataGridLengthUnitType.Star), true, LR_StringFormat.Year2MonthDay, BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged, 0, null));
            gridView.Columns.Add(new DataGridColumnTxt("DocumentCode", NerpLabels._Labels.Labels.DocumentCode, new DataGridLength(1, DataGridLengthUnitType.Star), true, "", BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged, 0, null));
            gridView.Columns.Add(new DataGridColumnTxt("Quantity", NerpLabels._Labels.Labels.Quantity, new DataGridLength(0.5, DataGridLengthUnitType.Star), true, LR_StringFormat.Numeric2Digit, BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged, 0, null));
            gridView.Columns.Add(new DataGridColumnTxt("Lot", NerpLabels._Labels.Labels.Lot, new DataGridLength(1, DataGridLengthUnitType.Star), true, "", BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged, 0, null));
            gridView.Columns.Add(new DataGridColumnTxt("BreedingCode", NerpLabels._Labels.Labels.BreedingCode, new DataGridLength(1, DataGridLengthUnitType.Star), true, "", BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged, 0, null));
            gridView.Columns.Add(new DataGridColumnTxt("DateOfSlaughter", NerpLabels._Labels.Labels.DateOfSlaughter, new DataGridLength(0.5, DataGridLengthUnitType.Star), true, LR_StringFormat.Year2MonthDay, BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged, 0, null));
            gridView.Columns.Add(new DataGridColumnTxt("EarTag", NerpLabels._Labels.Labels.EarTag, new DataGridLength(1, DataGridLengthUnitType.Star), true, "", BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged, 0, null));
            gridView.Columns.Add(new DataGridColumnTxt("Warehouse", NerpLabels._Labels.Labels.Warehouse, new DataGridLength(1, DataGridLengthUnitType.Star), true, "", BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged, 0, null));

            // Kept in a field so its OnClick can be wired after the column is added; the handler
            // works on the repeater's CurrentItem, not on the clicked button.
            _btnGoItem = new DataGridColumnButtonCustom(NerpLabels._Labels.Labels.Zoom_Img, new DataGridLength(50, DataGridLengthUnitType.Pixel), ButtonDictionary.GoItem);
            gridView.Columns.Add(_btnGoItem);
            _btnGoItem.OnClick += _btnGoItem_OnClick;
        }

        protected override void ButtonEnable(bool enable)
        {
            // BeginInvoke queues the change on the UI thread and returns at once, so this can be
            // called from any thread. Calls run in the order queued, so a disable followed by an
            // enable leaves the buttons enabled.
            base.Dispatcher.BeginInvoke(new Action(() =>
            {
                _btnSearch.IsEnabled = enable;
                _btnClear.IsEnabled = enable;
                _btnExport.IsEnabled = enable;
            }));
        }

        protected override void ClearFieldFilter()
        {
            if (_txtDocumentCode != null)
                _txtDocumentCode.Text = null;
            if (_txtLot != null)
                _txtLot.Text = null;
            // Both Text and SelectedItem are reset so that neither typed text nor a stale
            // selection remains for GetFilter to read.
            if (_cmbWarehouse != null)
            {
                _cmbWarehouse.Text = null;
                _cmbWarehouse.SelectedItem = null;
            }
            if (_cmbSuppliers != null)
            {
                _cmbSuppliers.Text = null;
                _cmbSuppliers.SelectedItem = null;
            }
            if (_dtpDateFrom != null)
                _dtpDateFrom.SelectedDate = null;
            if (_dtpDateTo != null)
                _dtpDateTo.SelectedDate = null;
            if (_cmbMeatType != null)
            {
                _cmbMeatType.Text = null;
                _cmbMeatType.SelectedItem = null;
            }
            if (_cmbDocumentType != null)
            {
                _cmbDocumentType.Text = null;
                _cmbDocumentType.SelectedItem = null;
            }

            // The null-conditional covers a call before CreateVirtualNavigator has run or after
            // OnDispose has set the repeater to null.
            _virtualNavigator?.Clear();
        }

        protected override GenericFilter GetFilter()
        {
            // Dispatcher.Invoke runs the delegate synchronously on the UI thread and returns its
            // result. This lets the provider call GetFilter from any thread, since WPF controls
            // may only be read on their owner thread.
            return Dispatcher.Invoke(delegate
            {
                var where = new ViewMeatControlFilter
                {
                    // Text boxes are passed through as they stand. A combo with nothing selected,
                    // or holding an item of another type, yields a null ID through the as-cast and
                    // ?.; the enum fields stay null whenever ToIntOrNull returns null.
                    DocumentCode = _txtDocumentCode.Text,
                    Lot = _txtLot.Text,
                    WarehouseId = (_cmbWarehouse.SelectedItem as WarehouseModel)?.ID,
                    SupplierId = (_cmbSuppliers.SelectedItem as SupplierModel)?.ID,
                    FromDate = _dtpDateFrom.SelectedDate,
                    ToDate = _dtpDateTo.SelectedDate,
                    DocumentType = _cmbDocumentType.SelectedValue.ToIntOrNull()?.ToEnum<DocumentType>(),
                    MeatType = _cmbMeatType.SelectedValue.ToIntOrNull()?.ToEnum<MeatType>(),
                };
                return where;
            });
        }

        protected override void Search()
        {
            // Errors are logged and not shown to the user. The buttons are enabled again even if
            // Refresh throws.
            try
            {
                ButtonEnable(false);
                // Refresh queries again through the provider, which calls GetFilter, so the filter
                // in force is whatever the controls hold at that moment.
                _virtualNavigator.Refresh();
            }
            catch (Exception exc)
            {
                Logger.Error(exc);
            }
            finally
            {
                ButtonEnable(true);
            }
        }

        protected override object GetVirtualNavigator()
        {
            return _virtualNavigator;
        }

        private void _btnGoItem_OnClick(object sender, RoutedEventArgs e)
        {
            // CurrentItem can be the grid's new-row placeholder rather than a data row, and that
            // case is skipped.
            if (_virtualNavigator.CurrentItem != null && _virtualNavigator.CurrentItem != CollectionView.NewItemPlaceholder)
            {
                DocumentsModel document;
                ViewMeatControlModel viewMeatControl = _virtualNavigator.CurrentItem;
                if (viewMeatControl != null)
                {
                    // Rows without a DocumentId do nothing, because there is no document to load.
                    if (viewMeatControl.DocumentId.HasValue)
                    {
                        document = _service.GetDocument(viewMeatControl.DocumentId.Value, true).DocumentModel;
                        if (document != null)
                        {
                            // Any document type other than these two is ignored, and no window
                            // opens.
                            switch (document.DocumentType)
                            {
                                case DocumentType.SuppInvoice:
                                    // The window key is the wizard name followed by the document
                                    // ID, so each document gets its own window.
                                    ShowWindows(typeof(Wizard_SuppInvoice), $"{"Wizard_SuppInvoice"}{document.ID}", document, NerpLabels._Labels.Labels.EditSuppInvoice, NerpLabels._Labels.Labels.SuppInvoice_Img.ToBitmap(), _client, _service);
                                    break;
                                case DocumentType.SuppPackingSlip:
                                    ShowWindows(typeof(Wizard_SuppPackingSlip), $"{"Wizard_SuppPackingSlip"}{document.ID}", document, NerpLabels._Labels.Labels.EditSuppPackingSlip, NerpLabels._Labels.Labels.SuppPackingSlip_Img.ToBitmap(), _client, _service);
                                    break;
                            }
                        }
                    }
                }
            }
        }

        private void btnExportClick(object sender, RoutedEventArgs e)
        {
            // Exports the rows held by the repeater as ViewMeatControlModel items.
            Export<ViewMeatControlModel>(_virtualNavigator);
        }

        private void btnClearClick(object sender, RoutedEventArgs e)
        {
            // The buttons are disabled while the filters are cleared; with BeginInvoke, both state
            // changes are queued in order.
            ButtonEnable(false);
            ClearFieldFilter();
            ButtonEnable(true);
        }

        private void btnSearchClick(object sender, RoutedEventArgs e)
        {
            Search();
        }

        /// <summary>
        /// Builds the filter that the warehouse combo's provider uses. The null check is needed
        /// because the provider is created before _cmbWarehouse is assigned; in that case ID is
        /// left unset.
        /// </summary>
        private WarehouseFilter getFilterWarehouse()
        {
            var _where = new WarehouseFilter();

            if (_cmbWarehouse != null)
                _where.ID = _cmbWarehouse.SelectedValue.ToIntOrNull();

            return _where;
        }

        /// <summary>
        /// Builds the filter that the supplier combo's provider uses. It follows the same pattern
        /// as the warehouse filter, including the null guard for the not-yet-assigned field.
        /// </summary>
        private SuppliersFilter getFilterSuppliers()
        {
            var _where = new SuppliersFilter("");

            if (_cmbSuppliers != null)
                _where.ID = _cmbSuppliers.SelectedValue.ToIntOrNull();

            return _where;
        }

        protected override void OnDispose()
        {
            // The repeater is disposed before its reference is dropped; after this,
            // ClearFieldFilter is the only member here that tolerates a null repeater.
            _virtualNavigator.Dispose();
            _virtualNavigator = null;
            _provider = null;
        }

        /// <summary>
        /// There is nothing to release at finalization; all cleanup happens in OnDispose.
        /// </summary>
        protected override void OnFinalize()
        {
        }
    }
}
