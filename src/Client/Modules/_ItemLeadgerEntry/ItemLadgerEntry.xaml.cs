/*
 * Builds a search page that lists item ledger entries in a virtualized grid, filtered by code,
 * warehouse, supplier, entry type, processed state and date range. The filter controls are created
 * in CreateFastTabFilter and read back on the UI thread by GetFilter. GetFilter is handed to the
 * grid's provider and is also called by loadSummary. Search refreshes the grid and then fills the
 * summary panel with totals fetched on a background task. An optional start filter is copied into
 * the controls once, on the first GetFilter call. The zoom column opens the source document in the
 * wizard that matches the row's document type.
 */
using CR_ClientManagerService;
using Common;
using Common.BindingConverter;
using Common.Enum;
using Common.GlobalProperties;
using Common.Helper.Extention;
using Common.Model;
using Common.Model.Filter;
using Common.Service.ServiceModel.Documents;
using Common.Service.ServiceModel.ItemLeadgerEntry;
using Common.StringFormat;
using StandardHelper.Helper;
using System;
using System.CodeDom.Compiler;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Client.Modules._Documents.Wizard;
using Client.ObjectProviders;
using Client.Services;
using VisualApplicationFramework;
using VisualApplicationFramework.Controls.CustomControl;
using VisualApplicationFramework.Controls.CustomControl.CustomDateColums;
using _Labels = NerpLabels;

namespace Client.Modules._ItemLeadgerEntry
{
    public partial class ItemLeadgerEntry : PageAncestralNavigator
    {

        /// <summary>
        /// Filter controls stay null until CreateFastTabFilter runs; getFilterWarehouse and
        /// getFilterSuppliers check for that null.
        /// </summary>
        private TextBox _txtDocumentCode;
        private TextBox _txtItemCode;
        private TextBox _txtLot;
        private TextBox _txtBarcode;
        private ComboBox _cmbWarehouse;
        private ComboBox _cmbSuppliers;
        private ComboBox _cmbEntryType;
        private CheckBox _chkProcessed;
        private DatePicker _dtpDateFrom;
        private DatePicker _dtpDateTo;
        /// <summary>
        /// Built from the client in the constructor and shared by the grid provider, both combo
        /// providers, the summary query, the zoom lookup and every wizard opened from here.
        /// </summary>
        private Service _service;
        /// <summary>
        /// Created in CreateVirtualNavigator and disposed and nulled in OnDispose, so code that
        /// runs outside that window must tolerate null, as ClearFieldFilter does.
        /// </summary>
        private VirtualRepeater<ItemLeadgerEntryModel> _virtualNavigator;
        private ItemLeadgerEntryProvider _provider;
        private ClientManagerService _client;
        private DataGridColumnButtonCustom _btnGoItem;
        /// <summary>
        /// Optional preset filter. GetFilter copies it into the controls and then clears it, so
        /// later searches use whatever the user has edited.
        /// </summary>
        private ItemLeadgerEntryFilter _startFilter;

        /// <summary>
        /// The provider captures GetFilter as a delegate while the filter controls do not exist
        /// yet; this works because GetFilter reads the controls only when it is invoked.
        /// </summary>
        public ItemLeadgerEntry(string namePage, ClientManagerService client) : base(_Labels._Labels.Labels.ItemLedgerEntry, _Labels._Labels.Labels.ItemLedgerEntry_Img, namePage, SolteRel.Utility.UtilityModules.CanAdd, SolteRel.Utility.UtilityModules.CanDelete, true)
        {
            InitializeComponent();
           
            _client = client;
            _service = new Service(_client);
            _provider = new ItemLeadgerEntryProvider(_service, GetFilter);
        }

        /// <summary>
        /// Chains to the main constructor first, so the start filter is stored after the provider
        /// already exists; it takes effect the first time the provider or a search calls GetFilter.
        /// </summary>
        public ItemLeadgerEntry(string namePage, ClientManagerService client, ItemLeadgerEntryFilter filter) : this(namePage, client)
        {
            _startFilter = filter;
        }

        protected override void AfterLoad(object sender, EventArgs e)
        {
            base.AfterLoad(sender, e);
        }
        
        protected override void CreateButton(WrapPanel wrapPanel)
        {
            // IsDefault makes the Enter key trigger Search while focus is in the filter fields.
            _btnSearch = CiD.AddButton(wrapPanel, _Labels._Labels.Labels.Search, _Labels._Labels.Labels.Search_Img, ButtonDictionary.BASE_SEARCH, ImageDictionary.BASE_SEARCH);
            _btnSearch.Click += btnSearchClick;
            _btnSearch.IsDefault = true;
            
            _btnClear = CiD.AddButton(wrapPanel, _Labels._Labels.Labels.Clear, _Labels._Labels.Labels.Clear_Img, ButtonDictionary.BASE_SEARCH, ImageDictionary.BASE_SEARCH);
            _btnClear.Click += btnClearClick;
            
            _btnExport = CiD.AddButton(wrapPanel, _Labels._Labels.Labels.Export, _Labels._Labels.Labels.Export_Img, ButtonDictionary.BASE_SEARCH, ImageDictionary.BASE_SEARCH);
            _btnExport.Click += btnExportClick;
        }
        
        protected override void CreateFastTabFilter(WrapPanel wrapPanel)
        {
            _txtDocumentCode = CiD.AddTextBox(wrapPanel, _Labels._Labels.Labels.DocumentCode);
            _txtItemCode = CiD.AddTextBox(wrapPanel, _Labels._Labels.Labels.ItemCode);
            _txtBarcode = CiD.AddTextBox(wrapPanel, _Labels._Labels.Labels.Barcode);
            _txtLot = CiD.AddTextBox(wrapPanel, _Labels._Labels.Labels.Lot);
            // Each virtual combo gets its own provider whose filter comes from getFilterWarehouse
            // or getFilterSuppliers; "Warehouse"/"Society" are the display paths and "ID" the
            // value path.
            _cmbWarehouse = CiD.AddVirtualComboBox(wrapPanel, _Labels._Labels.Labels.Warehouse,new WarehousesProvider(_service,getFilterWarehouse), 20, "Warehouse", "ID");
            _cmbSuppliers = CiD.AddVirtualComboBox(wrapPanel, _Labels._Labels.Labels.Supplier,new SuppliersProvider(_service, getFilterSuppliers), 20, "Society", "ID");
            _cmbEntryType = CiD.AddComboBox(wrapPanel, _Labels._Labels.Labels.EntryType);
            CiD.AddSourceEnum(_cmbEntryType, typeof(EntryType));
            // The processed box is three-state and starts at null; GetFilter passes that null
            // straight into the filter's Processed value.
            _chkProcessed = CiD.AddCheckBox(wrapPanel, _Labels._Labels.Labels.Processed, isHorizontal: false, notTouchable: false, hasThreeState: true);
            _chkProcessed.IsThreeState = true;
            _chkProcessed.IsChecked = null;
            _dtpDateFrom = CiD.AddDatePicker(wrapPanel, _Labels._Labels.Labels.DateFrom);
            _dtpDateTo = CiD.AddDatePicker(wrapPanel, _Labels._Labels.Labels.DateTo);
        }

        protected override void CreateVirtualNavigator()
        {
            // The repeater pulls rows through the provider, builds its columns through
            // InitColumnsBinding, and receives Search as a callback.
            _virtualNavigator = new VirtualRepeater<ItemLeadgerEntryModel>(_provider, InitColumnsBinding, 100, true, Search) { };

            DetailBlock.Children.Add(_virtualNavigator);
        }

        protected override void InitColumnsBinding(DataGridCustom gridView)
        {
            Common.MessageDictionary.MessageDictonaryManager messageManager = Common.MessageDictionary.MessageDictonaryManager.Instance();

            // Only the selection column is editable; its changes go to SelectorHandler, while the
            // Processed column further on is read-only with no handler.
            gridView.Columns.Add(new DataGridCheckBoxColumnCustom("Selected", "", new DataGridLength(30, DataGridLengthUnitType.Pixel), false, true, gridView, SelectorHandler));
            gridView.Columns.Add(new DataGridColumnTxt("EntryDate", _Labels._Labels.Labels.EntryDate, new DataGridLength(1, DataGridLengthUnitType.Star), true, Common.StringFormat.LR_StringFormat.YearMonthDay));
            // Entry type is shown through a combo column whose converter maps the stored enum
            // value to the display/value pairs of the EntryType source.
            DataGridComboBoxColumnCustom cmbRegionColumn = new DataGridComboBoxColumnCustom("EntryType", _Labels._Labels.Labels.EntryType, CiD.GetSourceEnum(typeof(EntryType)), "Display", "Value", new DataGridLength(1, DataGridLengthUnitType.Star), false, new BindConvKeyValueCmb(typeof(EntryType)));
            gridView.Columns.Add(cmbRegionColumn);
            gridView.Columns.Add(new DataGridColumnTxt("ItemCode", _Labels._Labels.Labels.ItemCode, new DataGridLength(1, DataGridLengthUnitType.Star), true));
            gridView.Columns.Add(new DataGridColumnTxt("Warehouse", _Labels._Labels.Labels.Warehouse, new DataGridLength(1, DataGridLengthUnitType.Star), true));
            gridView.Columns.Add(new DataGridColumnTxt("DocumentType", _Labels._Labels.Labels.DocumentType, new DataGridLength(1, DataGridLengthUnitType.Star), true, converter: new BindConvEnumToText(typeof(DocumentType))));
            gridView.Columns.Add(new DataGridColumnTxt("DocumentCode", _Labels._Labels.Labels.DocumentCode, new DataGridLength(1, DataGridLengthUnitType.Star), true));
            gridView.Columns.Add(new DataGridColumnTxt("Supplier", _Labels._Labels.Labels.Supplier, new DataGridLength(1, DataGridLengthUnitType.Star), true));
            gridView.Columns.Add(new DataGridColumnTxt("Quantity", _Labels._Labels.Labels.Quantity, new DataGridLength(1, DataGridLengthUnitType.Star), true, Common.StringFormat.LR_StringFormat.Numeric2Digit));
            gridView.Columns.Add(new DataGridColumnTxt("Lot", _Labels._Labels.Labels.Lot, new DataGridLength(1, DataGridLengthUnitType.Star), true));
            gridView.Columns.Add(new DataGridColumnTxt("Expiration", _Labels._Labels.Labels.Expiration, new DataGridLength(1, DataGridLengthUnitType.Star), true, Common.StringFormat.LR_StringFormat.YearMonthDay));
            gridView.Columns.Add(new DataGridCheckBoxColumnCustom("Processed", _Labels._Labels.Labels.Processed, new DataGridLength(90, DataGridLengthUnitType.Pixel), true, false, gridView, null));
            // Kept in a field so its OnClick can be wired to the zoom handler that opens the row's
            // document.
            _btnGoItem = new DataGridColumnButtonCustom(_Labels._Labels.Labels.Zoom_Img, new DataGridLength(50, DataGridLengthUnitType.Pixel), ButtonDictionary.GRD_ZOOM);
            gridView.Columns.Add(_btnGoItem);
            _btnGoItem.OnClick += _btnGoItem_OnClick;

            GlobalProperty gp = GlobalProperty.Instance();
            // WPF reuses row containers when the grid virtualizes, so both branches set the
            // background explicitly; setting only the unprocessed color would leave recycled rows
            // painted with a previous row's color.
            gridView.LoadingRow += (sender, e) =>
            {
                if (e.Row.Item is ItemLeadgerEntryModel x)
                {
                    if (!x.Processed)
                    {
                        e.Row.Background = gp.LineConfirmNotClose;
                    }
                    else
                    {
                        e.Row.Background = Brushes.White;
                    }
                }
            };
        }

        /// <summary>
        /// Wrapped in Dispatcher.Invoke because loadSummary calls this from a Task.Run thread and
        /// WPF controls may only be read on their own thread; on the UI thread Invoke runs the
        /// lambda directly and returns its result.
        /// </summary>
        protected override GenericFilter GetFilter()
        {
            return Dispatcher.Invoke(() =>
            {
                if (_startFilter != null)
                {
                    _txtDocumentCode.Text = _startFilter.DocumentCode;
                    _txtItemCode.Text = _startFilter.ItemCode;
                    _txtBarcode.Text = _startFilter.Barcode;
                    _txtLot.Text = _startFilter.Lot;

                    _chkProcessed.IsChecked = _startFilter.Processed;

                    _dtpDateFrom.SelectedDate = _startFilter.FromDatetime;
                    _dtpDateTo.SelectedDate = _startFilter.ToDatetime;
                    // Combos are restored by value here, but the filter below reads the warehouse
                    // and supplier from SelectedItem cast to their model types.
                    _cmbEntryType.SelectedValue = _startFilter.EntryType;
                    _cmbSuppliers.SelectedValue = _startFilter.SupplierId;
                    _cmbWarehouse.SelectedValue = _startFilter.WarehouseId;

                    // Clearing the preset here is what makes it a one-shot; without this, every
                    // refresh would overwrite the user's edits with the preset values.
                    _startFilter = null;
                }

                // Empty selections become null: no warehouse or supplier item gives a null ID, and
                // a null entry type value skips the int-to-enum conversion through the
                // null-conditional.
                ItemLeadgerEntryFilter itemLeadgerEntryFilter = new ItemLeadgerEntryFilter()
                {
                    DocumentCode = _txtDocumentCode.Text,
                    ItemCode = _txtItemCode.Text,
                    Barcode = _txtBarcode.Text,
                    Lot = _txtLot.Text,
                    WarehouseId = (_cmbWarehouse.SelectedItem as WarehouseModel)?.ID,
                    SupplierId = (_cmbSuppliers.SelectedItem as SupplierModel)?.ID,
                    EntryType = _cmbEntryType.SelectedValue?.ToInt().ToEnum<EntryType>(),
                    Processed = _chkProcessed.IsChecked,
                    FromDatetime = _dtpDateFrom.SelectedDate,
                    ToDatetime = _dtpDateTo.SelectedDate
                };

                return itemLeadgerEntryFilter;
            });
        }

        /// <summary>
        /// Disables the buttons, reloads the grid and starts the summary. loadSummary returns once
        /// its task is started, so the finally block can re-enable the buttons before the totals
        /// appear. Exceptions thrown inside that task do not reach this catch.
        /// </summary>
        protected override void Search()
        {
            try
            {
                ButtonEnable(false);
                _virtualNavigator.Refresh();
                loadSummary();
            }
            catch (Exception ex)
            {
                Common.Helper.Logger.Error(ex, 1000);
            }
            finally
            {
                ButtonEnable(true);
            }
        }
        
        /// <summary>
        /// BeginInvoke queues the change instead of running it at once. In btnClearClick, the
        /// disable and the enable are queued in that order and the buttons end up enabled after the
        /// clear.
        /// </summary>
        protected override void ButtonEnable(bool enable)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                _btnSearch.IsEnabled = enable;
                _btnClear.IsEnabled = enable;
                _btnExport.IsEnabled = enable;
            }));
        }
        
        /// <summary>
        /// Combos clear both their Text and SelectedItem, so neither a typed value nor a selection
        /// is left behind. Date-from is reset to DateTimeHelper.GetFirstOfTheYears rather than
        /// null, date-to is left open, and the grid is cleared only if it has already been created.
        /// </summary>
        protected override void ClearFieldFilter()
        {
            _txtDocumentCode.Text = null;
            _txtItemCode.Text = null;
            _txtLot.Text = null;
            _txtBarcode.Text = null;
            _cmbWarehouse.Text = null;
            _cmbWarehouse.SelectedItem = null;
            _cmbSuppliers.Text = null;
            _cmbSuppliers.SelectedItem = null;
            _cmbEntryType.Text = null;
            _cmbEntryType.SelectedItem = null;
            _chkProcessed.IsChecked = null;
            _dtpDateFrom.SelectedDate = DateTimeHelper.GetFirstOfTheYears();
            _dtpDateTo.SelectedDate = null;
            _virtualNavigator?.Clear();
        }

        protected override object GetVirtualNavigator()
        {
            return _virtualNavigator;
        }

        /// <summary>
        /// Keeps the panel the base class creates, so loadSummary can clear it and fill it later.
        /// </summary>
        protected override WrapPanel CreateSummary()
        {
            _wrapSummary = base.CreateSummary();
            return _wrapSummary;
        }

        /// <summary>
        /// Clears the old totals synchronously on the UI thread, then queries new totals in the
        /// background. If res.Result is false the panel stays empty. Each call clears and refills
        /// the panel, so overlapping searches each add their own set of labels.
        /// </summary>
        private void loadSummary()
        {

            Dispatcher?.Invoke(() =>
            {
                _wrapSummary.Children.Clear();
            });

            Task.Run(() => {

                // GetFilter marshals back to the UI thread to read the controls, so this
                // background call sees the same criteria the grid refresh used unless the user
                // edits in between.
                GetSummaryItemLegerEntryResponse res = _service.GetSummaryItemLegerEntry((ItemLeadgerEntryFilter)GetFilter());

                if (res.Result)
                {
                    Dispatcher?.Invoke(() =>
                    {
                        // Spaces in this custom format are literal characters, so 1234567 renders
                        // as "1 234 567".
                        string fmNumeric = "# ### ##0";
                        CiD.AddDoubleLabelBaseStyle(_wrapSummary, _Labels._Labels.Labels.TotalRow, res.TotalItemLeadgerEntry.ToString(fmNumeric));
                        CiD.AddDoubleLabelBaseStyle(_wrapSummary, _Labels._Labels.Labels.TotalSellReversal, res.TotalSellReversal.ToString(fmNumeric));
                        CiD.AddDoubleLabelBaseStyle(_wrapSummary, _Labels._Labels.Labels.TotalPositiveAdjust, res.TotalPositiveAdjust.ToString(fmNumeric));
                        CiD.AddDoubleLabelBaseStyle(_wrapSummary, _Labels._Labels.Labels.TotalNegativeAdjust, res.TotalNegativeAdjust.ToString(fmNumeric));
                        CiD.AddDoubleLabelBaseStyle(_wrapSummary, _Labels._Labels.Labels.TotalBuyReturned, res.TotalBuyReturned.ToString(fmNumeric));
                        CiD.AddDoubleLabelBaseStyle(_wrapSummary, _Labels._Labels.Labels.TotalSellReturned, res.TotalSellReturned.ToString(fmNumeric));
                        CiD.AddDoubleLabelBaseStyle(_wrapSummary, _Labels._Labels.Labels.TotalSell, res.TotalSell.ToString(fmNumeric));
                        CiD.AddDoubleLabelBaseStyle(_wrapSummary, _Labels._Labels.Labels.TotalBuy, res.TotalBuy.ToString(fmNumeric));
                        CiD.AddDoubleLabelBaseStyle(_wrapSummary, _Labels._Labels.Labels.Total, res.Total.ToString(fmNumeric));
                    });

                }
            });
        }

        /// <summary>
        /// Needs a current row with a DocumentId, and the document lookup must succeed and return a
        /// model. The wizard is then chosen by the row's DocumentType, and document types not
        /// listed in the switch do nothing. Each window key is the wizard name plus the document
        /// ID, so different documents open in separate windows.
        /// </summary>
        private void _btnGoItem_OnClick(object sender, RoutedEventArgs e)
        {
            if (_virtualNavigator.CurrentItem != null)
            {
                if (_virtualNavigator.CurrentItem.DocumentId.HasValue)
                {
                    GetDocumentResponse docResponse = _service.GetDocument(_virtualNavigator.CurrentItem.DocumentId.Value, true);

                    if (docResponse.Result && docResponse.DocumentModel != null)
                    {
                        switch (_virtualNavigator.CurrentItem.DocumentType)
                        {
                            case Common.Enum.DocumentType.Inventory:
                                ShowWindows(typeof(Wizard_Inventory), nameof(Wizard_Inventory) + docResponse.DocumentModel.ID, docResponse.DocumentModel, _Labels._Labels.Labels.EditInventory, _Labels._Labels.Labels.Inventary_Img.ToBitmap(), _client, _service);
                                return;

                            case Common.Enum.DocumentType.SupplierPackingSlip:
                                ShowWindows(typeof(Wizard_SuppPackingSlip), nameof(Wizard_SuppPackingSlip) + docResponse.DocumentModel.ID, docResponse.DocumentModel, _Labels._Labels.Labels.EditSuppPackingSlip, _Labels._Labels.Labels.SuppPackingSlip_Img.ToBitmap(), _client, _service);
                                return;

                            case Common.Enum.DocumentType.SupplierInvoice:
                                ShowWindows(typeof(Wizard_SuppInvoice), nameof(Wizard_SuppInvoice) + docResponse.DocumentModel.ID, docResponse.DocumentModel, _Labels._Labels.Labels.EditSuppInvoice, _Labels._Labels.Labels.SuppInvoice_Img.ToBitmap(), _client, _service);
                                return;

                            case Common.Enum.DocumentType.CustomerPackingSlip:
                                ShowWindows(typeof(Wizard_CustPackingSlip), nameof(Wizard_CustPackingSlip) + docResponse.DocumentModel.ID, docResponse.DocumentModel, _Labels._Labels.Labels.EditCustPackingSlip, _Labels._Labels.Labels.CustPackingSlip_Img.ToBitmap(), _client, _service);
                                return;

                            case Common.Enum.DocumentType.CustomerInvoice:
                                ShowWindows(typeof(Wizard_CustInvoice), nameof(Wizard_CustInvoice) + docResponse.DocumentModel.ID, docResponse.DocumentModel, _Labels._Labels.Labels.EditCustInvoice, _Labels._Labels.Labels.CustInvoice_Img.ToBitmap(), _client, _service);
                                return;

                            case Common.Enum.DocumentType.WarehouseAdjument:
                                ShowWindows(typeof(Wizard_WarehouseAdj), nameof(Wizard_WarehouseAdj) + docResponse.DocumentModel.ID, docResponse.DocumentModel, _Labels._Labels.Labels.EditWarehouseAdj, _Labels._Labels.Labels.WarehouseAdj_Img.ToBitmap(), _client, _service);
                                return;

                            // Sell tickets are resolved per line: the row's DocumentLineId selects
                            // the document line, and that line decides between the ticket dialog
                            // and the document wizard.
                            case Common.Enum.DocumentType.SellTicket:
                                
                                var documentLineFilter = new DocumentLinesFilter(_virtualNavigator.CurrentItem.DocumentId.Value)
                                {
                                    ID = _virtualNavigator.CurrentItem.DocumentLineId
                                };
                                DocumentLinesModel documentLineModel = _service.GetDocumentLines(documentLineFilter).DocumentLinesModels.FirstOrDefault();

                                if (documentLineModel.DocLineTicketId != null)
                                {
                                    GetSellCashTicketResponse ticketInfos = _service.GetSellCashTicket(documentLineModel.DocLineTicketId.Value);

                                    // Shown as a dialog under a fixed key ending in "_Dialog",
                                    // unlike the other wizards, whose keys include the document
                                    // ID.
                                    ShowWindowsAsDialog(typeof(Wizard_SellCashBarrierTicket), nameof(Wizard_SellCashBarrierTicket) + "_Dialog", WindowsDictionary.WIZ_PRODUCT_MOVMENT_DOCUMENT, ticketInfos.TicketHeader, ticketInfos.TicketLines, _Labels._Labels.Labels.SellTicket, _Labels._Labels.Labels.SellCashBarrier_Img.ToBitmap(), _client, _service);
                                }
                                else
                                {
                                    // A sell-ticket line with no ticket id opens the cash barrier
                                    // wizard on the fetched document instead.
                                    ShowWindows(typeof(Wizard_SellCashBarrier), nameof(Wizard_SellCashBarrier) + docResponse.DocumentModel.ID, docResponse.DocumentModel, _Labels._Labels.Labels.SellCashBarrier, _Labels._Labels.Labels.SellCashBarrier_Img.ToBitmap(), _client, _service);
                                }
                                return;
                        }
                    }
                }
            }
        }

        private void btnExportClick(object sender, RoutedEventArgs e)
        {
            // Hands the current repeater to the base Export, which receives the navigator and its
            // ItemLeadgerEntryModel row type.
            Export<ItemLeadgerEntryModel>(_virtualNavigator);
        }

        private void btnClearClick(object sender, RoutedEventArgs e)
        {
            // Buttons are disabled around the clear in the same way Search does, with both state
            // changes queued through ButtonEnable.
            ButtonEnable(false);
            ClearFieldFilter();
            ButtonEnable(true);
        }
        private void btnSearchClick(object sender, RoutedEventArgs e)
        {
            Search();
        }
        
        /// <summary>
        /// Feeds the warehouse combo's provider. _cmbWarehouse is assigned only after
        /// AddVirtualComboBox returns, so a call made while the combo is being built sees null and
        /// gets a filter with no ID. Otherwise the filter is narrowed to the selected ID, or null
        /// when nothing is selected.
        /// </summary>
        private WarehouseFilter getFilterWarehouse()
        {
            WarehouseFilter warehouseFilter = new WarehouseFilter();
            if (_cmbWarehouse != null)
            {
                warehouseFilter.ID = _cmbWarehouse.SelectedValue.ToIntOrNull();
            }

            return warehouseFilter;
        }
        /// <summary>
        /// Same pattern as getFilterWarehouse, for the supplier combo and its provider.
        /// </summary>
        private SuppliersFilter getFilterSuppliers()
        {
            SuppliersFilter supplierFilter = new SuppliersFilter("");
            if (_cmbSuppliers != null)
            {
                supplierFilter.ID = _cmbSuppliers.SelectedValue.ToIntOrNull();
            }

            return supplierFilter;
        }

        /// <summary>
        /// Disposes the repeater before dropping the references to it and to the provider, so the
        /// page holds neither after disposal.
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
    }
}
