/*
 * Shows a read-only information window for one item, built in code as five tabs: general fields, a
 * price history chart, a sell/buy quantity chart and two ledger grids. Drawing creates every
 * control, wires the date pickers and the aggregation combo box to the two chart refresh methods,
 * and draws each chart once. AfterLoad then fills both grids with the item's ledger rows from the
 * last twelve months. A zoom button in each grid row fetches that row's document, and goToClick
 * opens the matching document wizard through ShowWindowsAsDialog, which reuses a window already
 * open under the same name. Service calls, navigation and chart work sit in try/catch blocks that
 * only log the error, so a failure leaves the window open without the affected data.
 */
using Client.Modules._Documents.Wizard;
using Client.Services;
using Common;
using Common.Enum;
using Common.GlobalProperties;
using Common.Helper;
using Common.Helper.Extention;
using Common.Model;
using Common.Model.Filter;
using Common.Model.Internal;
using Common.Service.ServiceModel.Documents;
using Common.StringFormat;
using CR_ClientManagerService;
using LiveCharts;
using LiveCharts.Wpf;
using LiveCharts.Wpf.Charts.Base;
using ServiceStack;
using StandardHelper.Enum;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using VisualApplicationFramework;
using VisualApplicationFramework.Controls.CustomControl.CustomDateColums;
using VisualApplicationFramework.Wizard;
using _Labels = NerpLabels._Labels.Labels;

namespace Client.Modules._Items.Wizard
{
    public partial class Wizard_ItemInfo : AncestralStepWizard
    {
        /// <summary>
        /// The item on show. Its ID filters every ledger query, ItemCode and Description feed the
        /// general tab, and PriceItemHistoryModels and Prices feed the price history chart.
        /// </summary>
        private ItemInfoModel _currModel;
        private TextBox _txtItemCode;
        private TextBox _txtDescription;
        private TabControl _tab;
        private TabItem _tabGeneral;
        private TabItem _tabPriceHistory;
        private TabItem _tabSellBuySeries;
        private TabItem _tabItemLedgerEntry;
        private TabItem _tabItemValueLedgerEntry;
        private DataGrid _dtgItemLedgerEntry;
        private DataGrid _dtgItemValueLedgerEntry;
        /// <summary>
        /// Serves every ledger, document and ticket lookup here, and is passed on unchanged, with
        /// _client, to each wizard opened from the grids.
        /// </summary>
        private Service _service;
        private ClientManagerService _client;
        /// <summary>
        /// These two pickers bound the price history chart and are read only by
        /// updateChartPriceHistory. A null selection leaves that side of the range open.
        /// </summary>
        private DatePicker _dtpFromPriceChar;
        private DatePicker _dtpToPriceChar;
        /// <summary>
        /// These two pickers are passed straight into the sell/buy ledger query as FromDatetime and
        /// ToDatetime.
        /// </summary>
        private DatePicker _dtpFromSellBuy;
        private DatePicker _dtpToSellBuy;
        /// <summary>
        /// Chooses day, month or year buckets for the sell/buy chart. It starts on month.
        /// </summary>
        private ComboBox _cmbAggregate;
        /// <summary>
        /// Each chart is created on its first refresh and then reused, so later refreshes only
        /// replace its series and axes.
        /// </summary>
        private CartesianChart _cartesianChartPriceHistory;
        private CartesianChart _cartesianChartSellBuy;
        private DockPanel _dpPriceHistory;
        private DockPanel _dpChartSellBuy;
        /// <summary>
        /// Assigned twice in Drawing, so it ends up holding the value-ledger grid's button. Each
        /// button keeps its own click handler.
        /// </summary>
        private DataGridColumnButtonCustom _btnGoItem;

        /// <summary>
        /// The base receives the model, the title and the WizardCloseCancel step type. The client
        /// manager and the service are kept for lookups and for the wizards opened from the grids.
        /// </summary>
        public Wizard_ItemInfo(ItemInfoModel itemInfoModel, string title, ClientManagerService clientManager, Service service)
            : base(itemInfoModel, title, StepType.WizardCloseCancel)
        {
            InitializeComponent();
            _client = clientManager;
            _service = service;
            _currModel = itemInfoModel;
            _service = service;
        }

        /// <summary>
        /// Fills both ledger grids from the service. The grids must already exist, and Drawing is
        /// what creates them.
        /// </summary>
        protected override void AfterLoad(object sender, EventArgs e)
        {
            base.AfterLoad(sender, e);

            // Asks for page 0 with 100 rows per page, from twelve months before now. No ToDatetime
            // is set, so the query is bounded on the from side only.
            ItemLeadgerEntryModel[] itemLeadgerEntryModels = _service.GetItemLeadgerEntry(new ItemLeadgerEntryFilter(false, false)
            {
                All = false,
                ItemId = _currModel.ID,
                FromDatetime = DateTime.Now.AddMonths(-12),
                CurrentPage = 0,
                ItemsPerPage = 100
            }).ItemLeadgerEntryModels;

            // Invoke runs the assignment on the window's dispatcher and waits for it to finish.
            // The null-conditional skips it when Dispatcher is null.
            Dispatcher?.Invoke(() =>
            {
                _dtgItemLedgerEntry.ItemsSource = itemLeadgerEntryModels;
            });

            // This query has the same shape but targets the value ledger, whose grid adds a
            // UnitValue column.
            ItemValueLeadgerEntryModel[] itemValueLeadgerEntryModels = _service.GetItemValueLeadgerEntry(new ItemValueLeadgerEntryFilter(false, false)
            {
                All = false,
                ItemId = _currModel.ID,
                FromDatetime = DateTime.Now.AddMonths(-12),
                CurrentPage = 0,
                ItemsPerPage = 100
            }).ItemValueLeadgerEntryModels;

            Dispatcher?.Invoke(() =>
            {
                _dtgItemValueLedgerEntry.ItemsSource = itemValueLeadgerEntryModels;
            });
        }

        /// <summary>
        /// Builds the whole window in code, one tab after another. The order matters because each
        /// chart refresh reads controls that must already exist when it is called.
        /// </summary>
        protected override void Drawing()
        {
            _tab = (TabControl)CiD.AddTabControl(null, TabControlDictionary.TabControl01);
            // The tab control becomes the window's entire content.
            Content = _tab;

            _tabGeneral = CiD.AddTabItem(_tab, _Labels.General, TabItemDictionary.TabItem01);
            WrapPanel wpMaster = CiD.AddWrapPanel(_tabGeneral, WrapPanelDictionary.WrapPanel07);

            StackPanel stpCode = CiD.AddStackPanel(wpMaster, StackPanelDictionary.StackPanel01, false);
            _txtItemCode = (TextBox)CiD.AddTextBox(stpCode, _Labels.ItemCode, TextBoxDictionary.TextBox01, LabelDictionary.Label25);
            // The binding is two-way, but the box is made read-only next, so the user cannot
            // change the model from this tab.
            CiD.AddBinding(_txtItemCode, "ItemCode", TextBox.TextProperty, _currModel, BindingMode.TwoWay, null, "", null);
            _txtItemCode.IsReadOnly = true;

            _txtDescription = (TextBox)CiD.AddTextBox(wpMaster, _Labels.Description, TextBoxDictionary.TextBox01, LabelDictionary.Label25);
            CiD.AddBinding(_txtDescription, "Description", TextBox.TextProperty, _currModel, BindingMode.TwoWay, null, "", null);
            _txtDescription.IsReadOnly = true;

            _tabPriceHistory = CiD.AddTabItem(_tab, _Labels.PriceHistory, TabItemDictionary.TabItem01);
            // The filter row is docked at the top of this panel. updateChartPriceHistory appends
            // the chart after it on its first run.
            _dpPriceHistory = CiD.AddDockPanel(null, DockPanelDictionary.DockPanel01, false);
            _tabPriceHistory.Content = _dpPriceHistory;
            WrapPanel wrpDateFilters = CiD.AddWrapPanel(_dpPriceHistory, WrapPanelDictionary.WrapPanel06);
            DockPanel.SetDock(wrpDateFilters, Dock.Top);

            _dtpFromPriceChar = (DatePicker)CiD.AddDatePicker(wrpDateFilters, _Labels.FromDate, LabelDictionary.Label20, DatePickerDictionary.DatePicker01);
            // The from date is the first day of the month one year back. For example, a day in
            // mid-March gives the first of March of the previous year. The to date is today. Both
            // charts share these starting values.
            DateTime now = DateTime.Today; var start = now.AddYears(-1);
            _dtpFromPriceChar.SelectedDate = new DateTime(start.Year, start.Month, 1).Date;
            // Handlers are attached after the initial dates are set, so setting those dates does
            // not trigger a redraw. The explicit call below draws the chart once.
            _dtpFromPriceChar.SelectedDateChanged += dtpFromPriceChar_SelectedDateChanged;
            _dtpToPriceChar = (DatePicker)CiD.AddDatePicker(wrpDateFilters, _Labels.ToDate, LabelDictionary.Label20, DatePickerDictionary.DatePicker01);
            _dtpToPriceChar.SelectedDate = now;
            _dtpToPriceChar.SelectedDateChanged += dtpToPriceChar_SelectedDateChanged;
            // Draws the chart with the initial range. Later picker changes redraw it through the
            // handlers.
            updateChartPriceHistory();

            _tabSellBuySeries = CiD.AddTabItem(_tab, _Labels.SellBuy, TabItemDictionary.TabItem01);
            _dpChartSellBuy = CiD.AddDockPanel(null, DockPanelDictionary.DockPanel01, false);
            _tabSellBuySeries.Content = _dpChartSellBuy;
            // Reuses the local variable for the filter row of the sell/buy tab.
            wrpDateFilters = CiD.AddWrapPanel(_dpChartSellBuy, WrapPanelDictionary.WrapPanel06);
            DockPanel.SetDock(wrpDateFilters, Dock.Top);

            _cmbAggregate = (ComboBox)CiD.AddComboBox(wrpDateFilters, _Labels.Aggregate, LabelDictionary.Label20, ComboboxDictionary.Combobox01);
            CiD.AddSourceEnum(_cmbAggregate, typeof(AggregationType));
            // This is set before the handler is attached and before the sell/buy pickers exist. If
            // the handler were attached first, this assignment would run updateChartSellBuy while
            // _dtpFromSellBuy is still null, and the resulting exception would only be logged.
            _cmbAggregate.SelectedValue = (long)AggregationType.MONTH;
            _cmbAggregate.SelectionChanged += cmbAggregate_SelectionChanged;

            _dtpFromSellBuy = (DatePicker)CiD.AddDatePicker(wrpDateFilters, _Labels.FromDate, LabelDictionary.Label20, DatePickerDictionary.DatePicker01);
            _dtpFromSellBuy.SelectedDate = new DateTime(start.Year, start.Month, 1).Date;
            _dtpFromSellBuy.SelectedDateChanged += dtpFromSellBuy_SelectedDateChanged;
            _dtpToSellBuy = (DatePicker)CiD.AddDatePicker(wrpDateFilters, _Labels.ToDate, LabelDictionary.Label20, DatePickerDictionary.DatePicker01);
            _dtpToSellBuy.SelectedDate = now;
            _dtpToSellBuy.SelectedDateChanged += dtpToSellBuy_SelectedDateChanged;
            // This call needs the combo box and both pickers, so it comes after all three are
            // created.
            updateChartSellBuy();

            _tabItemLedgerEntry = CiD.AddTabItem(_tab, _Labels.ItemLedgerEntry, TabItemDictionary.TabItem01);
            // Columns bind by property name strings. A renamed model property is not caught at
            // compile time and simply leaves its column empty.
            _dtgItemLedgerEntry = (DataGrid)CiD.AddDataGrid(_tabItemLedgerEntry, DataGridDictionary.DataGrid01);
            _dtgItemLedgerEntry.Columns.Add(new DataGridTextColumnCustom("EntryDate", _Labels.EntryDate, new DataGridLength(4, DataGridLengthUnitType.Star), LR_StringFormat.YearMonthDay));
            // The combo box columns show the enum display text for the model's integer
            // EntryTypeInt and DocumentTypeInt, matched through the source's Value member.
            _dtgItemLedgerEntry.Columns.Add(new DataGridComboBoxColumnCustom("EntryTypeInt", _Labels.EntryType, CiD.GetSourceEnum(typeof(EntryType)), "Display", "Value", new DataGridLength(2, DataGridLengthUnitType.Star)));
            _dtgItemLedgerEntry.Columns.Add(new DataGridTextColumnCustom("Warehouse", _Labels.Warehouse, new DataGridLength(4, DataGridLengthUnitType.Star)));
            _dtgItemLedgerEntry.Columns.Add(new DataGridComboBoxColumnCustom("DocumentTypeInt", _Labels.DocumentType, CiD.GetSourceEnum(typeof(DocumentType)), "Display", "Value", new DataGridLength(2, DataGridLengthUnitType.Star)));
            _dtgItemLedgerEntry.Columns.Add(new DataGridTextColumnCustom("DocumentCode", _Labels.DocumentCode, new DataGridLength(4, DataGridLengthUnitType.Star)));
            _dtgItemLedgerEntry.Columns.Add(new DataGridTextColumnCustom("Quantity", _Labels.Quantity, new DataGridLength(4, DataGridLengthUnitType.Star), LR_StringFormat.Numeric_0_00));
            _dtgItemLedgerEntry.Columns.Add(new DataGridTextColumnCustom("Expiration", _Labels.Expiration, new DataGridLength(4, DataGridLengthUnitType.Star), LR_StringFormat.YearMonthDay));
            _dtgItemLedgerEntry.Columns.Add(new DataGridCheckBoxColumnCustom("Processed", _Labels.Processed, new DataGridLength(2, DataGridLengthUnitType.Star), true, false, _dtgItemLedgerEntry));
            // Adds a fixed-width zoom button to each row. Its handler acts on the grid's
            // CurrentItem, not on the button's own row object.
            _btnGoItem = new DataGridColumnButtonCustom(_Labels.Zoom_Img, new DataGridLength(50, DataGridLengthUnitType.Pixel), ButtonDictionary.ButtonTransparent);
            _btnGoItem.OnClick += btnGoItemItemLeadgerEntryModel_OnClick;
            _dtgItemLedgerEntry.Columns.Add(_btnGoItem);

            _tabItemValueLedgerEntry = CiD.AddTabItem(_tab, _Labels.ItemValueLedgerEntry, TabItemDictionary.TabItem01);
            _dtgItemValueLedgerEntry = (DataGrid)CiD.AddDataGrid(_tabItemValueLedgerEntry, DataGridDictionary.DataGrid01);
            // Mirrors the ledger grid, with a currency UnitValue column where that grid has
            // Expiration.
            _dtgItemValueLedgerEntry.Columns.Add(new DataGridTextColumnCustom("EntryDate", _Labels.EntryDate, new DataGridLength(4, DataGridLengthUnitType.Star), LR_StringFormat.YearMonthDay));
            _dtgItemValueLedgerEntry.Columns.Add(new DataGridComboBoxColumnCustom("EntryTypeInt", _Labels.EntryType, CiD.GetSourceEnum(typeof(EntryType)), "Display", "Value", new DataGridLength(2, DataGridLengthUnitType.Star)));
            _dtgItemValueLedgerEntry.Columns.Add(new DataGridTextColumnCustom("Warehouse", _Labels.Warehouse, new DataGridLength(4, DataGridLengthUnitType.Star)));
            _dtgItemValueLedgerEntry.Columns.Add(new DataGridComboBoxColumnCustom("DocumentTypeInt", _Labels.DocumentType, CiD.GetSourceEnum(typeof(DocumentType)), "Display", "Value", new DataGridLength(2, DataGridLengthUnitType.Star)));
            _dtgItemValueLedgerEntry.Columns.Add(new DataGridTextColumnCustom("DocumentCode", _Labels.DocumentCode, new DataGridLength(4, DataGridLengthUnitType.Star)));
            _dtgItemValueLedgerEntry.Columns.Add(new DataGridTextColumnCustom("Quantity", _Labels.Quantity, new DataGridLength(4, DataGridLengthUnitType.Star), LR_StringFormat.Numeric_0_00));
            // The OneWay binding stops the grid from writing an edited value back into the row.
            _dtgItemValueLedgerEntry.Columns.Add(new DataGridTextColumnCustom("UnitValue", _Labels.Value, new DataGridLength(4, DataGridLengthUnitType.Star), LR_StringFormat.Currency, colBindMode: BindingMode.OneWay));
            _dtgItemValueLedgerEntry.Columns.Add(new DataGridCheckBoxColumnCustom("Processed", _Labels.Processed, new DataGridLength(2, DataGridLengthUnitType.Star), true, false, _dtgItemLedgerEntry));
            _btnGoItem = new DataGridColumnButtonCustom(_Labels.Zoom_Img, new DataGridLength(50, DataGridLengthUnitType.Pixel), ButtonDictionary.ButtonTransparent);
            _btnGoItem.OnClick += btnGoItemItemValueLeadgerEntryModel_OnClick;
            _dtgItemValueLedgerEntry.Columns.Add(_btnGoItem);
        }

        /// <summary>
        /// Opens the document behind the current value-ledger row. A current item of another type,
        /// or a row without a DocumentId, does nothing.
        /// </summary>
        private void btnGoItemItemValueLeadgerEntryModel_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                if (_dtgItemValueLedgerEntry.CurrentItem is ItemValueLeadgerEntryModel itemValueLeadgerEntry)
                {
                    if (itemValueLeadgerEntry.DocumentId.HasValue)
                    {
                        // Fetches the full document by its id. goToClick then picks the wizard
                        // from the row's DocumentType, not from the response.
                        GetDocumentResponse res = _service.GetDocument(itemValueLeadgerEntry.DocumentId.Value, true);
                        goToClick(res, itemValueLeadgerEntry.DocumentType, itemValueLeadgerEntry.DocumentLineId);
                    }
                }
            }
            catch (Exception ex)
            {
                Common.Helper.Logger.Error(ex);
            }
        }

        /// <summary>
        /// Does the same for the quantity ledger grid, using its own row type.
        /// </summary>
        private void btnGoItemItemLeadgerEntryModel_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                if (_dtgItemLedgerEntry.CurrentItem is ItemLeadgerEntryModel itemLeadgerEntry)
                {
                    if (itemLeadgerEntry.DocumentId.HasValue)
                    {
                        GetDocumentResponse res = _service.GetDocument(itemLeadgerEntry.DocumentId.Value, true);
                        goToClick(res, itemLeadgerEntry.DocumentType, itemLeadgerEntry.DocumentLineId);
                    }
                }
            }
            catch (Exception ex)
            {
                Common.Helper.Logger.Error(ex);
            }
        }

        /// <summary>
        /// Opens the wizard that matches documentType, but only when the fetch succeeded and
        /// returned a model. Types outside the seven cases open nothing.
        /// </summary>
        private void goToClick(GetDocumentResponse res, DocumentType documentType, long? documentLineId)
        {
            try
            {
                if (res.Result && res.DocumentModel != null)
                {
                    switch (documentType)
                    {
                        case DocumentType.Inventory:
                            {
                                // The window name carries the document ID, so each document gets
                                // its own window, and a second click on the same document brings
                                // the open one forward. Every wizard receives the model, title,
                                // icon, client and service after the name that ShowWindowsAsDialog
                                // puts first.
                                ShowWindowsAsDialog(typeof(Wizard_Inventory), $"Wizard_Inventory{res.DocumentModel.ID}", WindowsDictionary.WindowsClientUser, new object[] { res.DocumentModel, _Labels.EditInventory, _Labels.Inventary_Img.ToBitmap(), _client, _service });
                                break;
                            }
                        case DocumentType.SuppPackingSlip:
                            {
                                ShowWindowsAsDialog(typeof(Wizard_SuppPackingSlip), $"Wizard_SuppPackingSlip{res.DocumentModel.ID}", WindowsDictionary.WindowsClientUser, new object[] { res.DocumentModel, _Labels.EditSuppPackingSlip, _Labels.SuppPackingSlip_Img.ToBitmap(), _client, _service });
                                break;
                            }
                        case DocumentType.SuppInvoice:
                            {
                                ShowWindowsAsDialog(typeof(Wizard_SuppInvoice), $"Wizard_SuppInvoice{res.DocumentModel.ID}", WindowsDictionary.WindowsClientUser, new object[] { res.DocumentModel, _Labels.EditSuppInvoice, _Labels.SuppInvoice_Img.ToBitmap(), _client, _service });
                                break;
                            }
                        case DocumentType.CustPackingSlip:
                            {
                                ShowWindowsAsDialog(typeof(Wizard_CustPackingSlip), $"Wizard_CustPackingSlip{res.DocumentModel.ID}", WindowsDictionary.WindowsClientUser, new object[] { res.DocumentModel, _Labels.EditCustPackingSlip, _Labels.CustPackingSlip_Img.ToBitmap(), _client, _service });
                                break;
                            }
                        case DocumentType.CustInvoice:
                            {
                                ShowWindowsAsDialog(typeof(Wizard_CustInvoice), $"Wizard_CustInvoice{res.DocumentModel.ID}", WindowsDictionary.WindowsClientUser, new object[] { res.DocumentModel, _Labels.EditCustInvoice, _Labels.CustInvoice_Img.ToBitmap(), _client, _service });
                                break;
                            }
                        case DocumentType.WarehouseAdj:
                            {
                                ShowWindowsAsDialog(typeof(Wizard_WarehouseAdj), $"Wizard_WarehouseAdj{res.DocumentModel.ID}", WindowsDictionary.WindowsClientUser, new object[] { res.DocumentModel, _Labels.EditWarehouseAdj, _Labels.WarehouseAdj_Img.ToBitmap(), _client, _service });
                                break;
                            }
                        // A sell ticket row opens the cash ticket when its document line is linked
                        // to one. Otherwise it opens the sell document itself.
                        case DocumentType.SellTicket:
                            {
                                // Narrows the document's lines to the row's own line by ID. A null
                                // documentLineId is passed on as it is.
                                DocumentLinesFilter linesFilter = new DocumentLinesFilter(res.DocumentModel.ID, false, false)
                                {
                                    ID = documentLineId
                                };
                                // The first line returned decides the branch through its
                                // DocLineTicketId. Any exception raised here is caught and logged
                                // below.
                                long? ticketId = _service.GetDocumentLines(linesFilter).DocumentLinesModels.FirstOrDefault().DocLineTicketId;
                                if (ticketId.HasValue)
                                {
                                    GetSellCashTicketResponse ticketRes = _service.GetSellCashTicket(ticketId.Value);
                                    // The fixed name allows only one ticket window at a time,
                                    // whichever ticket it shows. A second request only brings that
                                    // window forward.
                                    ShowWindowsAsDialog(typeof(Wizard_SellCashBarrierTicket), "Wizard_SellCashBarrierTicket_Dialog", WindowsDictionary.WindowsClientUser, new object[] { ticketRes.TicketHeader, ticketRes.TicketLines, _Labels.SellTicket, _Labels.SellCashBarrier_Img.ToBitmap(), _client, _service });
                                }
                                else
                                {
                                    ShowWindowsAsDialog(typeof(Wizard_SellCashBarrier), $"Wizard_SellCashBarrier{res.DocumentModel.ID}", WindowsDictionary.WindowsClientUser, new object[] { res.DocumentModel, _Labels.SellCashBarrier, _Labels.SellCashBarrier_Img.ToBitmap(), _client, _service });
                                }
                                break;
                            }
                    }
                }
            }
            catch (Exception ex)
            {
                Common.Helper.Logger.Error(ex);
            }
        }

		/// <summary>
		/// Shows a window of the given page type as a modal dialog. If a window is already
		/// registered under namePage, it brings that window forward instead of creating a new one.
		/// </summary>
		public void ShowWindowsAsDialog(Type page, string namePage, WindowsDictionary windowsDictionary, params object[] parameter)
        {
            try
            {
                // The map is shared across the application through GlobalProperty, so namePage
                // must be unique among all open windows, not only those opened here.
                Dictionary<String, Window> OpenWindows = GlobalProperty.Instance().OpenWindows;
                if (OpenWindows.ContainsKey(namePage))
                {
                    Window Win = OpenWindows[namePage];
                    if (Win.WindowState == WindowState.Minimized)
                    {
                        // A minimized window is restored maximized, not to its earlier size.
                        Win.WindowState = WindowState.Maximized;
                    }
                    Win.Focus();
                }
                else
                {
                    List<object> lstParameters = new List<object>();
                    // namePage is put first, so the page type needs a public constructor that
                    // takes the name followed by the given parameters in order. If none matches,
                    // Activator throws and the error is logged.
                    lstParameters.Add(namePage);
                    lstParameters.AddRange(parameter);
                    PageAncestral pageAncestral = Activator.CreateInstance(page, lstParameters.ToArray()) as PageAncestral;
                    pageAncestral.IsDialog = true;
                    pageAncestral.Style = CiD.GetStyle(windowsDictionary.ToString());
                    // The window is registered before ShowDialog, which blocks until the dialog
                    // closes. A repeated request during that time finds the entry and only focuses
                    // the window.
                    OpenWindows.Add(namePage, pageAncestral);
                    // AfterLoadManually runs before the window is shown.
                    pageAncestral.AfterLoadManually();
                    pageAncestral.ShowDialog();
                }

            }
            catch (Exception ex)
            {
                Common.Helper.Logger.Error(ex);
            }
        }

        /// <summary>
        /// Each picker change redraws its chart from scratch with the current filter values.
        /// </summary>
        private void dtpFromPriceChar_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            updateChartPriceHistory();
        }

        private void dtpToPriceChar_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            updateChartPriceHistory();
        }

        private void dtpFromSellBuy_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            updateChartSellBuy();
        }

        private void dtpToSellBuy_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            updateChartSellBuy();
        }

        /// <summary>
        /// Changing the aggregation also reloads the ledger, because updateChartSellBuy always
        /// queries the service before it buckets.
        /// </summary>
        private void cmbAggregate_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            updateChartSellBuy();
        }

        /// <summary>
        /// Builds one step line per price group from PriceItemHistoryModels. Where another group
        /// changed on a date, each group's last price is carried forward to that date. A point for
        /// today is then taken from the current Prices.
        /// </summary>
        private void updateChartPriceHistory()
        {
            try
            {
                SeriesCollection series = new SeriesCollection();
                // Rows are read in the order the model holds them. The x axis follows that order,
                // since nothing here sorts by date.
                List<PriceItemHistoryModel> lstModels = _currModel.PriceItemHistoryModels.ToList();

                Dictionary<KeyString, Dictionary<DateTime, double>> serieValues = new Dictionary<KeyString, Dictionary<DateTime, double>>();
                List<string> labels = new List<string>();

                // Distinct compares the anonymous pair of name and id. Ordering by name sets the
                // legend and series order. Each key holds the id as a string and the display name
                // used as the series title.
                foreach (var g in lstModels.Select(s => new { s.PriceGroup, s.PriceGroupId }).Distinct().OrderBy(o => o.PriceGroup))
                {
                    serieValues.Add(new KeyString(g.PriceGroupId.ToString(), g.PriceGroup), new Dictionary<DateTime, double>());
                }

                // Every date in the range adds one x-axis label, and every series gets exactly one
                // point for that date. This keeps all series the same length as the label list.
                foreach (var priceGroup in lstModels)
                {
                    // A null picker leaves that side of the range open. The "to" day is taken
                    // whole, whatever the row's time of day.
                    if (_dtpFromPriceChar.SelectedDate != null && priceGroup.DateChanged < _dtpFromPriceChar.SelectedDate) continue;
                    if (_dtpToPriceChar.SelectedDate != null && priceGroup.DateChanged.Date > _dtpToPriceChar.SelectedDate) continue;

                    bool step = false; DateTime timeStep = default(DateTime);
                    // A date gets its label only the first time it is read, so the labels list
                    // grows in step with the series.
                    if (!serieValues.Values.Any(v => v.ContainsKey(priceGroup.DateChanged)))
                    {
                        // The label uses the current culture's short date pattern.
                        labels.Add(priceGroup.DateChanged.ToString("d"));
                    }

                    // The row's own group records its price for this date, replacing the value
                    // another group's row put there. Of two rows for the same group and date, the
                    // last one read wins.
                    foreach (var item in serieValues.Where(w => w.Key.Key == priceGroup.PriceGroupId.ToString()))
                    {
                        item.Value[priceGroup.DateChanged] = priceGroup.Price;
                    }

                    // Every other group also gets a point for this date, so each series keeps pace
                    // with the labels added so far.
                    foreach (var item in serieValues.Where(w => w.Key.Key != priceGroup.PriceGroupId.ToString()))
                    {
                        if (step && !item.Value.ContainsKey(timeStep))
                        {
                            double steptLastValue = 0d;
                            if (item.Value.Count() > 0)
                            {
                                steptLastValue = item.Value.ElementAt(item.Value.Count() - 1).Value;
                            }

                            item.Value.Add(timeStep, steptLastValue);
                        }

                        if (item.Value.Count > 0)
                        {
                            if (!item.Value.ContainsKey(priceGroup.DateChanged))
                            {
                                // A group that already has points repeats its most recently added
                                // value for this date. For example, if group A holds 10 and a
                                // group B row arrives on a new date, A gets 10 at that date too.
                                item.Value.Add(priceGroup.DateChanged, item.Value.ElementAt(item.Value.Count - 1).Value);
                            }
                        }
                        else
                        {
                            // A group with no points yet starts from Prices. It takes that group's
                            // price with the earliest UpdateDate not after the row's date, or 0
                            // when there is none.
                            double dbValue = _currModel.Prices.Where(w => w.PriceGroupID == item.Key.Key.ToLongOrNull() && w.UpdateDate <= priceGroup.DateChanged).OrderBy(o => o.UpdateDate).Select(s => s.Price).FirstOrDefault();
                            item.Value.Add(priceGroup.DateChanged, dbValue);
                        }
                    }
                }

                // Today's point is added only when today lies inside the picked range. A null
                // picker counts as no limit.
                DateTime dtNow = DateTime.Now.Date;
                if ((_dtpFromPriceChar.SelectedDate == null || dtNow >= _dtpFromPriceChar.SelectedDate)
                    && (_dtpToPriceChar.SelectedDate == null || dtNow <= _dtpToPriceChar.SelectedDate))
                {
                    // One label is added for today for all groups. Only groups with a matching
                    // entry in Prices get a point for it.
                    labels.Add(DateTime.Now.Date.ToString("d"));
                    foreach (PriceTableModel item in _currModel.Prices)
                    {
                        var priceGroupId = item.PriceGroupID.ToString();
                        var correctItemPrice = serieValues.Where(w => w.Key.Key == priceGroupId).FirstOrDefault();
                        if (correctItemPrice.Value != null)
                        {
                            // The value is the group's current price from Prices. A PriceGroupID
                            // with no series is skipped.
                            correctItemPrice.Value.Add(DateTime.Now, item.Price);
                        }
                    }
                }

                foreach (var item in serieValues)
                {
                    // Each series takes its dictionary's values in enumeration order. Points line
                    // up with the x labels by position only, because the dates themselves are not
                    // passed to the chart.
                    series.Add(new StepLineSeries
                    {
                        DataLabels = true,
                        Title = item.Key.Value,
                        Values = new ChartValues<double>(item.Value.Values),                        
                    });
                }

                // Created on the first call and added to the dock panel after the filter row.
                // Later calls reuse it.
                if (_cartesianChartPriceHistory == null)
                {
                    _cartesianChartPriceHistory = new CartesianChart();
                    CiD.AddChild(_cartesianChartPriceHistory, _dpPriceHistory);
                }

                _cartesianChartPriceHistory.Series = series;
                _cartesianChartPriceHistory.LegendLocation = LegendLocation.Right;

                _cartesianChartPriceHistory.AxisY = new AxesCollection {
                    new Axis
                    {
                        // The y axis starts at 0 with a separator every 5 units. Its labels are
                        // formatted by getLabels.
                        MinValue = 0,
                        LabelFormatter = getLabels,
                        Separator = new LiveCharts.Wpf.Separator
                        {
                            Step =5,
                            StrokeThickness = 2,
                            Stroke = new SolidColorBrush(Colors.Gray)
                        }
                    }
                };

                _cartesianChartPriceHistory.AxisX = new AxesCollection {
                    new Axis
                    {
                        // The x labels come only from the labels list and are tilted by 15
                        // degrees.
                        LabelsRotation = -15,
                        Labels = labels,
                        ShowLabels = true,
                        Separator = new LiveCharts.Wpf.Separator
                        {                            
                            Stroke = new SolidColorBrush(Colors.Transparent),
                            StrokeThickness = 0
                        }
                    }
                };
            }
            catch (Exception ex)
            {
                Common.Helper.Logger.Error(ex);
            }
        }

        /// <summary>
        /// Reloads the item's ledger entries for the sell/buy range on every call. It sums
        /// quantities per day, month or year bucket into a Buy line and a Sell line, then rescales
        /// the y separator to the largest bucket.
        /// </summary>
        private void updateChartSellBuy()
        {
            try
            {
                // No paging fields are set here, unlike in AfterLoad. Both range bounds come
                // straight from the pickers and can be null.
                ItemLeadgerEntryModel[] itemLeadgerEntryModels = _service.GetItemLeadgerEntry(new ItemLeadgerEntryFilter(false, false)
                {
                    ItemId = _currModel.ID,
                    FromDatetime = _dtpFromSellBuy.SelectedDate,
                    ToDatetime = _dtpToSellBuy.SelectedDate,
                }).ItemLeadgerEntryModels;

                List<string> labels = new List<string>();

                // These empty arrays remain when the aggregation matches no case, which gives two
                // lines with no points.
                double[] serieBuy = new double[0];
                double[] serieSell = new double[0];

                // The selected value is converted to int and then to the enum. A null or
                // unconvertible value becomes default(AggregationType), which draws something only
                // if it equals one of the three cases.
                switch (_cmbAggregate.SelectedValue.ToIntOrNull().ToEnumOrNull<AggregationType>().GetValueOrDefault())
                {
                    case AggregationType.DAY:
                        {
                            Dictionary<DateTime, double> buyByDay = new Dictionary<DateTime, double>();
                            Dictionary<DateTime, double> sellByDay = new Dictionary<DateTime, double>();
                            // Entries are sorted by date first. Buckets and labels are therefore
                            // created in time order, and the buy and sell arrays line up with the
                            // labels by index.
                            foreach (var il in itemLeadgerEntryModels.OrderBy(o => o.EntryDate))
                            {
                                var key = il.EntryDate.Date;
                                if (!buyByDay.ContainsKey(key))
                                {
                                    // Both maps get each key together, so they always hold the
                                    // same keys in the same order.
                                    buyByDay.Add(key, 0);
                                    sellByDay.Add(key, 0);
                                    labels.Add(key.ToString("d"));
                                }

                                // Sell quantities are summed into the Sell series and Buy
                                // quantities into the Buy series. Entry types other than Sell and
                                // Buy create a bucket but add nothing to it.
                                if (il.EntryType == EntryType.Sell)
                                {
                                    sellByDay[key] = sellByDay[key] + il.Quantity;
                                }
                                else if (il.EntryType == EntryType.Buy)
                                {
                                    buyByDay[key] = buyByDay[key] + il.Quantity;
                                }
                            }

                            serieBuy = buyByDay.Values.ToArray();
                            serieSell = sellByDay.Values.ToArray();
                        }
                        break;
                    case AggregationType.MONTH:
                        {
                            Dictionary<string, double> buyByMonth = new Dictionary<string, double>();
                            Dictionary<string, double> sellByMonth = new Dictionary<string, double>();
                            foreach (var il in itemLeadgerEntryModels.OrderBy(o => o.EntryDate))
                            {
                                // Month and two-digit year form the key, so the same month in two
                                // different years makes two buckets. The '/' in a .NET custom
                                // format is the culture's date separator, so labels follow the
                                // current culture.
                                var key = il.EntryDate.Date.ToString("MM/yy");
                                if (!buyByMonth.ContainsKey(key))
                                {
                                    buyByMonth.Add(key, 0);
                                    sellByMonth.Add(key, 0);
                                    labels.Add(key);
                                }

                                if (il.EntryType == EntryType.Sell)
                                {
                                    sellByMonth[key] = sellByMonth[key] + il.Quantity;
                                }
                                else if (il.EntryType == EntryType.Buy)
                                {
                                    buyByMonth[key] = buyByMonth[key] + il.Quantity;
                                }
                            }

                            serieBuy = buyByMonth.Values.ToArray();
                            serieSell = sellByMonth.Values.ToArray();
                        }
                        break;
                    case AggregationType.YEAR:
                        {
                            Dictionary<string, double> buyByYear = new Dictionary<string, double>();
                            Dictionary<string, double> sellByYear = new Dictionary<string, double>();
                            foreach (var il in itemLeadgerEntryModels.OrderBy(o => o.EntryDate))
                            {
                                // The key is the four-digit year, so every entry from that year
                                // shares one bucket.
                                var key = il.EntryDate.Date.ToString("yyyy");
                                if (!buyByYear.ContainsKey(key))
                                {
                                    buyByYear.Add(key, 0);
                                    sellByYear.Add(key, 0);
                                    labels.Add(key);
                                }

                                if (il.EntryType == EntryType.Sell)
                                {
                                    sellByYear[key] = sellByYear[key] + il.Quantity;
                                }
                                else if (il.EntryType == EntryType.Buy)
                                {
                                    buyByYear[key] = buyByYear[key] + il.Quantity;
                                }
                            }

                            serieBuy = buyByYear.Values.ToArray();
                            serieSell = sellByYear.Values.ToArray();
                        }
                        break;
                }

                SeriesCollection series = new SeriesCollection();
                series.Add(new LineSeries {
                    DataLabels = true,
                    Title = _Labels.Buy,
                    Values = new ChartValues<double>(serieBuy)
                });

                series.Add(new LineSeries
                {
                    DataLabels = true,
                    Title = _Labels.Sell,
                    Values = new ChartValues<double>(serieSell)
                });

                // max is the largest bucket in either series, and stays 0 when both are empty.
                double max = 0;
                if (serieBuy.Any() && serieBuy.Max() > max)
                {
                    max = serieBuy.Max();
                }

                if (serieSell.Any() && serieSell.Max() > max)
                {
                    max = serieSell.Max();
                }

                // The separator step is a tenth of max, rounded. For example, max 123 gives 12.3
                // and so 12. Max 25 gives 2.5, which Math.Round rounds to even, so 2. Max 4 gives
                // 0.4, so 0, which the next line replaces with 5.
                int step = (int)Math.Floor(Math.Round(max * 0.1, 0));
                if (step <= 0) step = 5;

                // Created on the first call and reused afterwards, like the price chart.
                if (_cartesianChartSellBuy == null)
                {
                    _cartesianChartSellBuy = new CartesianChart();
                    CiD.AddChild(_cartesianChartSellBuy, _dpChartSellBuy);
                }

                _cartesianChartSellBuy.Series = series;
                _cartesianChartSellBuy.LegendLocation = LegendLocation.Right;

                _cartesianChartSellBuy.AxisY = new AxesCollection {
                    new Axis
                    {
                        // The y axis starts at 0 and uses the step computed above, so its tick
                        // spacing grows with the data.
                        MinValue = 0,
                        LabelFormatter = getLabels,
                        Separator = new LiveCharts.Wpf.Separator
                        {
                            Step = step,
                            StrokeThickness = 2,
                            Stroke = new SolidColorBrush(Colors.Gray)
                        }
                    }
                };

                _cartesianChartSellBuy.AxisX = new AxesCollection {
                    new Axis
                    {
                        LabelsRotation = -15,
                        Labels = labels,
                        ShowLabels = true,
                        Separator = new LiveCharts.Wpf.Separator
                        {
                            Stroke = new SolidColorBrush(Colors.Transparent),
                            StrokeThickness = 0,
                        }
                    }
                };
            }
            catch (Exception ex)
            {
                Common.Helper.Logger.Error(ex);
            }
        }
        
        /// <summary>
        /// Formats axis values with two decimals, so 12.5 reads 12.50 with the current culture's
        /// decimal separator.
        /// </summary>
        private string getLabels(double arg)
        {
            return arg.ToString("0.00");
        }
        
        /// <summary>
        /// No further step exists, so the window stays a single page.
        /// </summary>
        public override AncestralStepWizard GetNextStepPage()
        {
            return null;
        }
        
        public override AncestralStepWizard GetPreviousStepPage()
        {
            return null;
        }
        
        /// <summary>
        /// There is nothing to check, because every field shown is read-only.
        /// </summary>
        public override bool Validate()
        {
            return true;
        }
    }
}
