/*
 * Edits one item list: a header of code, price group, line count and description bound to
 * _currModel, plus a grid of lines built from a copy of the model's line array. Lines come from
 * several paths: typing a barcode or code, F1 item discovery, changed prices in a date range, a
 * device export file, or an imported mobile buffer. Each path that replaces the grid source
 * rebuilds it from the model array and then calls updateHeader, which copies the rows back and
 * recounts them. Saving runs Validate, sends the model, and then rebinds every header control to
 * the model the server returns. The background import workers share _progressBarRole, _errors and
 * _importDocumentModel with the handlers that start them and the handler that finishes them.
 */
using ClientModule.CS_ObjectProviders.Discovery;
using Client.ObjectProviders;
using Client.Services;
using Common.Enum;
using Common.GlobalProperties;
using Common.Helper;
using Common.Helper.Extention;
using Common.MessageDictionary;
using Common.Model;
using Common.Model.Filter;
using Common.Model.Imports;
using Common.Model.Internal;
using Common.Service.ServiceModel.Documents;
using Common.StringFormat;
using CR_ClientManagerService;
using Microsoft.Reporting.WinForms;
using NerpLabels._Labels;
using ReportManager;
using ReportManager.Enum;
using ReportManager.ReportModel;
using ServiceStack;
using StandardHelper.Helper;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using VisualApplicationFramework;
using VisualApplicationFramework.Controls.CustomControl;
using VisualApplicationFramework.Controls.CustomControl.CustomDateColums;
using VisualApplicationFramework.Controls.Virtualization;
using VisualApplicationFramework.Progress_Bar;
using Xceed.Wpf.Toolkit.Primitives;
using KeyString = Common.Model.Internal.KeyString;
using FilterStringType = StandardHelper.Enum.FilterStringType;
using ModelGlobalStaticMethods = Common.GlobalProperties.GlobalStaticMethods;

namespace Client.Modules._ItemList.Wizard
{
    public partial class Wizard_ItemList : PageAncestralHeaderDetail
    {
        /// <summary>
        /// Wraps _client, and every server call on this page goes through it.
        /// </summary>
        private Service _service;
        private Button _btnTakeCode;
        private Button _btnPrintLabels;
        private Button _btnPrintLabelsDiscount;
        private Button _btnLoadChangePrice;
        private Button _btnLoadFromDevice;
        private Button _btnLoadBuffer;

        private TextBox _txtItemListCode;
        private TextBox _txtDescription;
        private TextBox _txtItemCount;

        private ComboBox _cmbPriceGroup;

        /// <summary>
        /// Replaced by the server's copy after a successful save. The header bindings are then
        /// re-added so they follow the new instance.
        /// </summary>
        private ItemListModel _currModel;
        /// <summary>
        /// Returns the field on every read, so the base class always sees the current model, even
        /// after save swaps it.
        /// </summary>
        protected override Models CurrentModel { get { return _currModel; } }

        private TabItem _tabGeneral;
        private TabItem _tabItemsRow;

        private DataGridCustom _dtgItemListLine;

        private DataGridColumnButtonCustom _deleteBtn;

        private CR_ClientManagerService.ClientManagerService _client;
        /// <summary>
        /// Shared by the device and buffer imports. Each worker polls its CancellationPending, so
        /// the field must be assigned before StartWorker runs.
        /// </summary>
        private PopUpProgressBar _progressBarRole;

        private DataGridTextColumnCustom _colItemCode;
        private DataGridCheckBoxColumnCustom _colSelector;

        /// <summary>
        /// Filled by the background task in AfterLoad. Both import workers read PriceGroupBO from
        /// it when they create new lines.
        /// </summary>
        private ServerConfigModel _serverConfigModel;
        /// <summary>
        /// Collects "barcode;description;" entries for buffer rows whose item could not be found.
        /// RunWorkerCompleted offers to write them to a CSV file.
        /// </summary>
        private List<string> _errors;
        /// <summary>
        /// The document picked in the buffer dialog. Its DocumentNumber selects both the rows to
        /// load and the rows to delete afterwards.
        /// </summary>
        private ImportDocumentModel _importDocumentModel;

        public Wizard_ItemList(string namePage, CR_ClientManagerService.ClientManagerService client, ItemListModel orderModel, string title, System.Drawing.Bitmap logo)
            : base(title, logo, "Wizard_ItemList")
        {
            InitializeComponent();
            _client = client;
            _service = new Service(_client);
            Topmost = false;
            this._currModel = orderModel;

            // The lambda reads the field on each call rather than capturing today's instance. The
            // returned model replaces _currModel before DrawingHeader and DrawingDetail bind
            // controls to it. Drawing first would bind the controls to the discarded instance.
            _currModel = StartAutosaveAndCheckPending(() => _currModel);

            this.DrawingHeader();
            this.DrawingDetail();
        }

        /// <summary>
        /// Focuses the code box at once. The server lookups for defaults run on a worker thread so
        /// the page stays responsive.
        /// </summary>
        protected override void AfterLoad(object sender, EventArgs e)
        {
            base.AfterLoad(sender, e);
            _txtItemListCode.Focus();
            Task.Run(() =>
            {
                // Collects whether any default was applied, so DataChanged is raised once at the
                // end rather than once per default.
                var vModifiedTrue = false;
                _serverConfigModel = _service.GetServerConfig(new ServerConfigFilter());
                // The server default price group is applied only to a new list (ID 0) that has no
                // group yet. For example, PriceGroupID 0 with DefaultPriceGroup 3 becomes 3; an
                // existing list is never changed.
                if (_currModel.ID == 0 && _currModel.PriceGroupID == 0)
                {
                    if (_serverConfigModel.DefaultPriceGroup.HasValue)
                    {
                        _currModel.PriceGroupID = _serverConfigModel.DefaultPriceGroup.Value;
                        vModifiedTrue = true;
                    }
                }

                if (_currModel.ItemListCode.IsNullOrEmpties())
                {
                    // The code comes from the ORDR numeration default. Nothing changes unless the
                    // response succeeds and carries a numeration model.
                    GetDefaultNumerationDefaultResponse response = _service.GetDefaultNumerationDefault(Common.Enum.NumerationType.ORDR);
                    if (response.Result)
                    {
                        if (response.NumerationsModel != null)
                        {
                            _currModel.ItemListCode = response.NumerationsModel.GetNumerationCode();
                            // This runs on the worker thread, so the text box is written through
                            // the Dispatcher. The model was already set on the line before.
                            Dispatcher?.Invoke(() => { _txtItemListCode.Text = _currModel.ItemListCode; });
                            vModifiedTrue = true;
                        }
                    }
                }

                if (vModifiedTrue)
                    ((Models)_currModel).DataChanged();
            });
        }

        protected override void DrawingHeader()
        {
            try
            { 
                #region ItemList tab -----------------------------------------
                // Builds the header tab top to bottom: a code row with its take-code button, then
                // the price group and count, then a full-width description row.
                _tabGeneral = CiD.AddTabItem(_tabHeader, Labels.Header, VisualApplicationFramework.TabItemDictionary.TabItemWithHeader);
                StackPanel vStackPanel = CiD.AddStackPanel(CiD.AddScrollView(_tabGeneral), StackPanelDictionary.StackPanelVertical);

                WrapPanel vWrapPanel = CiD.AddWrapPanel(vStackPanel);
                StackPanel vSubStackPanel = CiD.AddStackPanel(vWrapPanel, StackPanelDictionary.StackPanelHorizontal);
                _txtItemListCode = CiD.AddTextBox(vSubStackPanel, Labels.ItemListCode, TextBoxDictionary.TextBoxPrefix);
                CiD.AddBinding(_txtItemListCode, "ItemListCode", TextBox.TextProperty, _currModel);
                _btnTakeCode = CiD.AddButton(vSubStackPanel, "", Labels.Prefix_Img, ButtonDictionary.ButtonPrefix, VisualApplicationFramework.ImageDictionary.ImageSmall);
                _btnTakeCode.Click += btnTakeCode_Clic;

                // The provider calls getFilterPriceGroup each time it queries, so results follow
                // what is typed in the combo. The selected value is taken from "ID" and bound to
                // PriceGroupID.
                _cmbPriceGroup = CiD.AddVirtualComboBox(vWrapPanel, Labels.PriceList, new PriceGroupsProvider(_service, getFilterPriceGroup), 20, "PriceGroup","ID");
                CiD.AddBinding(_cmbPriceGroup, "PriceGroupID", System.Windows.Controls.Primitives.Selector.SelectedValueProperty, _currModel);

                _txtItemCount = CiD.AddTextBox(vWrapPanel, Labels.ItemCount);
                // Read-only because the count is only ever set by updateHeader and Validate, from
                // the grid rows.
                _txtItemCount.IsReadOnly = true;
                CiD.AddBinding(_txtItemCount, "ItemCount", TextBox.TextProperty, _currModel);
                vWrapPanel = CiD.AddWrapPanel(vStackPanel);

                _txtDescription = CiD.AddTextBox(vWrapPanel, Labels.Description);
                CiD.AddBinding(_txtDescription, "Description", TextBox.TextProperty, _currModel);
                _txtDescription.MinWidth = 935;
                ((Models)_currModel).DataChanged();
                #endregion ItemList tab
            }
            catch (Exception ex)
            {
                Logger.Error(ex, 1000);
            }
        }

        protected override void DrawingDetail()
        {
            try
            {
                // Builds the line grid: a selector column, lookup columns, price and cost columns,
                // promo dates, and a delete button column. It also wires the edit and colouring
                // events.
                this._tabItemsRow = CiD.AddTabItem(_tabDetail, Labels.Line, VisualApplicationFramework.TabItemDictionary.TabItemDetail);

                this._dtgItemListLine = CiD.AddDataGrid(this._tabItemsRow, VisualApplicationFramework.DataGridDictionary.OperationRow);

                // The Selected column feeds linesToPrint, which prints only ticked rows when there
                // are any.
                _colSelector = new DataGridCheckBoxColumnCustom("Selected", "", new DataGridLength(30, DataGridLengthUnitType.Pixel)
                    , false, true, this._dtgItemListLine);
            
                this._dtgItemListLine.Columns.Add(_colSelector);
            
                // Leaving this cell runs c_OnLostFocus, which looks the typed text up as a barcode
                // and then as an item code.
                DataGridTextColumnCustom colItemCode = new DataGridTextColumnCustom("ItemCode", Labels.ItemCode, 300, _dtgItemListLine, (t, s) => f => (f as ItemListLineModel).ItemCode.FilterCust(t, s));
                colItemCode.OnLostFocus += c_OnLostFocus;
                _colItemCode = colItemCode;
                this._dtgItemListLine.Columns.Add(colItemCode);
                this._dtgItemListLine.Columns.Add(new DataGridTextColumnCustom("Barcode", Labels.Barcode, 300, _dtgItemListLine, (t, s) => f => (f as ItemListLineModel).Barcode.FilterCust(t, s)));
                this._dtgItemListLine.Columns.Add(new DataGridTextColumnCustom("Description", Labels.Description, 300, _dtgItemListLine, (t, s) => f => (f as ItemListLineModel).Description.FilterCust(t, s)));

                this._dtgItemListLine.Columns.Add(new DataGridComboBoxColumnCustom("UmToInt", Labels.UM,
                        CiD.GetSourceEnum(typeof(UMs)), "Display", "Value", 100, this._dtgItemListLine, (t, s) => f => (f as ItemListLineModel).UmToInt.FilterCust(t, s), typeof(UMs)));

                // The price column pushes to the row on LostFocus. Its own lost-focus handler then
                // writes the price to the server price table straight away, apart from saving the
                // list.
                var priceC = new DataGridTextColumnCustom("Price", Labels.Price, 100, _dtgItemListLine, (t, s) => f => (f as ItemListLineModel).Price.FilterCust(t, s), LR_StringFormat.CurrencyDateGridColumn, updateSourceTrigger: System.Windows.Data.UpdateSourceTrigger.LostFocus);
                priceC.OnLostFocus += priceC_OnLostFocus;
                this._dtgItemListLine.Columns.Add(priceC);
                // AvgCost, LastCost and MarkUpPerc are display-only; the margin column is also
                // bound OneWay.
                this._dtgItemListLine.Columns.Add(new DataGridTextColumnCustom("AvgCost", Labels.AvgCost, 100, _dtgItemListLine, (t, s) => f => (f as ItemListLineModel).AvgCost.FilterCust(t, s), LR_StringFormat.CurrencyDateGridColumn, true));
                this._dtgItemListLine.Columns.Add(new DataGridTextColumnCustom("LastCost", Labels.LastCost, 100, _dtgItemListLine, (t, s) => f => (f as ItemListLineModel).LastCost.FilterCust(t, s), LR_StringFormat.CurrencyDateGridColumn, true));
                this._dtgItemListLine.Columns.Add(new DataGridTextColumnCustom("MarkUpPerc", Labels.Margin, 100, _dtgItemListLine, (t, s) => f => (f as ItemListLineModel).MarkUpPerc.FilterCust(t, s), "", true, BindingMode.OneWay));


                this._dtgItemListLine.Columns.Add(new DataGridTextColumnCustom("PricePromo", Labels.PricePromo, 100, _dtgItemListLine, (t, s) => f => (f as ItemListLineModel).PricePromo.FilterCust(t, s)
                   , LR_StringFormat.CurrencyDateGridColumn, updateSourceTrigger: System.Windows.Data.UpdateSourceTrigger.LostFocus));

                // The date columns use the three-argument filter form, so they filter by a from/to
                // range rather than by text.
                this._dtgItemListLine.Columns.Add(new DataGridTextColumnCustom("FromDatetime", Labels.FromDate, 100, _dtgItemListLine, (t, from, to) => f => (f as ItemListLineModel).FromDatetime.FilterCust(t, from, to), LR_StringFormat.YearMonthDay, true));
                this._dtgItemListLine.Columns.Add(new DataGridTextColumnCustom("ToDatetime", Labels.ToDate, 100, _dtgItemListLine, (t, from, to) => f => (f as ItemListLineModel).ToDatetime.FilterCust(t, from, to), LR_StringFormat.YearMonthDay, true));

                // The delete column drops the selected row, rebuilds the grid source from the
                // shortened array, and refreshes the header.
                _deleteBtn = new DataGridColumnButtonCustom(Labels.Delete_Img, new DataGridLength(50, DataGridLengthUnitType.Pixel));
                this._dtgItemListLine.Columns.Add(_deleteBtn);
                _deleteBtn.OnClick += (sender, e) =>
                {
                    // The new-item placeholder row is not a line model, so it cannot be removed
                    // this way.
                    if (_dtgItemListLine.SelectedItem != null && _dtgItemListLine.SelectedItem != CollectionView.NewItemPlaceholder)
                    {
                        // Rows are matched by reference. Another line holding the same item is
                        // kept, and only the clicked instance is removed.
                        _currModel.ItemListLine = _dtgItemListLine.ItemsSource.Cast<ItemListLineModel>().Where(t => t != (ItemListLineModel)_dtgItemListLine.SelectedItem).ToArray();

                        _dtgItemListLine.ItemsSource = _currModel.ItemListLine.ToList();
                        updateHeader();
                    }
                };

                GlobalProperty gl = GlobalProperty.Instance();

                // Colours each row by MarkUp when it is shown.
                _dtgItemListLine.LoadingRow += (sender, e) =>
                {
                    ItemListLineModel vRow = e.Row.Item as ItemListLineModel;
                    // A reused row container is cleared first, so every other row gets the grid's
                    // default background.
                    e.Row.ClearValue(Control.BackgroundProperty);
                    if (vRow != null)
                    {
                        // For example, MarkUp 10 gets MarginTooTooLow, 20 gets MarginTooLow, and
                        // 30 keeps the cleared default.
                        if (vRow.MarkUp < 15)
                            e.Row.Background = (Brush)gl.MarginTooTooLow;
                        else if (vRow.MarkUp < 25)
                            e.Row.Background = (Brush)gl.MarginTooLow;
                    }
                };
                // Ticking the selector column does not set the flag. A tick alone therefore skips
                // DataChanged, the duplicate check and updateHeader when the row edit ends.
                this._dtgItemListLine.BeginningEdit += (sender, e) => 
                { 
                    if (e.Column != _colSelector)
                        _rowEditIsDataChange = true;
                }; 

                // Registered before dtgOrderLine_RowEditEnding, so it runs first while
                // _rowEditIsDataChange is still set. The second handler clears the flag after a
                // commit that is not cancelled.
                this._dtgItemListLine.RowEditEnding += (sender, e) =>
                {
                    if (!_rowEditIsDataChange)
                        return;

                    if (e.Row.Item is ItemListLineModel ml)
                    {
                        ((Models)ml).DataChanged();

                        // The same thresholds (15 and 25) as when rows load; other rows get the
                        // grid's default background.
                        if (ml.MarkUp < 15)
                            e.Row.Background = (Brush)gl.MarginTooTooLow;
                        else if (ml.MarkUp < 25)
                            e.Row.Background = (Brush)gl.MarginTooLow;
                        else
                            e.Row.ClearValue(Control.BackgroundProperty);
                    }
                };
                // Runs second: it checks for duplicate items, refreshes the header, and resets the
                // data-change flag.
                this._dtgItemListLine.RowEditEnding += dtgOrderLine_RowEditEnding;
                _dtgItemListLine.InitializingNewItem += _dtgItemListLine_InitializingNewItem;
                _dtgItemListLine.KeyDown += dtgOrderLine_KeyDown;
                if (_currModel != null)
                {
                    // The grid edits a List copy of the model array. Rows added or removed in the
                    // grid reach the model only through updateHeader or Validate.
                    _dtgItemListLine.ItemsSource = _currModel.ItemListLine.ToList();
                    // This subscription is made on the view of this first list. The other paths
                    // that later replace ItemsSource call updateHeader themselves.
                    CollectionViewSource.GetDefaultView(this._dtgItemListLine.ItemsSource).CollectionChanged += (sender, e) =>
                    {
                        updateHeader();
                    };
                }

            }
            catch (Exception ex)
            {
                Logger.Error(ex, (int)Common.Enum.ErrorCode.MethodEntry);
            }

        }

        /// <summary>
        /// Puts the current cell of a freshly added row on column 1, the item code, since column 0
        /// is the selector. Typing then starts in the lookup cell.
        /// </summary>
        private void _dtgItemListLine_InitializingNewItem(object sender, InitializingNewItemEventArgs e)
        {
            if (e.NewItem is ItemListLineModel il)
            {
                _dtgItemListLine.CurrentCell = new DataGridCellInfo(_dtgItemListLine.Items[_dtgItemListLine.Items.CurrentPosition], _dtgItemListLine.Columns[1]);
            }
        }

        private void priceC_OnLostFocus(object sender, RoutedEventArgs e)
        {
            // Acts on the grid's current row. Its item must already be resolved, because the price
            // table is keyed by Item.ID.
            var curLine = this._dtgItemListLine.CurrentItem as ItemListLineModel;
            // A cleared price is not sent; only a price with a value is written.
            if (curLine != null && curLine.Item != null && curLine.Price != null)
            {
                _service.AddOrUpdatePriceTable(curLine.Item.ID, curLine.Price.Value, GlobalProperty.Instance().User);
            }
        }

        /// <summary>
        /// The buttons are added in the order they appear: save, delete, export, the two label
        /// prints, the three loaders, and close.
        /// </summary>
        protected override void CreateButton(WrapPanel wrapPanel)
        {
            this._btnSave = CiD.AddButton(wrapPanel, Labels.Save, Labels.Save_Img, ButtonDictionary.ButtonIconWithSpace, VisualApplicationFramework.ImageDictionary.ImageBoonIcon);
            this._btnSave.Click += save_Click;

            this._btnDelete = CiD.AddButton(wrapPanel, Labels.Delete, Labels.Delete_Img, ButtonDictionary.ButtonIconWithSpace, VisualApplicationFramework.ImageDictionary.ImageBoonIcon);
            this._btnDelete.Click += delete_Click;

            this._btnReport = CiD.AddButton(wrapPanel, Labels.Export, Labels.Export_Img, ButtonDictionary.ButtonIconWithSpace, VisualApplicationFramework.ImageDictionary.ImageBoonIcon);
            this._btnReport.Click += export_Click;

            this._btnPrintLabels = CiD.AddButton(wrapPanel, Labels.PrinLabels, Labels.PrintLabels_Img, ButtonDictionary.ButtonIconWithSpace, VisualApplicationFramework.ImageDictionary.ImageBoonIcon);
            this._btnPrintLabels.Click += printLabels_Click;

            this._btnPrintLabelsDiscount = CiD.AddButton(wrapPanel, Labels.PrinLabelsDiscount, Labels.SellPromo_Img, ButtonDictionary.ButtonIconWithSpace, VisualApplicationFramework.ImageDictionary.ImageBoonIcon);
            this._btnPrintLabelsDiscount.Click += printLabelsDiscount_Click;

            this._btnLoadChangePrice = CiD.AddButton(wrapPanel, Labels.LoadChangedPrice, Labels.LoadChangedPrice_Img, ButtonDictionary.ButtonIconWithSpace, VisualApplicationFramework.ImageDictionary.ImageBoonIcon);
            this._btnLoadChangePrice.Click += btnLoadChangePrice_Click;

            this._btnLoadFromDevice = CiD.AddButton(wrapPanel, Labels.LoadFromDevice, Labels.LoadFromDevice_Img, ButtonDictionary.ButtonIconWithSpace, VisualApplicationFramework.ImageDictionary.ImageBoonIcon);
            this._btnLoadFromDevice.Click += btnLoadFromDevice_Click;

            _btnLoadBuffer = CiD.AddButton(wrapPanel, Labels.LoadFromImported, Labels.LoadDocLine_Img, ButtonDictionary.ButtonIconWithSpace, VisualApplicationFramework.ImageDictionary.ImageBoonIcon);
            _btnLoadBuffer.Click += btnLoadFromBuffer_Click;

            this._btnClose = CiD.AddButton(wrapPanel, Labels.Close, Labels.Close_Img, ButtonDictionary.ButtonIconWithSpace, VisualApplicationFramework.ImageDictionary.ImageBoonIcon);
            this._btnClose.Click += btnClose_Click;
        }

        /// <summary>
        /// Writes the header boxes and grid rows into _currModel and stamps the user and time.
        /// Returns false on an empty code or any exception, and save then stops.
        /// </summary>
        public bool Validate()
        {
            try
            {
                // Clears the grid filter before the rows are copied.
                _dtgItemListLine.ClearFilter();

                if (_txtItemListCode.Text.IsNullOrEmpties())
                {
                    new PopUp(TypePopUp.Warning, Labels.ItemListCodeNotValid).ShowEx();
                    return false;
                }

                _currModel.ItemListCode = _txtItemListCode.Text;
                _currModel.Description = _txtDescription.Text;
                // ItemCount is parsed back from the read-only box, which updateHeader keeps at the
                // row count.
                _currModel.ItemCount = _txtItemCount.Text.ToInt();

                _currModel.UpdateBy = GlobalProperty.Instance().User;
                _currModel.UpdateDate = DateTime.Now;
                // The model's line array is rebuilt from every row in the grid source. Lines
                // removed in the grid therefore leave the saved list.
                _currModel.ItemListLine = _dtgItemListLine.ItemsSource.Cast<ItemListLineModel>().ToArray();

                return true;
            }
            catch (Exception ex)
            {
                Logger.Error(ex, 1000);
                return false;
            }
        }

        private void btnTakeCode_Clic(object sender, RoutedEventArgs e)
        {
            try
            {
                // A new code is fetched only for an unsaved list (ID 0). An existing list keeps
                // its code when the button is pressed.
                if (_currModel.ID == 0)
                {
                    _txtItemListCode.Text = _service.GetItemListCode();
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, 1000);
            }
        }

        private PriceGroupsFilter getFilterPriceGroup()
        {
            PriceGroupsFilter filter = new PriceGroupsFilter();

            // Until the combo field is assigned, the filter carries no price group text.
            if (_cmbPriceGroup != null)
            {
                filter.PriceGroup = _cmbPriceGroup.Text;
            }

            return filter;
        }

        /// <summary>
        /// Resolves what was typed in the item code cell into an item for the current row. It first
        /// searches by barcode, then by item code, both limited to active sell promos and the
        /// selected price group. The row is updated only when a PriceGroupsModel is selected. If
        /// both searches find nothing, vItem is null and updateLineFromItem clears Item, sets
        /// Barcode to "" and Description to null.
        /// </summary>
        private void c_OnLostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                var tb = sender as TextBox;
                // Empty text is ignored, so leaving a blank cell leaves the row as it is.
                if (tb != null && !tb.Text.IsNullOrEmpties())
                {
                    var barcodeOrItemcode = tb.Text;

                    if (_dtgItemListLine.CurrentItem is ItemListLineModel ol)
                    {
                        var vItem = _service.GetItems(new ItemsFilter
                        {
                            WithBarcode = true,
                            WithPricingInfo = true,
                            WithSellPromo = true,
                            WithPlu = true,  
                            WithItemCost = true,
                            Barcode = barcodeOrItemcode, 
                            OnlyActivePromo = true, 
                            PromoTypes = new PromoType[] { PromoType.Sells }, 
                            PriceGroupID = _cmbPriceGroup.SelectedValue.ToLongOrNull()
                        })?.ItemModels.FirstOrDefault();
                        if (vItem == null)
                        {
                            vItem = _service.GetItems(new ItemsFilter
                           {
                               WithBarcode = true,
                               WithPricingInfo = true,
                               WithSellPromo = true,
                               WithPlu = true,
                               WithItemCost = true,
                               ItemCode = barcodeOrItemcode,
                               OnlyActivePromo = true,
                               PromoTypes = new PromoType[] { PromoType.Sells },
                               PriceGroupID = _cmbPriceGroup.SelectedValue.ToLongOrNull()
                           })?.ItemModels.FirstOrDefault();
                        }

                        if (_cmbPriceGroup.SelectedItem != null)
                        {
                            if (_cmbPriceGroup.SelectedItem is PriceGroupsModel priceGroup)
                            {
                                updateLineFromItem(ol, vItem, priceGroup);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, 1000);
            }
        }

        private void updateHeader()
        {
            // The count excludes the new-item placeholder. For example, five lines plus the
            // placeholder give Items.Count 6, so ItemCount is 5.
            _currModel.ItemCount = _dtgItemListLine.Items.Count - 1;
            // Copies the grid rows back into the model so that export and the close check see the
            // current lines.
            _currModel.ItemListLine = _dtgItemListLine.ItemsSource.Cast<ItemListLineModel>().ToArray();
            ((Models)_currModel).DataChanged();
        }

        private void dtgOrderLine_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // F1 is consumed in every case. Discovery opens only when the current column is
                // the item code and a price group is selected.
                if (e.Key == Key.F1)
                {
                    e.Handled = true;
                    DataGrid dataGrid = sender as DataGrid;
                    if (dataGrid != null)
                    {
                        ItemListLineModel model = dataGrid.SelectedItem as ItemListLineModel;
                        if (model!=null)
                        {
                            PriceGroupsModel pmodel = _cmbPriceGroup.SelectedItem as PriceGroupsModel;
                            if (pmodel != null && dataGrid.CurrentColumn == _colItemCode)
                            {
                                // Opened in single-selection mode, seeded with the row's current
                                // code and the price group ID.
                                DiscoveryItem discoveryItem = new DiscoveryItem(SelectionMode.Single, _client, model.ItemCode, pmodel.ID);
                                discoveryItem.ShowEx();
                                if (discoveryItem == null)
                                    return;

                                // The line changes only when the dialog returns true. Cancelling
                                // or closing it leaves the row untouched.
                                if (discoveryItem.DialogResult.GetValueOrDefault())
                                {
                                    updateLineFromItem(model, new ItemModel(discoveryItem.SelectedItem), pmodel);
                                }
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                Logger.Error(ex, 1000);
            }
        }

        private void updateLineFromItem(ItemListLineModel itemLine,ItemModel item,PriceGroupsModel priceGroup)
        {
            itemLine.Item = item;
            // A barcode is shown only for items in the Normal state, and it is the first barcode
            // listed. An item in any other state, a null item, or one with no barcodes all give
            // "".
            itemLine.Barcode = item?.ItemsState != ItemsState.Normal ? "" : (item?.Barcodes?.FirstOrDefault()?.Barcode ?? "");
            itemLine.Description = item?.Description;

            ((Models)itemLine).DataChanged();
        }

        /// <summary>
        /// Applies the item picked in a combo to the selected grid row, under the same price group
        /// condition as the other lookups.
        /// </summary>
        private void onSelectValueChangedItem(object sender, SelectionChangedEventArgs e)
        {
            ComboBox c = sender as ComboBox;
            if (c != null)
            {
                if (c.SelectedItem is ItemModel item)
                {
                    if (_dtgItemListLine.SelectedItem is ItemListLineModel detail)
                    {
                        if (_cmbPriceGroup.SelectedItem != null)
                        {
                            if (_cmbPriceGroup.SelectedItem is PriceGroupsModel priceGroup)
                            {
                                updateLineFromItem(detail, item, priceGroup);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Set by BeginningEdit for every column except the selector, and read by both
        /// RowEditEnding handlers.
        /// </summary>
        private bool _rowEditIsDataChange;
        private void dtgOrderLine_RowEditEnding(object sender, DataGridRowEditEndingEventArgs e)
        {
            try
            { 
                if (!_rowEditIsDataChange)
                    return;

                // The duplicate question is asked only on commit, and only for lines not yet saved
                // (ID 0).
                if (e.EditAction == DataGridEditAction.Commit)
                {
                    var vLine = e.Row.Item as ItemListLineModel;
                    if (vLine != null && vLine.ID == 0)
                    {
                        // The committed row is already in the source, so a count above one means
                        // another row has the same item. For example, item 7 already present plus
                        // a new row with item 7 gives 2. Rows without an item also match each
                        // other, because null equals null.
                        if (_dtgItemListLine.ItemsSource.Cast<ItemListLineModel>().Count(c => c.Item?.ID == vLine.Item?.ID) > 1)
                        {
                            var popup = new PopUp(TypePopUp.YesNo, Labels.ItemAlreadyInsert);
                            popup.ShowEx();
                            if (popup.DialogResult == false)
                            {
                                // Answering No cancels the commit and keeps the row in edit. The
                                // flag stays set, so the check runs again on the next commit.
                                e.Cancel = true;
                                return;
                            }
                        }
                    }
                }

                updateHeader();
                if (!e.Cancel)
                    _rowEditIsDataChange = false;
            }
            catch (Exception ex)
            {
                Logger.Error(ex, 1000);
            }
        }

        /// <summary>
        /// Asks for a time range, a stock filter, a weighed filter and excluded departments. It
        /// then appends the server's changed-price lines to the list and rewrites the description
        /// from the chosen filters.
        /// </summary>
        private void btnLoadChangePrice_Click(object sender, RoutedEventArgs e)
        {
            try
            { 
                var depts = _service.GetDepartments(new DepartmentFilter());
                var popup = new PopUp(TypePopUp.Filter, Labels.LoadChangedPrice, this);
                var dateFrom = CiD.AddDateTimePicker(popup.ControlWrapPanel, Labels.FromDatetime);
                // The range defaults to midnight of the previous day up to one second before the
                // next midnight, so it covers yesterday and today.
                dateFrom.Value = DateTime.Now.Date.AddDays(-1);
                dateFrom.Format = Xceed.Wpf.Toolkit.DateTimeFormat.Custom;
                dateFrom.FormatString = LR_StringFormat.YearMonthDayHourMinut;

                var dateTo = CiD.AddDateTimePicker(popup.ControlWrapPanel, Labels.ToDatetime);
                dateTo.Format = Xceed.Wpf.Toolkit.DateTimeFormat.Custom;
                dateTo.FormatString = LR_StringFormat.YearMonthDayHourMinut;
                dateTo.Value = DateTime.Now.Date.AddDays(1).AddSeconds(-1);

                var onlyExist = CiD.AddCheckBox(popup.ControlWrapPanel, Labels.OnlyExist);
                onlyExist.IsChecked = true;
                var weighed = CiD.AddCheckBox(popup.ControlWrapPanel, Labels.Weighed);
                // The weighed box starts as null, which is passed through unchanged. In the
                // description, null is shown as "-".
                weighed.IsThreeState = true;
                weighed.IsChecked = null;

                var excludedep = CiD.AddCheckComboBox(popup.ControlWrapPanel, Labels.ExcludeDep);
                CiD.AddSource(excludedep, depts, "ID", "Department");

                popup.ShowEx();
                if (popup.DialogResult == false)
                    return;

                var from = dateFrom.Value.Value;
                var to = dateTo.Value.Value;
                var exist = onlyExist.IsChecked.GetValueOrDefault();
                var priceGroup = _currModel.PriceGroupID;
                bool? weighedItems = weighed.IsChecked;
                // Only department IDs are sent; the selected entries must be DepartmentModel
                // instances.
                long[] exDep = excludedep.SelectedItems.Cast<DepartmentModel>().Select(s => s.ID).ToArray();

                var response = _service.GetItemListPrice(from, to, exist, priceGroup, weighedItems, exDep);

                var _msgDictManager = MessageDictonaryManager.Instance();

                if (response.Result)
                {

                    // The true/false flags are turned into text through the message dictionary
                    // using "True" or "False" as the key. The last slot reports only whether any
                    // department was excluded, not which ones.
                    _currModel.Description = string.Format(Labels.ChangePriceDescription, from.ToString("g"), to.ToString("g"), 
                        _msgDictManager.GetMessage(exist.ToString()),
                        weighedItems.HasValue ? _msgDictManager.GetMessage(weighedItems.ToString()) : "-",
                        _msgDictManager.GetMessage(exDep.Any().ToString()));

                    // The new lines are appended to the existing ones, not put in their place, so
                    // running the load twice can give repeated rows.
                    _currModel.ItemListLine = _currModel.ItemListLine.Concat(response.ItemListLineModels).ToArray();
                    _dtgItemListLine.ItemsSource = _currModel.ItemListLine.ToList();
                    updateHeader();
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, 1000);
            }
        }

        /// <summary>
        /// Prints only the ticked rows when at least one is ticked; otherwise it prints every row.
        /// </summary>
        private List<ItemListLineModel> linesToPrint()
        {
            var allLines = _dtgItemListLine.ItemsSource.Cast<ItemListLineModel>().ToList();
            var linesSelect = allLines.Where(w => w.Selected).ToList();
            return linesSelect.Count > 0 ? linesSelect : allLines;
        }

        /// <summary>
        /// Builds one price-label row per PLU, or one per line for items without PLUs, and shows
        /// them with the chosen template. It then offers discount labels when any printed line has
        /// a promo price.
        /// </summary>
        private void printLabels_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                List<string> reports = new List<string>();
                // The templates are the .rdl files in the PriceLabels layout folder, listed by
                // name without extension. The chosen name is later prefixed with "PriceLabels\\".
                foreach (var item in Directory.GetFiles(Common.Helper.FolderHelper.Current.Path + "\\ReportModel\\Layout\\PriceLabels", "*.rdl"))
                {
                    reports.Add(Path.GetFileNameWithoutExtension(item));
                }

                PopUp popup = new PopUp(TypePopUp.Filter, Labels.SelectTemplate);

                var selectTemplate = CiD.AddComboBox(popup.ControlWrapPanel, Labels.Template);
                selectTemplate.ItemsSource = reports;

                var onlyNotInPromo = CiD.AddCheckBox(popup.ControlWrapPanel, Labels.OnlyNotInPromo);
                var balance = CiD.AddCheckBox(popup.ControlWrapPanel, Labels.ItemsBalance);
                // The balance box has three states. Null prints both kinds of item, true prints
                // only items with PLUs, and false prints only items without PLUs.
                balance.IsThreeState = true;
                balance.IsChecked = null;

                popup.ShowEx();
                if (popup.DialogResult == false)
                    return;

                var selectedTemplate = selectTemplate.SelectedItem.ToString();

                var vOnlyNotInPromo = onlyNotInPromo.IsChecked.GetValueOrDefault();

                var vLines = linesToPrint();

                List<ItemListLineReportModel> vModelItemList = new List<ItemListLineReportModel> { };
                var _msgDictManager = MessageDictonaryManager.Instance();
                // With "only not in promo" ticked, a line is kept only if PricePromo is null or 0.
                foreach (var itemListLineModel in vLines.Where(w => !vOnlyNotInPromo || (w.PricePromo == null || w.PricePromo == 0)))
                {
                    if (itemListLineModel.Item.PluModels.Length > 0)
                    {
                        if (balance.IsChecked.GetValueOrDefault(true))
                        {
                            foreach (var pluModel in itemListLineModel.Item.PluModels)
                            {
                                // Each PLU gets its own label carrying that PLU's balance text (or
                                // "") and its number.
                                vModelItemList.Add(new ItemListLineReportModel(_msgDictManager, itemListLineModel, pluModel.Balance?.Balance??"", pluModel.PLU.ToString()));
                            }
                        }
                    }
                    else
                    {
                        if (!balance.IsChecked.GetValueOrDefault())
                            vModelItemList.Add(new ItemListLineReportModel(_msgDictManager, itemListLineModel,"",""));
                    }
                }

                if (vModelItemList == null || vModelItemList.Count == 0)
                {
                    new PopUp(TypePopUp.Warning, Labels.NoItemToPrint).ShowEx();
                    return;
                }

                List<ReportParameter> parameters = new List<ReportParameter>();
                ReportForm vForm = new ReportForm("PriceLabels\\"+selectedTemplate, Datasets.ItemListLine, parameters, vModelItemList);
                vForm.Show();

                // This test runs over all printable lines, including those dropped by the promo
                // filter. Yes reuses the discount handler as if its button had been pressed.
                if (vLines.Any(w => w.PricePromo > 0))
                {
                    var msg = new PopUp(TypePopUp.YesNo, Labels.ThereArePromoWantPrint, this);
                    msg.ShowEx();
                    if (msg.DialogResult == true)
                        printLabelsDiscount_Click(sender, e);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, 1000);

                new PopUp(TypePopUp.Error, Labels.OperationFailed).ShowEx();
            }
        }

        /// <summary>
        /// Prints discount labels for lines with PricePromo above 0. Each label carries promo
        /// details taken from the item's last-call, trigger or take-buy entries.
        /// </summary>
        private void printLabelsDiscount_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                MessageDictonaryManager _msgDictManager = MessageDictonaryManager.Instance();

                List<string> reports = new List<string>();
                foreach (var item in Directory.GetFiles(FolderHelper.Current.Path + "\\ReportModel\\Layout\\DiscountLabels", "*.rdl"))
                {
                    reports.Add(Path.GetFileNameWithoutExtension(item));
                }


                PopUp popup = new PopUp(TypePopUp.Filter, Labels.SelectTemplate);

                var selectTemplate = CiD.AddComboBox(popup.ControlWrapPanel, Labels.Template);
                selectTemplate.ItemsSource = reports;

                // Balance works as in printLabels_Click: null prints both kinds of item, true only
                // those with PLUs, false only those without.
                var balance = CiD.AddCheckBox(popup.ControlWrapPanel, Labels.ItemsBalance);
                balance.IsThreeState = true;
                balance.IsChecked = null;

                var lastCall = CiD.AddCheckBox(popup.ControlWrapPanel, Labels.LastCall);
                lastCall.IsThreeState = true;
                // The last-call path is taken only when this box is ticked. Both null and unticked
                // fall through to the trigger and take-buy values.
                lastCall.IsChecked = null;

                popup.ShowEx();
                if (popup.DialogResult == false)
                    return;

                var selectedTemplate = selectTemplate.SelectedItem.ToString();

                var vLines = linesToPrint().Where(w => w.PricePromo > 0).ToList(); ;

                List<ItemListLineReportModel> vModelItemList = new List<ItemListLineReportModel> { };

                ItemListLineReportModel reportModel;

                foreach (var itemListLineModel in vLines)
                {
                    var quantity = 0;
                    var take = 0;
                    var buy = 0;

                    if (itemListLineModel.Item.PluModels.Length > 0)
                    {
                        if (balance.IsChecked.GetValueOrDefault(true))
                        {
                            // PLU labels keep Quantity, Take and Buy at 0, because those values
                            // are computed only in the branch for items without PLUs.
                            foreach (var pluModel in itemListLineModel.Item.PluModels)
                            {
                                reportModel = new ItemListLineReportModel(_msgDictManager, itemListLineModel, pluModel.Balance?.Balance ?? "", pluModel.PLU.ToString());
                                reportModel.Quantity = quantity;
                                reportModel.Take = take;
                                reportModel.Buy = buy;
                                vModelItemList.Add(reportModel);
                            }
                        }
                    }
                    else
                    {
                        if (!balance.IsChecked.GetValueOrDefault())
                        {
                            if (itemListLineModel.Item.SellPromoLastCallModel.Any() && lastCall.IsChecked.GetValueOrDefault())
                            {
                                // Uses the last-call entry with the lowest PriceDiscount and
                                // prints Pieces copies with that entry's Code as barcode. For
                                // example, Pieces 3 gives three identical labels, and Pieces 0
                                // gives none.
                                var sellLastCall = itemListLineModel.Item.SellPromoLastCallModel.OrderBy(o => o.PriceDiscount).FirstOrDefault();
                                for (int i = 0; i < sellLastCall.Pieces; i++)
                                {
                                    reportModel = new ItemListLineReportModel(_msgDictManager, itemListLineModel, "","");
                                    reportModel.Barcode = sellLastCall.Code;
                                    vModelItemList.Add(reportModel);
                                }
                            }
                            else
                            {
                                if (itemListLineModel.Item.SellPromoTriggerModel.Any())
                                    quantity = itemListLineModel.Item.SellPromoTriggerModel.OrderBy(o => o.DiscountPrice).FirstOrDefault().TriggerQuantity;
                                if (quantity > 0)
                                    quantity++;

                                if (itemListLineModel.Item.SellPromoTakeBuyModel.Any())
                                {
                                    // Take and Buy come from the take-buy entry with the lowest
                                    // ItemPrice. Without such an entry both stay 0.
                                    var to = itemListLineModel.Item.SellPromoTakeBuyModel.OrderBy(o => o.ItemPrice).FirstOrDefault();
                                    take = to.Take;
                                    buy = to.Buy;
                                }

                                reportModel = new ItemListLineReportModel(_msgDictManager, itemListLineModel, "", "");
                                reportModel.Quantity = quantity;
                                reportModel.Take = take;
                                reportModel.Buy = buy;
                                vModelItemList.Add(reportModel);
                            }
                        }
                    }
                }

                if (vModelItemList == null || vModelItemList.Count == 0)
                {
                    new PopUp(TypePopUp.Warning, Labels.NoItemToPrint).ShowEx();
                    return;
                }

                List<ReportParameter> parameters = new List<ReportParameter>();
                ReportForm vForm = new ReportForm("DiscountLabels\\" + selectedTemplate, Datasets.ItemListLine, parameters, vModelItemList);
                vForm.Show();
            }
            catch (Exception ex)
            {
                Logger.Error(ex, 1000);
            }
        }

        /// <summary>
        /// Validates, sends the list, and on success adopts the returned model, rebinds the header,
        /// reloads the grid and clears the autosave. Returns false on a validation failure, a
        /// failed response or an exception, and the close path then keeps the page open.
        /// </summary>
        private bool save()
        {
            try
            {
                if (Validate())
                {
                    // The wait cursor wraps only the server call. The catch also restores the
                    // arrow in case the call throws.
                    ModelGlobalStaticMethods.MouseStateWait();

                    var response = _service.AddOrUpdateItemList(_currModel);

                    ModelGlobalStaticMethods.MouseStateArrow();

                    if (response == null || !response.Result)
                    {
                        new PopUp(TypePopUp.Error, Labels.AddOrUpdateError).ShowEx();
                        return false;
                    }
                    _currModel = response.ItemListModel;
                    // Bindings made in DrawingHeader still point at the old model, so each header
                    // control is bound again to the returned instance.
                    CiD.AddBinding(_txtItemListCode, "ItemListCode", TextBox.TextProperty, _currModel);
                    CiD.AddBinding(_cmbPriceGroup, "PriceGroupID", System.Windows.Controls.Primitives.Selector.SelectedValueProperty, _currModel);
                    CiD.AddBinding(_txtItemCount, "ItemCount", TextBox.TextProperty, _currModel);
                    CiD.AddBinding(_txtDescription, "Description", TextBox.TextProperty, _currModel);
                    // The grid gets a fresh copy of the saved lines, with their server-side
                    // values.
                    this._dtgItemListLine.ItemsSource = _currModel.ItemListLine.ToList();
                }
                else
                {
                    new PopUp(TypePopUp.Warning, Labels.ErrorValidation).ShowEx();
                    return false;
                }

                new PopUp(TypePopUp.Information, Labels.SaveDone).ShowEx();
                ClearAutosave();
                return true;
            }
            catch (Exception ex)
            {
                new PopUp(TypePopUp.Error, Labels.AddOrUpdateError).ShowEx();
                Logger.Error(ex, 1000);

                ModelGlobalStaticMethods.MouseStateArrow();
                return false;
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // A prompt appears only when the header or some line reports changes. Answering Yes,
            // or closing the prompt with no answer, saves first. A failed save keeps the page
            // open; No closes without saving.
            if (_currModel.IsChanged || _currModel.ItemListLine.Any(w => w.IsChanged))
            {
                PopUp popup = new PopUp(TypePopUp.YesNo, Labels.SavingBeforeClose);
                popup.ShowEx();
                if (popup.DialogResult.GetValueOrDefault(true))
                {
                    if (!save())
                    {
                        return;
                    }
                }
            }
            this.Close();
        }

        /// <summary>
        /// Shows a two-list field picker built with constrLine over the fields that can be
        /// exported. Only an explicit false result counts as cancel; a null result still returns
        /// true.
        /// </summary>
        private bool graphicSelectProperty(List<KeyString> listPropertySelected, List<KeyString> listPropertyDescriptorTrue)
        {
            DoubleList<KeyString> doublelist = new DoubleList<KeyString>(constrLine, listPropertyDescriptorTrue, listPropertySelected, Labels.DoubleListLeft, Labels.DoubleListRight);
            PopUp popup = new PopUp(TypePopUp.Filter, Labels.SelectField, this);
            popup.ControlWrapPanel.Children.Add(doublelist);
            popup.ShowEx();
            if (popup.DialogResult == false)
                return false;

            return true;
        }

        /// <summary>
        /// Exports the model's line array, which reflects the grid as of the last updateHeader or
        /// Validate. An empty list exports nothing, and the sheet name is the list label joined to
        /// the description.
        /// </summary>
        private void export_Click(object sender, RoutedEventArgs e)
        {
            List<KeyString> listPropertySelected = new List<KeyString>();
            List<KeyString> listPropertyDescriptorTrue = new List<KeyString>();

            var itemList = _currModel.ItemListLine.ToList();

            if (itemList.Count <= 0)
            {
                return;
            }

            ExportToExcelHelper.ListDescriptorTrue(listPropertyDescriptorTrue, typeof(ItemListLineModel));
            if (graphicSelectProperty(listPropertySelected, listPropertyDescriptorTrue))
            {
                string vNamePage = Labels.ItemList + "_" + _currModel.Description;

                ExportToExcelHelper.ExportToExcel<ItemListLineModel>(listPropertySelected, vNamePage, itemList);
            }
        }

        /// <summary>
        /// Makes one entry for the field picker, labelled with the field's display text and holding
        /// its KeyString.
        /// </summary>
        private ListViewItemExtended<KeyString> constrLine(KeyString keyString)
        {
            ListViewItemExtended<KeyString> vDoubleListLine = new ListViewItemExtended<KeyString>(null, keyString)
            {
                Content = CiD.AddLabel(null, keyString.Value, LabelDictionary.LabelForDoubleList)
            };

            return vDoubleListLine;
        }

        private void delete_Click(object sender, RoutedEventArgs e)
        {
            // An unsaved list (ID 0) only closes the page. A saved one is deleted on the server
            // first, and the page stays open if that fails.
            if (_currModel.ID != 0)
            {
                if (!_service.DeleteItemLists(new ItemListModel[] { _currModel}).Result)
                {
                    new PopUp(TypePopUp.Error, Labels.DeleteError).ShowEx();
                    return;
                }
            }
            this.Close();
        }

        private void save_Click(object sender, RoutedEventArgs e)
        {
            save();
        }

        /// <summary>
        /// Runs the configured device command first, when one is set; it must exist and succeed.
        /// The export file is then read in a progress worker, whether or not a command was
        /// configured.
        /// </summary>
        private void btnLoadFromDevice_Click(object sender, RoutedEventArgs e)
        {
            string vCommandFile = ConfigurationSetup.Instance().DeviceImportCommandPath;
            if (!vCommandFile.IsNullOrEmpties())
            {
                if (!File.Exists(vCommandFile))
                {
                    new PopUp(TypePopUp.Warning, Labels.DeviceImportCommandNotFound, this).ShowEx();
                    return;
                }

                if (!ProcessHelper.ExecuteBatch(vCommandFile, ""))
                {
                    new PopUp(TypePopUp.Warning, Labels.LoadFromDeviceFailed).ShowEx();
                    return;
                }
            }

            _progressBarRole = new PopUpProgressBar(Labels.LoadFromDevice, Labels.LoadFromDevice_Img.ToBitmap(), true, true, false);
            _progressBarRole.DoWork += progressBarDoWork;
            _progressBarRole.StartWorker();
        }

        /// <summary>
        /// Runs on the progress worker thread, so every UI read or write goes through the
        /// Dispatcher. It needs a selected price group and a readable import file; without them it
        /// returns with no lines added.
        /// </summary>
        private void progressBarDoWork(object sender, DoWorkEventArgs e)
        {
            var vFile = ConfigurationSetup.Instance().DeviceImportFilePath;
            var vImportFormat = ConfigurationSetup.Instance().DeviceImportType;
            if (vFile.IsNullOrEmpties() || !File.Exists(vFile))
            {
                Dispatcher?.Invoke(() =>
                {
                    new PopUp(TypePopUp.Warning, Labels.DeviceImportFileNotFound, this).ShowEx();
                    e.Cancel = true;
                });
                return;
            }

            var lines = File.ReadAllLines(vFile);
            List<ItemListLineModel> vItems = new List<ItemListLineModel> { };

            if (lines.Length == 0)
                return;

            // Each line advances the bar by an equal share. For example, 4 lines give 25 per line.
            double step = lines.Length == 0 ? 100 : 100.0 / lines.Length;

            PriceGroupsModel priceGroup = null;
            Dispatcher.Invoke(() =>
            {
                if (_cmbPriceGroup.SelectedItem != null)
                {
                    if (_cmbPriceGroup.SelectedItem is PriceGroupsModel priceG)
                    {
                        priceGroup = priceG;
                    }
                }
            });
            if (priceGroup == null)
                return;

            var _msgDictManager = MessageDictonaryManager.Instance();

            foreach (var line in lines)
            {
                string barcode = "";
                string quantity = "";

                // Once cancellation is pending, each remaining line is skipped but still advances
                // the bar. Lines already resolved are still appended at the end.
                if (_progressBarRole.CancellationPending)
                {
                    e.Cancel = true;
                }
                else if (line.IsNullOrEmpties())
                {
                    _progressBarRole.Inc(step);
                    continue;
                }
                else
                {
                    // Barcode and quantity are parsed by the configured import format. The
                    // quantity is only shown in the progress text and is not stored on the line.
                    barcode = line.GetBarcode(vImportFormat);
                    quantity = line.GetQuantity(vImportFormat).ToString();

                    ItemListLineModel item = new ItemListLineModel(_serverConfigModel.PriceGroupBO);
                    var itemResponse = _service.GetItem(new ItemsFilter
                    {
                        Barcode = vImportFormat != DeviceImportType.Producta ? barcode : null, 
                        ItemCode = vImportFormat == DeviceImportType.Producta ? barcode : null,
                        WithBarcode = true,
                        WithPricingInfo = true,
                        WithItemCost = true
                    });
                    // Codes that match no item are dropped without notice, unlike the buffer
                    // import, which records them in _errors.
                    if (itemResponse?.ItemModel != null)
                    {
                        updateLineFromItem(item, itemResponse.ItemModel, priceGroup);
                        vItems.Add(item);
                    }
                }
                _progressBarRole.Inc(step, barcode + " " + quantity);
            }

            Dispatcher.Invoke(() =>
            {
                // New lines are appended on the UI thread, then the grid is rebuilt and the header
                // recounted.
                _currModel.ItemListLine = _currModel.ItemListLine.Concat(vItems).ToArray();
                this._dtgItemListLine.ItemsSource = _currModel.ItemListLine.ToList();
                ((Models)_currModel).DataChanged();
                updateHeader();
            });
        }

        private void btnLoadFromBuffer_Click(object sender, RoutedEventArgs e)
        {
            // A progress worker starts only when an imported document is picked. Cancelling the
            // picker shows the failure popup.
            var popup = new DiscoveryImportMobile(SelectionMode.Single, _client, Common.Enum.ImportType.MobileImportItemList);
            popup.ShowEx();
            if (popup.SelectedItem != null)
            {
                _importDocumentModel = popup.SelectedItem;

                _progressBarRole = new PopUpProgressBar(Labels.LoadFromImported, Labels.LoadDocLine_Img.ToBitmap(), false, true, false);
                _progressBarRole.DoWork += progressBarDoWorkFromBuffer;
                _progressBarRole.RunWorkerCompleted += progressBarRole_RunWorkerCompleted;
                _progressBarRole.StartWorker();
            }
            else
            {
                new PopUp(TypePopUp.Error, Labels.OperationFailed).ShowEx();
            }
        }

        /// <summary>
        /// Loads the rows of the chosen imported document and resolves each by barcode and by
        /// reference. Found items become new lines; the rest go into _errors. Any exception is
        /// logged and marks the run as cancelled, which RunWorkerCompleted reports as a failure.
        /// </summary>
        private void progressBarDoWorkFromBuffer(object sender, DoWorkEventArgs e)
        {
            PriceGroupsModel priceGroup;
            List<ItemListLineModel> vItems;

            try
            {
                var response = _service.GetImportedBuffers(new ImportModelFilter(ImportType.MobileImportItemList, false, true) { DocumentCode= _importDocumentModel.DocumentNumber });
                if (response == null || !response.Any())
                {
                    new PopUp(TypePopUp.Warning, Labels.OperationFailed, this).ShowEx();
                }

                // Each row advances the bar by 100 divided by the row count. For example, 8 rows
                // give 12.5 each.
                double step = response.Length == 0 ? 100 : 100.0 / response.Length;

                priceGroup = null;
                Dispatcher.Invoke(() =>
                {
                    if (_cmbPriceGroup.SelectedItem != null)
                    {
                        if (_cmbPriceGroup.SelectedItem is PriceGroupsModel priceG)
                        {
                            priceGroup = priceG;
                        }
                    }
                });
                if (priceGroup == null)
                {
                    new PopUp(TypePopUp.Warning, Labels.PriceGroupNotValid, this).ShowEx();
                }

                var _msgDictManager = MessageDictonaryManager.Instance();

                vItems = new List<ItemListLineModel> { };
                // _errors is reset on every run, so the completion handler reports only this
                // import's misses.
                _errors = new List<string> { };

                foreach (ImportModel importModel in response)
                {
                    // Rows that are not ImportDocumentModel are skipped without advancing the bar.
                    var importDocumentModel = importModel as ImportDocumentModel;
                    if (importDocumentModel == null)
                        continue;

                    if (_progressBarRole.CancellationPending)
                    {
                        e.Cancel = true;
                        continue;
                    }

                    string vInfo = importDocumentModel.Barcode + ";" + importDocumentModel.Description + ";";

                    ItemListLineModel item = new ItemListLineModel(_serverConfigModel.PriceGroupBO);
                    // Both the barcode and the reference are sent in one lookup, with pricing and
                    // cost data requested.
                    var itemResponse = _service.GetItem(new ItemsFilter { Barcode = importDocumentModel.Barcode, ItemCode = importDocumentModel.Reference, WithBarcode = true, WithPricingInfo = true, WithItemCost = true });
                    if (itemResponse?.ItemModel != null)
                    {
                        updateLineFromItem(item, itemResponse.ItemModel, priceGroup);
                        vItems.Add(item);
                    }
                    else
                    {
                        _errors.Add(vInfo);
                    }
                    _progressBarRole.Inc(step, vInfo);
                }

                Dispatcher.Invoke(() =>
                {
                    _currModel.ItemListLine = _currModel.ItemListLine.Concat(vItems).ToArray();
                    this._dtgItemListLine.ItemsSource = _currModel.ItemListLine.ToList();
                    ((Models)_currModel).DataChanged();
                    updateHeader();
                });
            }
            catch (Exception ex)
            {
                Logger.Error(ex, 1000);
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Reports the outcome of the buffer import: failure, done, or done with errors plus an
        /// optional CSV of the misses. It then offers to delete the imported document's rows. A
        /// cancelled or failed run returns before the delete offer.
        /// </summary>
        private void progressBarRole_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                if (e.Cancelled || e.Error != null)
                {
                    new PopUp(TypePopUp.Error, Labels.OperationFailed, this).ShowEx();
                    return;
                }

                if (_errors.Any())
                {
                    new PopUp(TypePopUp.Warning, Labels.OperationCompletedWithErrors, this).ShowEx();
                    var popup = new PopUp(TypePopUp.YesNo, Labels.DoYouWantSaveErrors, this);
                    popup.ShowEx();
                    if (popup.DialogResult.GetValueOrDefault())
                    {
                        using (var dialog = new System.Windows.Forms.SaveFileDialog())
                        {
                            dialog.Filter = "Text (*.csv)|*.csv; |All files (*.*)|*.*";
                            dialog.RestoreDirectory = false;
                            dialog.FileName = "Errors";
                            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                            {
                                // The header row is inserted ahead of the entries, so the file
                                // opens with "Barcode;Description;" and then one row per miss.
                                _errors.Insert(0, "Barcode;Description;");
                                File.WriteAllLines(dialog.FileName, _errors);
                            }
                        }
                        new PopUp(TypePopUp.Information, Labels.OperationDone, this).ShowEx();
                    }
                }
                else
                {
                    new PopUp(TypePopUp.Information, Labels.OperationDone, this).ShowEx();
                }

                if (_importDocumentModel != null)
                {
                    var popup = new PopUp(TypePopUp.YesNo, Labels.DoYouWantDeleteImport, this);
                    popup.ShowEx();
                    if (popup.DialogResult.GetValueOrDefault())
                    {
                        // Deletion uses the same document number as the load, with different
                        // filter flags.
                        if (_service.DeleteImportedBuffersFromFilter(new ImportModelFilter(ImportType.MobileImportItemList, false, false) { DocumentCode = _importDocumentModel.DocumentNumber }))
                        {
                            new PopUp(TypePopUp.Information, Labels.OperationDone, this).ShowEx();
                        }
                        else
                        {
                            new PopUp(TypePopUp.Error, Labels.OperationFailed, this).ShowEx();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                new PopUp(TypePopUp.Error, Labels.OperationFailed, this).ShowEx();
                Logger.Error(ex, 1000);
            }
        }
        #region Release
        /// <summary>
        /// No page-specific resources are released here; both overrides have empty bodies.
        /// </summary>
        protected override void OnDispose()
        {
        }
        protected override void OnFinalize()
        {
        }
        #endregion

    }
}
