/*
 * Edits one customer packing slip: a header of code, date, warehouse, customer and totals bound to
 * a DocumentsModel, and a grid of DocumentLinesModel rows whose editable columns depend on the
 * document state and on each line's type. Line values come from item lookups (a typed code or
 * barcode, the search dialog, a till ticket or a mobile import buffer). They pass through
 * updateLineFromItem and updateRow, which compute per-line totals, and then through updateHeader,
 * which sums the grid into the header and copies the grid rows back into the model. The grid
 * usually holds a copy of the model's line list, so each path that changes rows either rebuilds
 * the grid from the model or calls updateHeader to copy the grid back. Save, confirm and delete go
 * through the service. Save replaces _currModel with the server's copy, so the header bindings are
 * rebuilt afterwards.
 */
using Client.Modules._Items.Wizard;
using Common;
using Common.BindingConverter;
using Common.Enum;
using Common.GlobalProperties;
using Common.Helper;
using Common.Helper.Extention;
using Common.MessageDictionary;
using Common.Model;
using Common.Model.Filter;
using Common.Model.Internal;
using Common.Model.View;
using Common.Service.ServiceHelper;
using Common.StringFormat;
using CR_ClientManagerService;
using Microsoft.Reporting.WinForms;
using SolteRel.Utility;
using CynerenLabels._Labels;
using ReportManager;
using ReportManager.Enum;
using ReportManager.ReportModel.ReportModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using VisualApplicationFramework;
using VisualApplicationFramework.Controls.CustomControl;
using VisualApplicationFramework.Controls.CustomControl.CustomDateColums;
using VisualApplicationFramework.Progress_Bar;

namespace Client.Modules._Documents.Wizard
{
    /// <summary>
    /// Interaction logic for Wizard_CustPackingSlip.xaml
    /// </summary>
    public partial class Wizard_CustPackingSlip : PageAncestralHeaderDetail
    {
        //-----------------------------------------
        // FIELDS
        //-----------------------------------------
        private Client.Services.Service _service;
        /// <summary>
        /// The Associated, Confirmed and Closed check boxes only display the document's flags: they
        /// are created disabled and nothing in this class enables them.
        /// </summary>
        private CheckBox _chkAssociated;
        private CheckBox _chkConfirmed;
        private CheckBox _chkClose;
        /// <summary>
        /// Bound to DocumentCode; its PreviewKeyDown handler guards edits while a numeration is
        /// attached.
        /// </summary>
        private TextBox _txtCustPackingSlipCode;
        private DatePicker _dtpDate;
        /// <summary>
        /// The warehouse and customer combos write their ID to the model only on LostFocus, but
        /// their SelectionChanged handlers set the full Warehouse or Customer object at once.
        /// </summary>
        private ComboBox _cmbWarehouse;
        /// <summary>
        /// The selected customer decides the price group used for every item lookup, through
        /// customerPriceGroupId, and whether unit prices are set at cost.
        /// </summary>
        private ComboBox _cmbCustomers;
        /// <summary>
        /// Filled from the selected customer's OtherLocations when the customer changes. Until then
        /// it has no item source.
        /// </summary>
        private ComboBox _cmbOtherLocation;
        private TextBox _txtTotalItem;
        private TextBox _txtTotalRow;
        private TextBox _txtTotalNoVat;
        private TextBox _txtTotalTax;
        private TextBox _txtTotal;
        private TextBox _txtInfo;
        private TextBox _txtTotalCost;
        private TextBox _txtMargin;
        private TextBox _txtMarginPerc;
        /// <summary>
        /// _unitPrice through _finalPrice belong to the price calculator popup. calculateUnitPrice
        /// creates them again on every call and updateDiscountPrice reads them, so they only mean
        /// something while that popup is open.
        /// </summary>
        private TextBox _unitPrice;
        private TextBox _quantity;
        private TextBox _discountPerc1;
        private TextBox _discountPerc2;
        private TextBox _discountPerc3;
        private TextBox _discountVal;
        private TextBox _finalPrice;
        private TabItem _tabGeneral;
        private TabItem _tabRows;
        private Button _btnTakeCode;
        private Button _btnLoadFromTicket;
        private Button _btnLoadBuffer;
        /// <summary>
        /// The document being edited. The autosave check in the constructor can replace it, and so
        /// can save, with the instance the server returns. Every binding made with AddBinding
        /// targets the instance current at that moment, which is why rebindHeader exists.
        /// </summary>
        private DocumentsModel _currModel;
        private ClientManagerService _client;
        /// <summary>
        /// Grid of DocumentLinesModel rows. Its ItemsSource is a plain list that is replaced, not
        /// edited in place, whenever rows are added or removed.
        /// </summary>
        private DataGridCustom _dtgLine;
        private Button _btnConfirm;
        /// <summary>
        /// The text column references are kept so that columnsEnabledChange can switch IsReadOnly
        /// on them for the selected line.
        /// </summary>
        private DataGridTextColumnCustom _colItemCode;
        private DataGridTextColumnCustom _colDescription;
        private DataGridTextColumnCustom _colQuantity;
        private DataGridTextColumnCustom _colUnitPrice;
        private DataGridTextColumnCustom _colVat;
        private DataGridTextColumnCustom _colTotDiscount;
        private DataGridTextColumnCustom _colUnitCost;
        private DataGridTextColumnCustom _colTotNoVat;
        private DataGridTextColumnCustom _colTotTax;
        private DataGridTextColumnCustom _colTotVat;
        private DataGridTextColumnCustom _colTotCost;
        private DataGridTextColumnCustom _colMargin;
        private DataGridTextColumnCustom _colMarginPerc;
        private DataGridTextColumnCustom _colDiscountApplied;
        private DataGridTextColumnCustom _colFinalPrice;
        private DataGridCheckBoxColumnCustom _colConfirmed;
        private DataGridCheckBoxColumnCustom _colClosed;
        /// <summary>
        /// Per-row button that removes the selected line. It is hidden on confirmed documents.
        /// </summary>
        private DataGridColumnButtonCustom _deleteBtn;
        /// <summary>
        /// Per-row button that opens the item wizard for the line's item, or for a new item.
        /// </summary>
        private DataGridColumnButtonCustom _btnGoItem;
        /// <summary>
        /// Type given to each new grid row by dtgLine_InitializingNewItem. It is updated whenever
        /// the user picks a type in the type column.
        /// </summary>
        private DocumentLineType _lastDocLineType;
        /// <summary>
        /// Loaded on a background task in AfterLoad, so it can still be null shortly after the page
        /// opens. customerPriceGroupId tolerates that and falls back to 0.
        /// </summary>
        private ServerConfigModel _serverConfigModel;
        /// <summary>
        /// Descriptions ("barcode - description") of import buffer rows whose barcode matched no
        /// item. The worker fills it and the completion handler reads it.
        /// </summary>
        private List<string> _errors;
        /// <summary>
        /// Import selected in the mobile import dialog. The worker uses its DocumentNumber to fetch
        /// rows, and the completion handler uses it to offer deleting them.
        /// </summary>
        private Common.Model.Imports.ImportDocumentModel _importDocumentModel;
        /// <summary>
        /// Worker that runs the buffer import. Its CancellationPending flag is polled for each
        /// imported row.
        /// </summary>
        private PopUpProgressBar _progressBarRole;

        //-----------------------------------------
        // PROPERTIES
        //-----------------------------------------
        protected override Models CurrentModel
        {
            // Returns whichever instance _currModel holds now, so after save the base class sees
            // the server's copy.
            get { return _currModel; }
        }

        /// <summary>
        /// The numbering series the document's code is taken from.
        /// </summary>
        protected virtual NumerationType DocumentNumeration => NumerationType.CustPackingSlip;

        //-----------------------------------------
        // COSTRUCTOR
        //-----------------------------------------
        public Wizard_CustPackingSlip(
            string name
            , DocumentsModel custPackingSlipModel
            , string title
            , System.Drawing.Bitmap logo
            , ClientManagerService client
            , Client.Services.Service service)
            : base(title, logo, name)
        {
            InitializeComponent();

            // New grid rows start as Item lines until the user picks another type in the type
            // column.
            _lastDocLineType = DocumentLineType.Item;
            // True only for a document that is not closed and whose Associated flag is set to
            // false. A null Associated gives false.
            ClosedConfirm = !custPackingSlipModel.Closed && (custPackingSlipModel.Associated == null ? false : !custPackingSlipModel.Associated.Value);
            _currModel = custPackingSlipModel;
            _client = client;
            _service = service;
            Topmost = false;

            // Autosave is only started for unconfirmed documents. Confirmed ones keep the model as
            // passed in.
            if (!_currModel.Confirmed)
            {
                // The model returned here replaces the one passed in. It must be assigned before
                // DrawingHeader and DrawingDetail, because their bindings and grid rows are taken
                // from _currModel.
                _currModel = StartAutosaveAndCheckPending<DocumentsModel>(() => _currModel);
            }
            // The header is drawn first: it creates the code text box that AfterLoad focuses.
            // DrawingDetail then reads DocumentType and DocLinesModel from the same model.
            DrawingHeader();
            DrawingDetail();
        }

        //-----------------------------------------
        // EVENTS
        //-----------------------------------------
        /// <summary>
        /// Handles the Loaded event of the Window control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        protected override void AfterLoad(object sender, EventArgs e)
        {
            // Focus goes to the document code after the base load, and IsChanged is reset so that
            // values pushed by the initial bindings do not count as user edits when btnClose_Click
            // asks about saving.
            base.AfterLoad(sender, e);
            _txtCustPackingSlipCode.Focus();
            _currModel.IsChanged = false;

            // Server defaults are fetched off the UI thread. The task writes straight into
            // _currModel and _serverConfigModel and raises DataChanged at most once, at the end.
            Task.Run(() =>
            {
                bool doRefres = false;
                _serverConfigModel = _service.GetServerConfig(new ServerConfigFilter(false, false));

                // A default warehouse is applied only to a new document (ID 0) that has no
                // warehouse yet and only when the server config has a value. An existing document
                // keeps its stored warehouse.
                if (_currModel.ID == 0 && _currModel._warehouseId == 0)
                {
                    if (_serverConfigModel.DefaultWarehouse != null && _serverConfigModel.DefaultWarehouse.HasValue)
                    {
                        _currModel._warehouseId = _serverConfigModel.DefaultWarehouse.Value;
                        doRefres = true;
                    }
                }
                // A document without a code gets the next code of the default numeration for
                // DocumentNumeration. NumerationID is stored with it, which arms the
                // PreviewKeyDown prompt on the code box.
                if (_currModel.DocumentCode.IsNullOrEmpties())
                {
                    var rr = _service.GetDefaultNumerationDefault(DocumentNumeration);
                    if (rr.Result && rr.NumerationsModel != null)
                    {
                        _currModel.DocumentCode = rr.NumerationsModel.GetNumerationCode();
                        _currModel.NumerationID = rr.NumerationsModel.ID;
                        doRefres = true;
                    }
                }
                // doRefres collects both defaults, so the bindings are refreshed once however many
                // values changed.
                if (doRefres)
                {
                    _currModel.DataChanged();
                }
            });
        }

        //-----------------------------------------
        // DRAWINGS
        //-----------------------------------------
        protected override void DrawingHeader()
        {
            // General tab. Its stack panel holds four wrap panels in order: identity fields, state
            // flags and destination, sale totals, then cost, margin and info.
            _tabGeneral = _tabHeader.AddTabItem(Labels.General);
            StackPanel panel = _tabGeneral.AddDockPanel().AddScrollView().AddStackPanel();
            WrapPanel wrapPanel = panel.AddWrapPanel();

            StackPanel stackPanel = wrapPanel.AddStackPanel();
            // The TextBoxWithButton style pairs this box with the take-code button added just
            // below it.
            _txtCustPackingSlipCode = stackPanel.AddTextBox(Labels.DocumentCode, textBoxDictionary: TextBoxDictionary.TextBoxWithButton);
            _txtCustPackingSlipCode.AddBinding("DocumentCode", TextBox.TextProperty, _currModel);
            // While the code comes from a numeration, any key pressed in the box asks whether to
            // detach it. Yes clears NumerationID and lets the key through. Any other answer marks
            // the key handled, so the text cannot change.
            _txtCustPackingSlipCode.PreviewKeyDown += (sender, e) =>
            {
                if (_currModel.NumerationID != null)
                {
                    PopUp popUp = new PopUp(TypePopUp.YesNo, Labels.DoYouWantRemoveNumeration, this);
                    popUp.ShowEx();
                    if (popUp.DialogResult.GetValueOrDefault())
                    {
                        _currModel.NumerationID = null;
                        return;
                    }
                    e.Handled = true;
                }
            };
            // Opens the numeration picker in btnTakeCodeClick to take a fresh code.
            _btnTakeCode = stackPanel.AddButton("", Labels.Prefix_Img);
            _btnTakeCode.Click += btnTakeCodeClick;

            _dtpDate = wrapPanel.AddDatePicker(Labels.Date);
            _dtpDate.AddBinding("Date", DatePicker.SelectedDateProperty, _currModel);

            // Virtual combo that loads up to 20 warehouses at a time from the provider.
            // getFilterWarehouse turns the text typed so far into the filter.
            _cmbWarehouse = wrapPanel.AddVirtualComboBox<WarehouseModel>(Labels.Warehouse, new Client.ObjectProviders.WarehousesProvider(_service, getFilterWarehouse), 20, "Warehouse", "ID");
            _cmbWarehouse.AddBinding("_warehouseId", Selector.SelectedValueProperty, _currModel, BindingMode.TwoWay, null, null, UpdateSourceTrigger.LostFocus);
            // Keeps the Warehouse object in step with the selection immediately, while
            // _warehouseId only updates when the combo loses focus.
            _cmbWarehouse.SelectionChanged += (sender, e) =>
            {
                if (_cmbWarehouse.SelectedItem is WarehouseModel warehousesModel)
                {
                    _currModel.Warehouse = warehousesModel;
                }
            };

            // Same paging and filtering as the warehouse combo, with getFilterCustomers supplying
            // the typed text.
            _cmbCustomers = wrapPanel.AddVirtualComboBox<CustomerModel>(Labels.Customer, new Client.ObjectProviders.CustomersProvider(_service, getFilterCustomers), 20, "Customer", "ID");
            _cmbCustomers.AddBinding("_custId", Selector.SelectedValueProperty, _currModel, BindingMode.TwoWay, null, null, UpdateSourceTrigger.LostFocus);
            _cmbCustomers.SelectionChanged += (sender, e) =>
            {
                // Selecting a customer also reloads the destination list from that customer's
                // OtherLocations and reselects the stored OtherLocationID, so the destination
                // survives the source swap when it belongs to the new customer.
                if (_cmbCustomers.SelectedItem is CustomerModel customerModel)
                {
                    _currModel.Customer = customerModel;
                    _cmbOtherLocation.AddSource(customerModel.OtherLocations, "ID", "Location");
                    _cmbOtherLocation.SelectedValue = _currModel.OtherLocationID;
                }
            };

            wrapPanel = panel.AddWrapPanel();
            // The state check boxes are read-only views of the model's Confirmed, Associated and
            // Closed flags.
            _chkConfirmed = wrapPanel.AddCheckBox(Labels.Confirmed);
            _chkConfirmed.IsEnabled = false;
            _chkConfirmed.AddBinding("Confirmed", ToggleButton.IsCheckedProperty, _currModel);

            _chkAssociated = wrapPanel.AddCheckBox(Labels.Associated);
            _chkAssociated.IsEnabled = false;
            _chkAssociated.AddBinding("Associated", ToggleButton.IsCheckedProperty, _currModel);

            _chkClose = wrapPanel.AddCheckBox(Labels.Close);
            _chkClose.IsEnabled = false;
            _chkClose.AddBinding("Closed", ToggleButton.IsCheckedProperty, _currModel);

            // The destination list is empty until a customer is selected, because its source is
            // only set in the customer SelectionChanged handler.
            _cmbOtherLocation = wrapPanel.AddComboBox(Labels.OtherDestination);
            _cmbOtherLocation.AddBinding("OtherLocationID", Selector.SelectedValueProperty, _currModel);

            wrapPanel = panel.AddWrapPanel();

            // The totals boxes are read-only and show values that updateHeader writes into the
            // model.
            _txtTotalItem = wrapPanel.AddTextBox(Labels.TotalItem);
            _txtTotalItem.IsReadOnly = true;
            _txtTotalItem.AddBinding("TotalItems", TextBox.TextProperty, _currModel);

            _txtTotalRow = wrapPanel.AddTextBox(Labels.TotalRow);
            _txtTotalRow.IsReadOnly = true;
            _txtTotalRow.AddBinding("TotalRow", TextBox.TextProperty, _currModel);

            _txtTotalNoVat = wrapPanel.AddTextBox(Labels.TotalNoVat);
            _txtTotalNoVat.IsReadOnly = true;
            _txtTotalNoVat.AddBinding("TotalNoVat", TextBox.TextProperty, _currModel, stringFormat: LR_StringFormat.Currency);

            _txtTotalTax = wrapPanel.AddTextBox(Labels.TotalTax);
            _txtTotalTax.IsReadOnly = true;
            // _totalTax, _totalMargin and _totalMarginPerc are bound by name but are not assigned
            // anywhere in this class.
            _txtTotalTax.AddBinding("_totalTax", TextBox.TextProperty, _currModel, stringFormat: LR_StringFormat.Currency);

            _txtTotal = wrapPanel.AddTextBox(Labels.Total);
            _txtTotal.IsReadOnly = true;
            _txtTotal.AddBinding("Total", TextBox.TextProperty, _currModel, stringFormat: LR_StringFormat.Currency);

            wrapPanel = panel.AddWrapPanel();

            _txtTotalCost = wrapPanel.AddTextBox(Labels.TotalCost);
            _txtTotalCost.IsReadOnly = true;
            _txtTotalCost.AddBinding("TotalCost", TextBox.TextProperty, _currModel, stringFormat: LR_StringFormat.Currency);

            _txtMargin = wrapPanel.AddTextBox(Labels.Margin);
            _txtMargin.IsReadOnly = true;
            _txtMargin.AddBinding("_totalMargin", TextBox.TextProperty, _currModel, stringFormat: LR_StringFormat.Currency);

            _txtMarginPerc = wrapPanel.AddTextBox(Labels.MarginPerc);
            _txtMarginPerc.IsReadOnly = true;
            _txtMarginPerc.AddBinding("_totalMarginPerc", TextBox.TextProperty, _currModel, stringFormat: LR_StringFormat.Percentage);

            // Info is the only free-text header field and has no read-only rule.
            _txtInfo = wrapPanel.AddTextBox(Labels.Info);
            _txtInfo.AddBinding("Info", TextBox.TextProperty, _currModel);

            // Lock fields if needed
            if (_currModel != null && _currModel.ID != 0)
            {
                if (_currModel.Confirmed || _currModel.Closed)
                {
                    _txtCustPackingSlipCode.IsReadOnly = true;
                    _dtpDate.IsEnabled = false;
                    _cmbWarehouse.IsReadOnly = true;
                    _cmbCustomers.IsReadOnly = true;
                    _chkConfirmed.IsEnabled = false;
                    _chkClose.IsEnabled = false;

                    _txtTotalItem.IsReadOnly = true;
                    _txtTotalRow.IsReadOnly = true;
                    _txtTotalNoVat.IsReadOnly = true;
                }
            }
            // Refresh so the new controls show the model's current values, including totals loaded
            // with the document.
            _currModel.DataChanged();
        }

        protected override void CreateButton(WrapPanel wrapPanel)
        {
            // Save runs save(), which validates, sends the document and rebinds the header to the
            // returned model.
            _btnSave = wrapPanel.AddButton(Labels.Save, Labels.Save_Img, buttonDictionary: ButtonDictionary.ButtonAncestralDefault);
            _btnSave.Click += save_Click;

            _btnDelete = wrapPanel.AddButton(Labels.Delete, Labels.Delete_Img, buttonDictionary: ButtonDictionary.ButtonAncestralDefault);
            _btnDelete.Click += delete_Click;
            // The visibility of Delete, Confirm and Load from ticket is driven by the model's
            // Confirmed flag through the converter. rebindHeader repeats these bindings after each
            // save.
            _btnDelete.AddBinding("Confirmed", Button.VisibilityProperty, _currModel, BindingMode.OneWay, new BindConvBoolToVisibility(true));

            _btnReport = wrapPanel.AddButton(Labels.Export, Labels.Export_Img, buttonDictionary: ButtonDictionary.ButtonAncestralDefault);
            _btnReport.Click += export_Click;

            _btnConfirm = wrapPanel.AddButton(Labels.Confirm, Labels.Confirm_Img, buttonDictionary: ButtonDictionary.ButtonAncestralDefault);
            _btnConfirm.Click += btnConferm_Click;
            _btnConfirm.AddBinding("Confirmed", Button.VisibilityProperty, _currModel, BindingMode.OneWay, new BindConvBoolToVisibility(true));

            _btnLoadFromTicket = wrapPanel.AddButton(Labels.LoadFromTicket, Labels.LoadFromTicket_Img, buttonDictionary: ButtonDictionary.ButtonAncestralDefault);
            _btnLoadFromTicket.Click += btnLoadFromTicket_Click;
            _btnLoadFromTicket.AddBinding("Confirmed", Button.VisibilityProperty, _currModel, BindingMode.OneWay, new BindConvBoolToVisibility(true));

            // Load from imported has no visibility binding, so its availability does not follow
            // the Confirmed flag.
            _btnLoadBuffer = wrapPanel.AddButton(Labels.LoadFromImported, Labels.LoadDocLine_Img, buttonDictionary: ButtonDictionary.ButtonAncestralDefault);
            _btnLoadBuffer.Click += btnLoadFromBuffer_Click;

            _btnClose = wrapPanel.AddButton(Labels.Close, Labels.Close_Img, buttonDictionary: ButtonDictionary.ButtonAncestralDefault);
            _btnClose.Click += btnClose_Click;
        }

        protected override void DrawingDetail()
        {
            // Rows tab with one grid. Columns are added in display order, so the type combo is
            // column 0 and the item code is column 1, which dtgLine_InitializingNewItem relies on.
            _tabRows = _tabDetail.AddTabItem(Labels.Line, TabItemDictionary.TabItemWithImage);
            _dtgLine = _tabRows.AddDataGrid(DataGridDictionary.TabPageShowMaxHeightClientAreaDefault);

            // The line types offered are limited to those EnumHelper maps to this document's type.
            // BindConvKeyValueCmb converts between the stored enum and the combo's key values.
            KeyValue[] sorg = CiD.GetSourceEnum<DocumentLineType>(EnumHelper.GetDocLineTypeFromDocType(_currModel.DocumentType));
            DataGridComboBoxColumnCustom comboBoxColumn = new DataGridComboBoxColumnCustom("DocLineType",
                                                                                            Labels.Type,
                                                                                            sorg,
                                                                                            "Display",
                                                                                            "Value",
                                                                                            new DataGridLength(70, DataGridLengthUnitType.Pixel),
                                                                                            false,
                                                                                            new BindConvKeyValueCmb(typeof(DocumentLineType)));
            _dtgLine.Columns.Add(comboBoxColumn);
            // A type change goes through colCmb_OnSelectValueChanged, which also records it as the
            // type for the next new row.
            comboBoxColumn.OnSelectValueChanged += colCmb_OnSelectValueChanged;

            // The item code column takes its context menu from builderContextMenuItemRef and, on
            // losing focus, resolves the typed code or barcode in cOnLostFocus.
            _colItemCode = new DataGridTextColumnCustom("ItemCode"
                                                    , Labels.ItemCode
                                                    , new DataGridLength(1, DataGridLengthUnitType.Star)
                                                    , _dtgLine
                                                    , (t, s) => { return f => FilterHelper.FilterCust(((DocumentLinesModel)f).ItemCode, t, s); }
                                                    , ""
                                                    , false
                                                    , BindingMode.TwoWay
                                                    , UpdateSourceTrigger.PropertyChanged
                                                    , 0
                                                    , null
                                                    , builderContextMenuItemRef)
            {
                // Order values set the columns' sort position among the grid's custom columns.
                Order = 10
            };
            _colItemCode.OnLostFocus += cOnLostFocus;
            _dtgLine.Columns.Add(_colItemCode);

            _colDescription = new DataGridTextColumnCustom("Description"
                                                    , Labels.Description
                                                    , new DataGridLength(2.5, DataGridLengthUnitType.Star)
                                                    , _dtgLine
                                                    , (t, s) => { return f => FilterHelper.FilterCust(((DocumentLinesModel)f).Description, t, s); })
            {
                Order = 15
            };
            _dtgLine.Columns.Add(_colDescription);

            // Quantity text is converted to a double with two decimals. Leaving the cell
            // recomputes the selected row's totals.
            _colQuantity = new DataGridTextColumnCustom("Quantity"
                                                        , Labels.Quantity
                                                        , new DataGridLength(1, DataGridLengthUnitType.Star)
                                                        , stringConv: new BindConvTextToDouble(LR_StringFormat.Numeric_0_00),
                                                        filterNumericFunc: (t, s) => { return f => FilterHelper.FilterCust(((DocumentLinesModel)f).Quantity, t, s); })
            {
                Order = 20
            };
            _colQuantity.OnLostFocus += colUpdateRow;
            _dtgLine.Columns.Add(_colQuantity);

            // Base unit price is converted with BindConvTextToDoubleEval. The source updates on
            // LostFocus, so updateRow reads the new value.
            _colUnitPrice = new DataGridTextColumnCustom("BaseUnitPrice"
                                                        , Labels.BaseUnitPrice
                                                        , new DataGridLength(1.5, DataGridLengthUnitType.Star)
                                                        , _dtgLine
                                                        , (t, s) => { return f => FilterHelper.FilterCust(((DocumentLinesModel)f).BaseUnitPrice, t, s); }
                                                        , LR_StringFormat.CurrencyDateGridColumn
                                                        , false
                                                        , BindingMode.TwoWay
                                                        , UpdateSourceTrigger.LostFocus
                                                        , 30
                                                        , new BindConvTextToDoubleEval())
            {
                Order = 30
            };
            _colUnitPrice.OnLostFocus += colUpdateRow;
            _dtgLine.Columns.Add(_colUnitPrice);

            // The discount is kept as text, for example "10%+5%+2" as built by calculateUnitPrice.
            // The line itself turns it into UnitPrice when ApplyedDiscount runs.
            _colDiscountApplied = new DataGridTextColumnCustom("DiscountApplyed"
                                                                , Labels.Discount
                                                                , new DataGridLength(1.5, DataGridLengthUnitType.Star)
                                                                , _dtgLine
                                                                , (t, s) => { return f => FilterHelper.FilterCust(((DocumentLinesModel)f).DiscountApplyed, t, s); }
                                                                , null
                                                                , false
                                                                , BindingMode.TwoWay
                                                                , UpdateSourceTrigger.LostFocus
                                                                , 30)
            {
                Order = 35
            };
            _colDiscountApplied.OnLostFocus += colUpdateRow;
            _dtgLine.Columns.Add(_colDiscountApplied);

            // Bound to UnitPrice, the price after discount, which updateRow derives. It has no
            // focus handler of its own.
            _colFinalPrice = new DataGridTextColumnCustom("UnitPrice"
                                                    , Labels.UnitPrice
                                                    , new DataGridLength(1.5, DataGridLengthUnitType.Star)
                                                    , _dtgLine
                                                    , (t, s) => { return f => FilterHelper.FilterCust(((DocumentLinesModel)f).UnitPrice, t, s); }
                                                    , LR_StringFormat.CurrencyDateGridColumn
                                                    , true
                                                    , BindingMode.TwoWay
                                                    , UpdateSourceTrigger.LostFocus
                                                    , 30
                                                    , new BindConvTextToDoubleEval());
            _dtgLine.Columns.Add(_colFinalPrice);

            // VatValue is a fraction (0.22 for 22%), shown with the percentage format and used in
            // updateRow as 1 + VatValue.
            _colVat = new DataGridTextColumnCustom("VatValue"
                                                        , Labels.Vat
                                                        , new DataGridLength(0.8, DataGridLengthUnitType.Star)
                                                        , _dtgLine
                                                        , (t, s) => { return f => FilterHelper.FilterCust(((DocumentLinesModel)f).VatValue, t, s); }
                                                        , LR_StringFormat.Percentage)
            {
                Order = 37
            };
            _colVat.OnLostFocus += colUpdateRow;
            _dtgLine.Columns.Add(_colVat);

            // The total discount, total without VAT, unit cost, total cost, total and margin
            // columns show values computed elsewhere and are not wired to any focus handler.
            _colTotDiscount = new DataGridTextColumnCustom("TotalDiscount"
                                                    , Labels.TotalDiscount
                                                    , new DataGridLength(1, DataGridLengthUnitType.Star)
                                                    , _dtgLine
                                                    , (t, s) => { return f => FilterHelper.FilterCust(((DocumentLinesModel)f).TotalDiscount, t, s); }
                                                    , LR_StringFormat.CurrencyDateGridColumn
                                                    , true);
            _dtgLine.Columns.Add(_colTotDiscount);

            _colTotNoVat = new DataGridTextColumnCustom("TotalLineNoVat"
                                                        , Labels.TotalNoVat
                                                        , new DataGridLength(1, DataGridLengthUnitType.Star)
                                                        , _dtgLine
                                                        , (t, s) => { return f => FilterHelper.FilterCust(((DocumentLinesModel)f).TotalLineNoVat, t, s); }
                                                        , LR_StringFormat.CurrencyDateGridColumn
                                                        , true);
            _dtgLine.Columns.Add(_colTotNoVat);

            // Unit cost is bound OneWay, so edits in the grid never reach the line.
            _colUnitCost = new DataGridTextColumnCustom("UnitCost"
                                                        , Labels.UnitCostAbb
                                                        , new DataGridLength(1, DataGridLengthUnitType.Star)
                                                        , _dtgLine
                                                        , (t, s) => { return f => FilterHelper.FilterCust(((DocumentLinesModel)f).UnitCost, t, s); }
                                                        , LR_StringFormat.CurrencyDateGridColumn
                                                        , true
                                                        , BindingMode.OneWay
                                                        , UpdateSourceTrigger.PropertyChanged);
            _dtgLine.Columns.Add(_colUnitCost);

            _colTotCost = new DataGridTextColumnCustom("TotalCost"
                                                        , Labels.TotalCost
                                                        , new DataGridLength(1, DataGridLengthUnitType.Star)
                                                        , _dtgLine
                                                        , (t, s) => { return f => FilterHelper.FilterCust(((DocumentLinesModel)f).TotalCost, t, s); }
                                                        , LR_StringFormat.CurrencyDateGridColumn
                                                        , true);
            _dtgLine.Columns.Add(_colTotCost);

            _colTotVat = new DataGridTextColumnCustom("TotalLineVat"
                                                        , Labels.Total
                                                        , new DataGridLength(1, DataGridLengthUnitType.Star)
                                                        , _dtgLine
                                                        , (t, s) => { return f => FilterHelper.FilterCust(((DocumentLinesModel)f).TotalLineVat, t, s); }
                                                        , LR_StringFormat.CurrencyDateGridColumn
                                                        , true
                                                        , BindingMode.OneWay
                                                        , UpdateSourceTrigger.LostFocus);
            _dtgLine.Columns.Add(_colTotVat);

            _colMarginPerc = new DataGridTextColumnCustom("_totalMarginPerc"
                                                        , Labels.MarginPerc
                                                        , new DataGridLength(1, DataGridLengthUnitType.Star)
                                                        , _dtgLine
                                                        , (t, s) => { return f => FilterHelper.FilterCust(((DocumentLinesModel)f)._totalMarginPerc, t, s); }
                                                        , LR_StringFormat.Percentage
                                                        , true
                                                        , BindingMode.OneWay
                                                        , UpdateSourceTrigger.LostFocus);
            _dtgLine.Columns.Add(_colMarginPerc);

            // The line Confirmed and Closed flags are shown as check box columns with their own
            // filters.
            _colConfirmed = new DataGridCheckBoxColumnCustom("Confirmed"
                                                        , Labels.Confirmed
                                                        , new DataGridLength(0.8, DataGridLengthUnitType.Star)
                                                        , _dtgLine
                                                        , t => { return f => FilterHelper.FilterCust(((DocumentLinesModel)f).Confirmed, t); }
                                                        , true
                                                        , false
                                                        , _dtgLine);
            _dtgLine.Columns.Add(_colConfirmed);

            _colClosed = new DataGridCheckBoxColumnCustom("Closed"
                                                        , Labels.Closed
                                                        , new DataGridLength(0.8, DataGridLengthUnitType.Star)
                                                        , _dtgLine
                                                        , t => { return f => FilterHelper.FilterCust(((DocumentLinesModel)f).Closed, t); }
                                                        , true
                                                        , false
                                                        , _dtgLine);
            _dtgLine.Columns.Add(_colClosed);

            // The zoom button opens the item wizard through _btnGoItem_OnClick.
            _btnGoItem = new DataGridColumnButtonCustom(Labels.Zoom_Img, new DataGridLength(50, DataGridLengthUnitType.Pixel), ButtonDictionary.ButtonGvRowEnabled);
            _dtgLine.Columns.Add(_btnGoItem);
            _btnGoItem.OnClick += _btnGoItem_OnClick;

            _deleteBtn = new DataGridColumnButtonCustom(Labels.Delete_Img, new DataGridLength(50, DataGridLengthUnitType.Pixel), ButtonDictionary.ButtonGvRowEnabled);
            _dtgLine.Columns.Add(_deleteBtn);
            // The delete column's visibility is fixed once when the grid is drawn. Its click
            // handler checks Confirmed again in any case.
            if (_currModel.Confirmed)
            {
                _deleteBtn.Visibility = Visibility.Hidden;
            }
            else
            {
                _deleteBtn.Visibility = Visibility.Visible;
            }
            _deleteBtn.OnClick += (b, c) =>
            {
                // Nothing is deleted when no row is selected, when the selection is the new-row
                // placeholder, or when the document is confirmed.
                if (_dtgLine.SelectedItem != null
                    && !_currModel.Confirmed
                    && _dtgLine.SelectedItem != CollectionView.NewItemPlaceholder)
                {
                    // The selected row is dropped by building a new list for ItemsSource.
                    // updateHeader then recomputes the totals and copies that list into
                    // DocLinesModel.
                    _dtgLine.ItemsSource = _dtgLine.ItemsSource.Cast<DocumentLinesModel>().Where(t => t != _dtgLine.SelectedItem).ToList();
                    updateHeader();
                }
            };

            // Each change of selected cell reapplies the column read-only rules for the line now
            // selected.
            _dtgLine.SelectedCellsChanged += (sender, e) =>
            {
                columnsEnabledChange();
            };

            // Commit checks, new-row defaults and the F1 shortcuts are wired here.
            _dtgLine.RowEditEnding += dtgLine_RowEditEnding;
            _dtgLine.KeyDown += dtgLine_KeyDown;
            _dtgLine.InitializingNewItem += dtgLine_InitializingNewItem;

            if (_currModel != null)
            {
                // The grid gets a copy of the model's line list. Later changes reach the model
                // only through updateHeader, Validate or the load paths that rebuild both.
                _dtgLine.ItemsSource = _currModel.DocLinesModel.ToList();

                // A confirmed or closed document opens with the whole grid read-only.
                // columnsEnabledChange can loosen this later for a confirmed document that is not
                // associated.
                if (_currModel.Confirmed || _currModel.Closed)
                {
                    _dtgLine.IsReadOnly = true;
                }
            }
            //--Coloro la riga confermata
            _dtgLine.LoadingRow += (sender, e) =>
            {
                // Rows are coloured only on confirmed documents. Lines still open get one brush,
                // lines both closed and confirmed get another, and a closed but unconfirmed line
                // keeps the default.
                if (_currModel.Confirmed)
                {
                    if (e.Row.Item is DocumentLinesModel line)
                    {
                        if (line.Closed == false)
                        {
                            e.Row.Background = GlobalProperty.Instance().LineConfirmNotClose;
                        }
                        else if (line.Closed == true && line.Confirmed == true)
                        {
                            e.Row.Background = GlobalProperty.Instance().LineConfirmedAndClose;
                        }
                    }
                }
            };
        }

        //-----------------------------------------
        // METHODS
        //-----------------------------------------
        public bool Validate()
        {
            // Checks run in order and stop at the first failure, which shows its own notice and
            // returns false. Any exception is logged and also gives false.
            try
            {
                // Clears any column filter on the grid before the rows are read.
                _dtgLine.ClearFilter();
                // Header checks: a code, a date, and a warehouse and customer whose selected value
                // is present and not 0.
                if (_txtCustPackingSlipCode.Text.IsNullOrEmpties())
                {
                    new PopUp(TypePopUp.Notification, Labels.DocumentCodeNotValid).ShowEx();
                    return false;
                }
                if (_dtpDate.SelectedDate == null)
                {
                    new PopUp(TypePopUp.Notification, Labels.DocumentDateNotValid).ShowEx();
                    return false;
                }
                if (_cmbWarehouse.SelectedValue == null || _cmbWarehouse.SelectedValue.ToInt() == 0)
                {
                    new PopUp(TypePopUp.Notification, Labels.WarehouseNotValid).ShowEx();
                    return false;
                }
                if (_cmbCustomers.SelectedValue == null || _cmbCustomers.SelectedValue.ToInt() == 0)
                {
                    new PopUp(TypePopUp.Notification, Labels.CustomerNotValid).ShowEx();
                    return false;
                }
                // These writes happen before the line checks, so a document rejected because of a
                // line already carries the new user, date and grid rows.
                _currModel.UpdateBy = GlobalProperty.Instance().User;
                _currModel.UpdateDate = DateTime.Now;
                // The grid rows become the document's lines here. Save and confirm both rely on
                // this copy.
                _currModel.DocLinesModel = _dtgLine.ItemsSource.Cast<DocumentLinesModel>().ToList();
                foreach (DocumentLinesModel line in _currModel.DocLinesModel)
                {
                    // A negative quantity is rejected unless the line is a Markup.
                    if (line.Quantity < 0)
                    {
                        if (line.DocLineType != DocumentLineType.Markup)
                        {
                            new PopUp(TypePopUp.Notification, Labels.QuantityNotValid).ShowEx();
                            return false;
                        }
                    }
                    // Item and ItemRefund lines need an item code and a non-zero ItemId. The
                    // listed non-item types pass as they are.
                    switch (line.DocLineType)
                    {
                        case DocumentLineType.Item:
                        case DocumentLineType.ItemRefund:
                            if (line.ItemCode == null || line.ItemId == 0)
                            {
                                new PopUp(TypePopUp.Notification, Labels.ItemNotValid).ShowEx();
                                return false;
                            }
                            break;
                        case DocumentLineType.CommentRow:
                        case DocumentLineType.Debit:
                        case DocumentLineType.Deal:
                        case DocumentLineType.DealRefund:
                        case DocumentLineType.Credit:
                        case DocumentLineType.Markup:
                        case DocumentLineType.DiscountAmount:
                            // ok
                            break;
                        // Any type not listed, for example Service or Deposit, fails validation.
                        default:
                            new PopUp(TypePopUp.Notification, Labels.DocLineNotValid).ShowEx();
                            return false;
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                Logger.Error(ex, 1000);
                return false;
            }
        }

        /// <summary>
        /// Builds the warehouse lookup filter from the text in the combo. The null check covers
        /// calls made while the combo is still being created.
        /// </summary>
        private WarehouseFilter getFilterWarehouse()
        {
            WarehouseFilter filter = new WarehouseFilter(false, false);
            if (_cmbWarehouse != null)
            {
                filter.Warehouse = _cmbWarehouse.Text;
            }
            return filter;
        }

        /// <summary>
        /// Price group for lookups: the customer's price group, else the server's default price
        /// group, else 0. For example, a customer without a price group and a server default of 3
        /// gives 3, and with no server config loaded yet it gives 0.
        /// </summary>
        private long customerPriceGroupId()
        {
            return _currModel.Customer?.PriceGroup?.ID ?? _serverConfigModel?.DefaultPriceGroup ?? 0;
        }

        /// <summary>
        /// Same pattern as getFilterWarehouse, filtering customers by the typed text.
        /// </summary>
        private CustomersFilter getFilterCustomers()
        {
            CustomersFilter filter = new CustomersFilter("", null, false, false);
            if (_cmbCustomers != null)
            {
                filter.Customer = _cmbCustomers.Text;
            }
            return filter;
        }

        /// <summary>
        /// With a saved line selected, this edits that line's item. Otherwise it opens an empty
        /// item wizard for a new item.
        /// </summary>
        private void _btnGoItem_OnClick(object sender, RoutedEventArgs e)
        {
            if (_dtgLine.SelectedItem != null)
            {
                Wizard_Item itemWizard;
                PageWizard itemPage;
                ItemModel item;
                if (_dtgLine.SelectedItem != CollectionView.NewItemPlaceholder)
                {
                    // Only a real line with an ItemId takes the edit path. A placeholder row, or a
                    // line with no item, falls through to the new-item wizard below.
                    if (_dtgLine.SelectedItem is DocumentLinesModel line && line.ItemId != null)
                    {
                        // If the item can no longer be loaded, nothing opens and the method
                        // returns.
                        item = _service.GetItem(line.ItemId.Value, new ItemsFilter(false, false, true)).ItemModel;
                        if (item != null)
                        {
                            itemWizard = new Wizard_Item(item, item.ItemCode + " - " + item.ShortDescription, _client, _service);
                            itemPage = new PageWizard(this, itemWizard, Labels.Items, Labels.Items_Img, UtilityModules.CanSave);
                            if (itemPage.ShowDialog().Value)
                            {
                                // The edited item is saved first. Only after a successful save is
                                // the line refreshed from the item view priced for this customer's
                                // group.
                                if (itemPage.TryGetModel<ItemModel>(out item) && _service.AddOrUpdateItem(item).Result == true)
                                {
                                    var vm = _service.GetViewItem(item.ID, "", "", customerPriceGroupId());
                                    if (vm != null)
                                    {
                                        line.Description = vm.Description;
                                        line.ItemId = vm.ID;
                                        line.ItemCode = vm.ItemCode;
                                        if (vm.Price != null)
                                        {
                                            // The sell price is refreshed whenever the view has
                                            // one, even on a locked document.
                                            line._sellPrice = vm.Price.Value;
                                        }
                                        // VAT and totals are only changed while the document is
                                        // neither confirmed nor closed, so locked documents keep
                                        // their stored amounts.
                                        if (!_currModel.Confirmed && !_currModel.Closed)
                                        {
                                            if (vm.VatValue != null)
                                            {
                                                line.VatValue = vm.VatValue.Value;
                                            }
                                            updateRow();
                                        }
                                    }
                                    // Raised whether or not the item view came back, so the grid
                                    // shows any fields changed above.
                                    line.DataChanged();
                                }
                                else
                                {
                                    new PopUp(TypePopUp.Stop, Labels.AddOrUpdateError, this, TextBlockDictionary.SectionTitle).ShowEx();
                                }
                            }
                        }
                        return;
                    }
                }
                // New-item path: the item is only saved. No line is created or changed.
                itemWizard = new Wizard_Item(new ItemModel() { }, Labels.NewItem, _client, _service);
                itemPage = new PageWizard(this, itemWizard, Labels.Items, Labels.Items_Img, UtilityModules.CanSave);

                // An error is shown only when the wizard was accepted, a model was returned and
                // the save failed.
                if (itemPage.ShowDialog().Value && itemPage.TryGetModel<ItemModel>(out item) && _service.AddOrUpdateItem(item).Result != true)
                {
                    new PopUp(TypePopUp.Stop, Labels.AddOrUpdateError, this, TextBlockDictionary.SectionTitle).ShowEx();
                }
            }
        }

        /// <summary>
        /// Sets which grid columns can be edited for the selected line. Rules are checked in order
        /// and the first match returns.
        /// </summary>
        private void columnsEnabledChange()
        {
            if (_dtgLine.SelectedItem is DocumentLinesModel line)
            {
                // Closed documents are read-only. Confirmed documents are read-only too unless
                // Associated is known to be false; a null Associated counts as associated here.
                if (_currModel.Closed || (_currModel.Confirmed && _currModel.Associated.GetValueOrDefault(true)))
                {
                    _dtgLine.IsReadOnly = true;
                    return;
                }
                // Confirmed but explicitly not associated: only the base unit price stays editable
                // and no new rows can be added.
                if (_currModel.Confirmed && _currModel.Associated.HasValue && !_currModel.Associated.Value)
                {
                    _dtgLine.IsReadOnly = false;
                    _dtgLine.CanUserAddRows = false;

                    _colItemCode.IsReadOnly = true;
                    _colQuantity.IsReadOnly = true;
                    _colUnitPrice.IsReadOnly = false;
                    _colFinalPrice.IsReadOnly = true;
                    _colDiscountApplied.IsReadOnly = true;
                    _colDescription.IsReadOnly = true;
                    _colVat.IsReadOnly = true;
                    return;
                }
                // Unconfirmed documents: the editable columns depend on the line's type.
                if (!_currModel.Confirmed)
                {
                    _dtgLine.IsReadOnly = false;
                    switch (line.DocLineType)
                    {
                        // Deal lines are free text, so description, quantity, price, discount and
                        // VAT are editable. The item code column is left as the previous line made
                        // it.
                        case DocumentLineType.Deal:
                        case DocumentLineType.DealRefund:
                            _colDescription.IsReadOnly = false;
                            _colQuantity.IsReadOnly = false;
                            _colUnitPrice.IsReadOnly = false;
                            _colFinalPrice.IsReadOnly = true;
                            _colDiscountApplied.IsReadOnly = false;
                            _colVat.IsReadOnly = false;
                            break;

                        // Item-type lines take description and VAT from the item. The base price
                        // can be edited only for customers priced at cost or for administrators.
                        case DocumentLineType.Service:
                        case DocumentLineType.Item:
                        case DocumentLineType.ItemRefund:
                            _colItemCode.IsReadOnly = false;
                            _colQuantity.IsReadOnly = false;
                            _colUnitPrice.IsReadOnly = !(_currModel.Customer?.PriceAtCost ?? false) && !utenteAmministratore();
                            _colFinalPrice.IsReadOnly = true;
                            _colDiscountApplied.IsReadOnly = false;
                            _colDescription.IsReadOnly = true;
                            _colVat.IsReadOnly = true;
                            break;
                        // Markup lines can only change their description.
                        case DocumentLineType.Markup:
                            _colItemCode.IsReadOnly = true;
                            _colQuantity.IsReadOnly = true;
                            _colUnitPrice.IsReadOnly = true;
                            _colFinalPrice.IsReadOnly = true;
                            _colDiscountApplied.IsReadOnly = true;
                            _colDescription.IsReadOnly = false;
                            _colVat.IsReadOnly = true;
                            break;
                        // Any other line type makes the whole grid read-only while it is selected.
                        default:
                            _dtgLine.IsReadOnly = true;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// True only when a token with a user exists and that user's level is at least
        /// Administrator. A missing token or user gives false.
        /// </summary>
        private static bool utenteAmministratore()
        {
            TokenModel token = GlobalProperty.Instance().Token;
            return token != null && token.User?.UserLevel >= UserLevel.Administrator;
        }

        /// <summary>
        /// Applies the type picked in the combo to the current line. An empty selection resets it
        /// to Item.
        /// </summary>
        private void colCmb_OnSelectValueChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_dtgLine.CurrentItem is DocumentLinesModel line)
            {
                if (e.AddedItems.Count > 0)
                {
                    line.DocLineType = (DocumentLineType)(e.AddedItems[0] as KeyValue).Value;
                }
                else
                {
                    line.DocLineType = DocumentLineType.Item;
                }
                // Remembered so the next new row starts with the same type.
                _lastDocLineType = line.DocLineType;
                columnsEnabledChange();
            }
        }

        /// <summary>
        /// New rows take the last chosen type, and the current cell moves to column 1, the item
        /// code, so typing goes straight into the code.
        /// </summary>
        private void dtgLine_InitializingNewItem(object sender, InitializingNewItemEventArgs e)
        {
            if (e.NewItem is DocumentLinesModel line)
            {
                line.DocLineType = _lastDocLineType;
                _dtgLine.CurrentCell = new DataGridCellInfo(_dtgLine.Items[_dtgLine.Items.CurrentPosition], _dtgLine.Columns[1]);
                columnsEnabledChange();
            }
        }

        /// <summary>
        /// Resolves the text left in the item code cell. For item-type lines it tries a plain item
        /// or a code starting with "2" first, then a PLU barcode; other lines just recompute their
        /// totals.
        /// </summary>
        private void cOnLostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // Empty text does nothing, not even a recompute.
                if (sender is TextBox textBox && !textBox.Text.IsNullOrEmpties())
                {
                    string barcode = textBox.Text.Trim();
                    if (_dtgLine.CurrentItem is DocumentLinesModel line)
                    {
                        // Only item-type lines are looked up. Other types, or an empty trimmed
                        // code, fall to updateRow.
                        if (line.DocLineType.GetUDocLineTypesAtt().IsItemsType && !barcode.IsNullOrEmpties())
                        {
                            //--Cerco il prefisso che inizia con '2'
                            ItemModel im = _service.GetItemPrice(barcode.StartsWith("2") ? barcode.Left(7) : barcode, customerPriceGroupId()).ItemModel;
                            // A code starting with "2" is looked up by its first 7 characters, any
                            // other code as typed, both at this customer's price group.
                            ViewItemModel viewItem = null;
                            if (im != null)
                            {
                                viewItem = new ViewItemModel(im, _currModel._warehouseId);
                                // When the first value of the variants result is false, the line
                                // is left unchanged.
                                var variants = UtilityModules.GetItemVariants(im, _service, _client);
                                if (variants.Item1)
                                {
                                    double? qty = null;
                                    // A 13-character code starting with "2" whose characters 7 to
                                    // 11 parse as an integer sets the quantity: that integer
                                    // divided by 100 and by the item's current price, rounded to 3
                                    // decimals. For example, 01250 gives 12.50, which at a price
                                    // of 5.00 makes a quantity of 2.5.
                                    if (barcode.StartsWith("2") && barcode.Length == 13 && int.TryParse(barcode.Substring(7, 5), out int v))
                                    {
                                        qty = Math.Round((v / 100.0) / viewItem._currPrice, 3);
                                    }
                                    updateLineFromItem(line, new ViewItemModel(im, _currModel._warehouseId, variants.Item2), qty);
                                }
                            }
                            else
                            {
                                // No direct match: the code is parsed as a PLU barcode against the
                                // warehouse balances. A failed parse just recomputes the row.
                                var warehouses = _service.GetBalances(new BalancesFilter(null, null, false, true) { WithPlu = false });
                                var plu = StandardHelper.Helper.PluHelper.ParseBarcode(barcode, warehouses);
                                if (plu.Result)
                                {
                                    var models = _service.GetItemPlu(plu, customerPriceGroupId()).ItemModels;
                                    // Each model returned fills one line. The first reuses the
                                    // current line and each later one gets a new Item line.
                                    for (int i = 0; i < models.Length; ++i)
                                    {
                                        var model = models[i];
                                        if (model != null)
                                        {
                                            viewItem = new ViewItemModel(model, _currModel._warehouseId);
                                        }
                                        double? qty = null;
                                        if (model.tempPriceForBag != null)
                                        {
                                            // A bag price sets the quantity to that price divided
                                            // by the current unit price, rounded to 3 decimals,
                                            // for example 3.00 / 1.50 = 2. A price of 0 or less
                                            // gives quantity 0.
                                            qty = Math.Round(viewItem._currPrice > 0 ? model.tempPriceForBag.Value / viewItem._currPrice : 0, 3);
                                        }
                                        if (i > 0)
                                        {
                                            line = new DocumentLinesModel() { DocLineType = DocumentLineType.Item };
                                        }
                                        updateLineFromItem(line, new ViewItemModel(model, _currModel._warehouseId), qty);

                                        // Any line not yet in the model's list is appended, and
                                        // the grid is rebuilt from the model so the new lines
                                        // appear.
                                        if (!_currModel.DocLinesModel.Contains(line))
                                        {
                                            _currModel.DocLinesModel = _currModel.DocLinesModel.Concat(new DocumentLinesModel[] { line }).ToList();
                                            _dtgLine.ItemsSource = _currModel.DocLinesModel.ToList();
                                        }
                                    }
                                }
                                else
                                {
                                    updateRow();
                                }
                            }
                        }
                        else
                        {
                            updateRow();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure during lookup is logged and the cell keeps whatever the line already
                // held.
                Logger.Error(ex, 1000);
            }
        }

        /// <summary>
        /// Fills an item-type line from an item view and recomputes it. Lines of other types are
        /// left untouched. A quantity passed in overrides the default of 1.
        /// </summary>
        private void updateLineFromItem(DocumentLinesModel line, ViewItemModel viewItem, double? quantity = null)
        {
            if (line.DocLineType.GetUDocLineTypesAtt().IsItemsType)
            {
                if (viewItem != null)
                {
                    line.ItemId = viewItem.ID;
                    line.ItemCode = viewItem.ItemCode;
                    line.Description = viewItem.Description;
                    line.UM = viewItem.UM;
                    line.Description = viewItem.Description;
                    // A missing VAT or price on the view counts as 0.
                    line.VatValue = viewItem.VatValue ?? 0;
                    line.Quantity = 1.0;
                    line.TotalCost = 0;
                    line.Variant1 = viewItem.SelectedVariant?.ItemVariantLine1ID;
                    line.Variant2 = viewItem.SelectedVariant?.ItemVariantLine2ID;
                    line.BaseUnitPrice = viewItem.Price ?? 0;
                    line.UnitPrice = viewItem._currPrice;
                    // The discount text is base price minus current price, rounded to 2 decimals
                    // and formatted without trailing zeros. For example, 10.00 and 8.50 give
                    // "1.5".
                    line.DiscountApplyed = Math.Round((viewItem.Price ?? 0) - viewItem._currPrice, 2).ToString("0.##");

                    // Customers priced at cost get cost times (1 + VAT), rounded to 2 decimals, as
                    // both prices, with discount "0". For example, a cost of 10 at 0.22 VAT gives
                    // 12.20.
                    if (_currModel.Customer?.PriceAtCost ?? false)
                    {
                        if (line.ItemId != null)
                        {
                            double p = Math.Round(_service.GetItemCost(line.ItemId.Value, _currModel._warehouseId) * (1 + line.VatValue), 2);
                            line.BaseUnitPrice = p;
                            line.UnitPrice = p;
                            line.DiscountApplyed = "0";
                        }
                    }
                }
                else
                {
                    // A null view shows a notice and clears every item field. The quantity becomes
                    // 0 unless one was passed in.
                    new PopUp(TypePopUp.Notification, Labels.ItemNotValid, this).ShowEx();
                    line.ItemId = null;
                    line.ItemCode = "";
                    line.Description = null;
                    line.UnitPrice = 0;
                    line.BaseUnitPrice = 0;
                    line.DiscountApplyed = "";
                    line.Description = "";
                    line.VatValue = 0;
                    line.UM = null;
                    line.Quantity = 0.0;
                    line.TotalCost = 0;
                    line.Variant1 = null;
                    line.Variant2 = null;
                }

                if (quantity != null)
                {
                    line.Quantity = quantity.Value;
                }
                // Recomputes this line directly, so lines that are not the grid's selected row,
                // such as extra scale label lines or imported lines, also get their totals.
                updateRow(line);
                line.DataChanged();
            }
        }

        private void dtgLine_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // F1 on the discount column opens the price calculator and writes the resulting
                // discount expression, unless the calculator was not confirmed. F1 on any other
                // column opens the item search.
                if (e.Key == Key.F1)
                {
                    if (sender is DataGrid dataGrid)
                    {
                        if (dataGrid.CurrentColumn is IDataGridColumnName column)
                        {
                            e.Handled = true;
                            if (column.Name == "DiscountApplyed")
                            {
                                if (dataGrid.SelectedItem is DocumentLinesModel line)
                                {
                                    // The calculator starts from the line's base unit price. A
                                    // cancelled calculator returns null and leaves the line
                                    // unchanged.
                                    string discount = calculateUnitPrice(line.BaseUnitPrice);
                                    if (discount != null)
                                    {
                                        line.DiscountApplyed = discount;
                                        line.DataChanged();
                                        updateRow();
                                    }
                                }
                            }
                            else
                            {
                                searchAndPopulateFromItem();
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

        /// <summary>
        /// Shows the price calculator popup and builds a discount string from the fields the user
        /// filled. Percentages are joined with "+" and the value discount comes last, for example
        /// "10%+5%+2". Leading "+" signs are stripped, so a value-only discount gives "2". A popup
        /// not answered Yes returns null.
        /// </summary>
        private string calculateUnitPrice(double basePrice)
        {
            // Each call builds a new InsertValue popup and replaces the calculator fields on this
            // page with its text boxes.
            PopUp p = new PopUp(TypePopUp.InsertValue, Labels.CalculateUnitPrice, this, TextBlockDictionary.SectionTitle);
            _unitPrice = p.ControlWrapPanel.AddTextBox(Labels.UnitPrice, labelDictionary: LabelDictionary.LabelAncestralCalcolatePrice);
            // Price and value discount are reformatted as currency on leaving. The three
            // percentage boxes are reformatted as percentages. Every input refreshes the preview.
            _unitPrice.LostFocus += unitPrice_LostFocus;
            _unitPrice.TextChanged += updateDiscountPrice;

            _quantity = p.ControlWrapPanel.AddTextBox(Labels.Quantity, labelDictionary: LabelDictionary.LabelAncestralCalcolatePrice);
            _quantity.TextChanged += updateDiscountPrice;
            // Quantity starts at 1, so the preview divides the price by 1 unless the user changes
            // it.
            _quantity.Text = "1";

            _discountPerc1 = p.ControlWrapPanel.AddTextBox(Labels.Discount + " 1", labelDictionary: LabelDictionary.LabelAncestralCalcolatePrice);
            _discountPerc1.LostFocus += discount_LostFocus;
            _discountPerc1.TextChanged += updateDiscountPrice;

            _discountPerc2 = p.ControlWrapPanel.AddTextBox(Labels.Discount + " 2", labelDictionary: LabelDictionary.LabelAncestralCalcolatePrice);
            _discountPerc2.LostFocus += discount_LostFocus;
            _discountPerc2.TextChanged += updateDiscountPrice;

            _discountPerc3 = p.ControlWrapPanel.AddTextBox(Labels.Discount + " 3", labelDictionary: LabelDictionary.LabelAncestralCalcolatePrice);
            _discountPerc3.LostFocus += discount_LostFocus;
            _discountPerc3.TextChanged += updateDiscountPrice;

            _discountVal = p.ControlWrapPanel.AddTextBox(Labels.Discount + " " + Labels.Value, labelDictionary: LabelDictionary.LabelAncestralCalcolatePrice);
            _discountVal.LostFocus += unitPrice_LostFocus;
            _discountVal.TextChanged += updateDiscountPrice;

            _finalPrice = p.ControlWrapPanel.AddTextBox(Labels.PriceDiscount, labelDictionary: LabelDictionary.LabelAncestralCalcolatePrice);
            _finalPrice.IsEnabled = false;

            // Setting the text after the handlers are attached fires updateDiscountPrice, so the
            // preview is filled before the popup opens.
            _unitPrice.Text = string.Format(LR_StringFormat.Currency, basePrice);
            _unitPrice.Focus();
            _unitPrice.Select(0, _unitPrice.Text.Length);
            if (!p.ShowEx())
            {
                return null;
            }

            // Only boxes whose text parses take part. Empty or invalid boxes are skipped, leaving
            // no gap in the joined string.
            string appliedDiscount = "";
            // Percent signs are removed before parsing with currency style in the current culture,
            // so "10 %" and "10" both give "10%".
            if (double.TryParse(_discountPerc1.Text.Replace("%", "").Trim(), NumberStyles.Currency, null, out double percent))
            {
                appliedDiscount = percent.ToString() + "%";
            }
            if (double.TryParse(_discountPerc2.Text.Replace("%", "").Trim(), NumberStyles.Currency, null, out percent))
            {
                appliedDiscount += "+" + percent.ToString() + "%";
            }
            if (double.TryParse(_discountPerc3.Text.Replace("%", "").Trim(), NumberStyles.Currency, null, out percent))
            {
                appliedDiscount += "+" + percent.ToString() + "%";
            }
            // The value discount is added as a bare number after any percentages.
            if (double.TryParse(_discountVal.Text.Replace("€", "").Trim(), NumberStyles.Currency, null, out double val))
            {
                appliedDiscount += "+" + val.ToString();
            }

            // Removes the "+" left when the first percentage box was empty, so "+5%" becomes "5%".
            // If nothing parses, the result is an empty string rather than null.
            while (appliedDiscount.StartsWith("+"))
            {
                appliedDiscount = appliedDiscount.Substring(1);
            }

            return appliedDiscount;
        }

        /// <summary>
        /// Rounds a parsed amount to 2 decimals and shows it in the currency format.
        /// </summary>
        private void unitPrice_LostFocus(object sender, RoutedEventArgs e)
        {
            if (sender is TextBox tb && !string.IsNullOrEmpty(tb.Text) && double.TryParse(tb.Text, NumberStyles.Currency, null, out double parsed))
            {
                // Text that is not a number is left as typed.
                double v = Math.Round(parsed, 2);
                tb.Text = string.Format(LR_StringFormat.Currency, v);
            }
        }

        private void discount_LostFocus(object sender, RoutedEventArgs e)
        {
            // The culture's percent symbol is removed before parsing, and the value is written
            // back rounded to 2 decimals with " %". For example, "12.345" becomes "12.35 %". Text
            // that does not parse is left as typed.
            if (sender is TextBox tb && !string.IsNullOrEmpty(tb.Text) && double.TryParse(tb.Text.Replace(CultureInfo.CurrentCulture.NumberFormat.PercentSymbol, ""), NumberStyles.Any, null, out double parsed))
            {
                double v = Math.Round(parsed, 2);
                tb.Text = v.ToString() + " %";
            }
        }

        /// <summary>
        /// Live preview of the discounted unit price. The price is divided by the quantity, then
        /// each percentage that parses is applied in cascade. For
        /// example, 100 for qty 1 with 10% and 5% gives 100 × 0.9 × 0.95 = 85.50. A value discount
        /// is then subtracted per unit.
        /// </summary>
        private void updateDiscountPrice(object sender, RoutedEventArgs e)
        {
            // The preview is updated only when both the unit price and the quantity parse.
            // Otherwise the last preview stays.
            if (double.TryParse(_unitPrice.Text, NumberStyles.Currency, null, out double price) &&
                double.TryParse(_quantity.Text, out double qty))
            {
                price = price / qty;
                if (double.TryParse(_discountPerc1.Text.Replace("%", ""), out double discountPerc))
                {
                    price *= (1 - discountPerc / 100);
                }
                if (double.TryParse(_discountPerc2.Text.Replace("%", ""), out discountPerc))
                {
                    price *= (1 - discountPerc / 100);
                }
                if (double.TryParse(_discountPerc3.Text.Replace("%", ""), out discountPerc))
                {
                    price *= (1 - discountPerc / 100);
                }
                // The value discount is spread over the quantity: 20 off at quantity 4 takes 5 off
                // each unit.
                if (double.TryParse(_discountVal.Text, NumberStyles.Currency, null, out double discountVal))
                {
                    price -= (discountVal / qty);
                }
                _finalPrice.Text = string.Format(LR_StringFormat.Currency, price);
            }
        }

        /// <summary>
        /// Opens the item search for item-type lines, starting from the code already in the line
        /// and using the customer's price group and the document warehouse.
        /// </summary>
        private void searchAndPopulateFromItem()
        {
            if (_dtgLine.SelectedItem is DocumentLinesModel line && line.DocLineType.GetUDocLineTypesAtt().IsItemsType)
            {
                var attributeForm = new ClientModule.CS_ObjectProviders.Discovery.DiscoveryItem(SelectionMode.Single, _client, line.ItemCode, customerPriceGroupId(), _currModel._warehouseId);
                attributeForm.ShowEx();
                // The line is filled only when the search is confirmed.
                if (attributeForm != null && attributeForm.DialogResult.GetValueOrDefault())
                {
                    updateLineFromItem(line, attributeForm.SelectedItem);
                    // Focus is moved forward from the focused element and then again from the
                    // newly focused one, taking the cursor out of the item code cell.
                    TraversalRequest tRequest = new TraversalRequest(FocusNavigationDirection.Next);
                    UIElement keyboardFocus = Keyboard.FocusedElement as UIElement;
                    keyboardFocus?.MoveFocus(tRequest);
                    (Keyboard.FocusedElement as UIElement)?.MoveFocus(tRequest);
                }
            }
        }

        /// <summary>
        /// Lost-focus handler for the editable numeric columns. It recomputes the selected row
        /// only.
        /// </summary>
        private void colUpdateRow(object sender, RoutedEventArgs e)
        {
            updateRow();
        }

        /// <summary>
        /// Recomputes one line's totals in place. Errors are logged and the line may be left half
        /// updated.
        /// </summary>
        private void updateRow(DocumentLinesModel line)
        {
            try
            {
                // The line applies its discount text first, so UnitPrice is final before the
                // totals below use it.
                line.ApplyedDiscount();
                // Quantities are rounded to whole units unless the unit of measure is a balance
                // weight. A line with no unit keeps its decimals.
                if (line.UM.HasValue)
                {
                    if (!line.UM.Value.GetUMsAttribute().IsBalanceWeight)
                    {
                        line.Quantity = Math.Round(line.Quantity, 0);
                    }
                }
                // Quantity, unit price and VAT outside 0 to 100000 are reset to 0 instead of
                // rejected.
                if (line.Quantity < 0.0 || line.Quantity > 100000.0)
                {
                    line.Quantity = 0.0;
                }
                if (line.UnitPrice < 0.0 || line.UnitPrice > 100000.0)
                {
                    line.UnitPrice = 0.0;
                }
                if (line.VatValue < 0.0 || line.VatValue > 100000.0)
                {
                    line.VatValue = 0.0;
                }
                // Cost is read from the service for the document warehouse. Lines without an item
                // have cost 0.
                double itemCost = 0;
                if (line.ItemId != null)
                {
                    itemCost = _service.GetItemCost(line.ItemId.Value, _currModel._warehouseId);
                }
                if (line.DocLineType != DocumentLineType.Credit && line.DocLineType != DocumentLineType.DiscountAmount)
                {
                    // Unit prices include VAT. With quantity 2, unit price 12.20 and VAT 0.22, the
                    // total is 24.40 and the total without VAT is 24.40 / 1.22 = 20.000, rounded
                    // to 3 decimals.
                    line.TotalLineNoVat = Math.Round(line.Quantity * line.UnitPrice / (1.0 + line.VatValue), 3);
                    line.TotalLineVat = line.Quantity * line.UnitPrice;
                }
                else
                {
                    line.TotalLineNoVat = Math.Round(line.Quantity * line.UnitPrice / (1.0 + line.VatValue), 3);
                    line.TotalLineVat = line.Quantity * line.UnitPrice;
                }
                // Total cost is quantity times the warehouse cost.
                line.TotalCost = line.Quantity * itemCost;
                // Refund and debit lines have cost, total without VAT and total negated, so they
                // reduce the header sums.
                if (line.DocLineType == DocumentLineType.DealRefund || line.DocLineType == DocumentLineType.ItemRefund || line.DocLineType == DocumentLineType.Debit)
                {
                    line.TotalCost = -line.TotalCost;
                    line.TotalLineNoVat = -line.TotalLineNoVat;
                    line.TotalLineVat = -line.TotalLineVat;
                }
                // Raised so the grid cells show the recomputed values.
                line.DataChanged();
            }
            catch (Exception ex)
            {
                Logger.Error(ex, 1000);
            }
        }

        /// <summary>
        /// Recomputes only the grid's selected row. Nothing happens when no line is selected.
        /// </summary>
        private void updateRow()
        {
            try
            {
                if (_dtgLine.SelectedItem is DocumentLinesModel line)
                {
                    updateRow(line);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, 1000);
            }
        }

        /// <summary>
        /// Rebuilds the header totals from every grid row except comment rows, then writes the grid
        /// rows back into DocLinesModel.
        /// </summary>
        private void updateHeader()
        {
            double noVat = 0;
            double vat = 0;
            int cR = 0;
            int cQ = 0;
            Dictionary<double, double> vatAgg = new Dictionary<double, double>();
            // Gross totals are grouped by VAT rate, so VAT is taken out once per rate rather than
            // per line.
            foreach (var row in _dtgLine.ItemsSource)
            {
                if (row is DocumentLinesModel line && line.DocLineType != DocumentLineType.CommentRow)
                {
                    if (!vatAgg.ContainsKey(line.VatValue))
                    {
                        vatAgg.Add(line.VatValue, 0.0);
                    }
                    vatAgg[line.VatValue] += line.TotalLineVat;
                    ++cR;
                    // TotalItems adds each quantity converted with ToInt, while TotalRow counts
                    // the lines.
                    cQ += ((object)line.Quantity).ToInt();
                }
            }
            foreach (KeyValuePair<double, double> p in vatAgg)
            {
                // The net amount per rate is rounded to 2 decimals before summing. For example,
                // 36.60 at 0.22 gives 30.00, and 11.00 at 0.10 gives 10.00, so TotalNoVat is 40.00
                // and Total is 47.60.
                noVat += Math.Round(p.Value / (1 + p.Key), 2);
                vat += p.Value;
            }
            _currModel.TotalItems = cQ;
            _currModel.TotalRow = cR;
            _currModel.TotalNoVat = noVat;
            _currModel.Total = vat;
            // The model's list is replaced by the grid's rows, so rows added or removed in the
            // grid reach the model here.
            _currModel.DocLinesModel = _dtgLine.ItemsSource.Cast<DocumentLinesModel>().ToList();
            _currModel.DataChanged();
        }

        /// <summary>
        /// Checks a committed row before it leaves edit mode. Setting e.Cancel keeps the row in
        /// edit.
        /// </summary>
        private void dtgLine_RowEditEnding(object sender, DataGridRowEditEndingEventArgs e)
        {
            // Only commits are checked. A cancelled edit skips straight to the header refresh.
            if (e.EditAction == DataGridEditAction.Commit)
            {
                object sourceRow = e.Row.Item;
                if (sourceRow is DocumentLinesModel line)
                {
                    switch (line.DocLineType)
                    {
                        // item checks
                        case DocumentLineType.Deposit:
                        case DocumentLineType.Item:
                        case DocumentLineType.ItemRefund:
                        case DocumentLineType.Debit:
                        case DocumentLineType.Credit:
                        case DocumentLineType.DiscountAmount:
                            // Item, deposit, refund, debit, credit and discount-amount lines need
                            // a non-zero ItemId.
                            if (line.ItemId == null || line.ItemId == 0)
                            {
                                new PopUp(TypePopUp.Notification, Labels.LineNotValid, null, TextBlockDictionary.SectionTitle).ShowEx();
                                e.Cancel = true;
                                return;
                            }
                            break;

                        // free text line
                        case DocumentLineType.Deal:
                        case DocumentLineType.DealRefund:
                        case DocumentLineType.DiscountPercentage:
                        case DocumentLineType.CommentRowRoom:
                        case DocumentLineType.CommentRowTable:
                            // Free-text lines drop any item reference and need a non-zero quantity
                            // and price.
                            line.ItemId = null;
                            line.ItemCode = null;
                            if (line.Quantity == 0 || line.UnitPrice == 0)
                            {
                                new PopUp(TypePopUp.Notification, Labels.LineNotValid, null, TextBlockDictionary.SectionTitle).ShowEx();
                                e.Cancel = true;
                                return;
                            }
                            break;

                        // Markup lines drop any item reference with no further checks.
                        case DocumentLineType.Markup:
                            line.ItemId = null;
                            line.ItemCode = null;
                            break;

                        // Any other type is refused.
                        default:
                            new PopUp(TypePopUp.Notification, Labels.LineNotValid, null, TextBlockDictionary.SectionTitle).ShowEx();
                            e.Cancel = true;
                            return;
                    }

                    // The count includes the row being committed, and rows with ItemId 0 are
                    // ignored.
                    int sameItemCount = _dtgLine.ItemsSource.Cast<DocumentLinesModel>().Count(c => c != null && c.ItemId != 0 && c.ItemId == line.ItemId);
                    if (line.DocLineType.GetUDocLineTypesAtt().IsItemsType && sameItemCount > 1) // 2 only if it is currently being added
                    {
                        PopUp p = new PopUp(TypePopUp.YesNo, Labels.ItemAlreadyInsert, null, TextBlockDictionary.SectionTitle);
                        p.ShowEx();
                        // Only an explicit No cancels. Closing the question without an answer
                        // keeps the duplicate.
                        if (p.DialogResult == false)
                        {
                            e.Cancel = true;
                            return;
                        }
                    }
                    // The selected row is recomputed after the checks pass, and the header is
                    // refreshed in every case that does not return early.
                    updateRow();
                }
            }
            updateHeader();
        }

        /// <summary>
        /// Takes a new code from a numeration the user picks. Nothing happens on confirmed
        /// documents.
        /// </summary>
        private void btnTakeCodeClick(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!_currModel.Confirmed)
                {
                    // Only open numerations of DocumentNumeration's series are listed.
                    var response = _service.GetItemPrefix(new NumerationsFilter(DocumentNumeration, "", "", null, false, false) { Closed = false });
                    if (response.Result)
                    {
                        PopUp popUp = new PopUp(TypePopUp.InsertValue, Labels.ChooseNumeration);
                        var comboBox2 = popUp.ControlWrapPanel.AddStackPanel().AddComboBox(Labels.Numerations);
                        comboBox2.AddSource(response.NumerationsModels, "ID", "PrefixSuffix");
                        popUp.ShowEx();
                        // A code is taken only when the popup is accepted with a numeration
                        // selected.
                        if (popUp.DialogResult == true && comboBox2.SelectedValue != null && comboBox2.SelectedItem != null)
                        {
                            // Taking a code goes through the service. The numeration returned
                            // supplies both the code text and the ID stored on the document.
                            var responseTake = _service.TakeNewItemCode(comboBox2.SelectedItem as NumerationsModel);
                            if (responseTake.Result)
                            {
                                _currModel.DocumentCode = responseTake.NumerationsModel.GetNumerationCode();
                                _currModel.NumerationID = responseTake.NumerationsModel.ID;
                                _currModel.DataChanged();
                            }
                            else
                            {
                                new PopUp(TypePopUp.Stop, Labels.GetInfoError).ShowEx();
                            }
                        }
                    }
                    else
                    {
                        new PopUp(TypePopUp.Stop, Labels.GetInfoError).ShowEx();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, 1000);
            }
        }

        /// <summary>
        /// Validates and sends the document. The result is true when it was saved, or when the save
        /// condition below is not met.
        /// </summary>
        private bool save()
        {
            try
            {
                // A document that is both confirmed and closed skips validation and saving, and
                // true is returned.
                if (!_currModel.Confirmed || !_currModel.Closed)
                {
                    bool next = this.Validate();
                    if (next)
                    {
                        GlobalStaticMethods.MouseStateWait();
                        var resp = _service.AddOrUpdateDocument(_currModel);
                        GlobalStaticMethods.MouseStateArrow();

                        // A failed save shows the server's message when it sent a message code,
                        // otherwise a generic error.
                        if (resp?.Result != true)
                        {
                            if (resp.MessageCode != 0)
                            {
                                new PopUp(TypePopUp.Stop, MessageDictonaryManager.Instance().GetMessage(resp.MessageCode, resp.MessageParams)).ShowEx();
                            }
                            else
                            {
                                new PopUp(TypePopUp.Stop, Labels.AddOrUpdateError).ShowEx();
                            }
                            return false;
                        }
                        // The server's copy replaces the model. The header bindings and the grid
                        // must then be rebuilt from it, or they would keep editing the old
                        // instance.
                        _currModel = resp.DocumentsModel;
                        rebindHeader();
                        _dtgLine.ItemsSource = _currModel.DocLinesModel.ToList();
                        _currModel.DataChanged();
                        _currModel.IsChanged = false;
                        // Change flags are cleared on the document and each line, so closing right
                        // after a save asks nothing.
                        _currModel.DocLinesModel.ToList().ForEach(f => f.IsChanged = false);
                        // Pending autosave data is dropped once the document is stored.
                        ClearAutosave();
                    }
                    else
                    {
                        new PopUp(TypePopUp.Notification, Labels.ErrorValidation, null, TextBlockDictionary.SectionTitle).ShowEx();
                        return false;
                    }
                    new PopUp(TypePopUp.Info, Labels.SaveDone, null, TextBlockDictionary.SectionTitle).ShowEx();
                }
                return true;
            }
            catch (Exception ex)
            {
                // The cursor is reset here as well, because an exception can leave the wait cursor
                // set before the normal reset runs.
                Logger.Error(ex, 1000);
                GlobalStaticMethods.MouseStateArrow();
                return false;
            }
        }

        /// <summary>
        /// Points every header binding and the three visibility bindings at the current _currModel.
        /// It repeats the same property names and formats as DrawingHeader and CreateButton.
        /// </summary>
        private void rebindHeader()
        {
            _txtCustPackingSlipCode.AddBinding("DocumentCode", TextBox.TextProperty, _currModel);
            _dtpDate.AddBinding("Date", DatePicker.SelectedDateProperty, _currModel);
            _cmbWarehouse.AddBinding("_warehouseId", Selector.SelectedValueProperty, _currModel, BindingMode.TwoWay, null, null, UpdateSourceTrigger.LostFocus);
            _cmbCustomers.AddBinding("_custId", Selector.SelectedValueProperty, _currModel, BindingMode.TwoWay, null, null, UpdateSourceTrigger.LostFocus);
            _chkConfirmed.AddBinding("Confirmed", ToggleButton.IsCheckedProperty, _currModel);
            _chkAssociated.AddBinding("Associated", ToggleButton.IsCheckedProperty, _currModel);
            _chkClose.AddBinding("Closed", ToggleButton.IsCheckedProperty, _currModel);
            _cmbOtherLocation.AddBinding("OtherLocationID", Selector.SelectedValueProperty, _currModel);
            _txtTotalItem.AddBinding("TotalItems", TextBox.TextProperty, _currModel);
            _txtTotalRow.AddBinding("TotalRow", TextBox.TextProperty, _currModel);
            _txtTotalNoVat.AddBinding("TotalNoVat", TextBox.TextProperty, _currModel, stringFormat: LR_StringFormat.Currency);
            _txtTotalTax.AddBinding("_totalTax", TextBox.TextProperty, _currModel, stringFormat: LR_StringFormat.Currency);
            _txtTotal.AddBinding("Total", TextBox.TextProperty, _currModel, stringFormat: LR_StringFormat.Currency);
            _txtTotalCost.AddBinding("TotalCost", TextBox.TextProperty, _currModel, stringFormat: LR_StringFormat.Currency);
            _txtMargin.AddBinding("_totalMargin", TextBox.TextProperty, _currModel, stringFormat: LR_StringFormat.Currency);
            _txtMarginPerc.AddBinding("_totalMarginPerc", TextBox.TextProperty, _currModel, stringFormat: LR_StringFormat.Percentage);
            _txtInfo.AddBinding("Info", TextBox.TextProperty, _currModel);
            _btnDelete.AddBinding("Confirmed", Button.VisibilityProperty, _currModel, BindingMode.OneWay, new BindConvBoolToVisibility(true));
            _btnConfirm.AddBinding("Confirmed", Button.VisibilityProperty, _currModel, BindingMode.OneWay, new BindConvBoolToVisibility(true));
            _btnLoadFromTicket.AddBinding("Confirmed", Button.VisibilityProperty, _currModel, BindingMode.OneWay, new BindConvBoolToVisibility(true));
        }

        /// <summary>
        /// Appends the lines of a till ticket chosen by date, till and ticket number.
        /// </summary>
        private void btnLoadFromTicket_Click(object sender, RoutedEventArgs e)
        {
            PopUp p = new PopUp(TypePopUp.InsertValue, Labels.LoadFromTicket, this, TextBlockDictionary.SectionTitle);
            var dtpDate = p.ControlWrapPanel.AddDateTimePicker(Labels.FromDatetime);
            // The date is fixed to now and disabled, so only today's tickets can be picked.
            dtpDate.Value = DateTime.Now;
            dtpDate.Format = Xceed.Wpf.Toolkit.DateTimeFormat.Custom;
            dtpDate.FormatString = LR_StringFormat.YearMonthDay;
            dtpDate.IsEnabled = false;

            var cmbCash = p.ControlWrapPanel.AddComboBox(Labels.CashName);
            cmbCash.AddSource(_service.GetCashBarriers(new CashBarrierFilter(false, true))?.CashBarrierModels, "ID", "CashName");

            var cmbTicket = p.ControlWrapPanel.AddComboBox(Labels.TicketNo);
            // The ticket list is refilled whenever the till changes, narrowed to the selected
            // customer when there is one.
            cmbCash.SelectionChanged += (s, arg) =>
            {
                string[] ticket = new string[0];
                if (dtpDate.Value.HasValue && cmbCash.SelectedValue != null)
                {
                    ticket = _service.GetTicketsFromCashDatetime(dtpDate.Value.Value.Date, cmbCash.SelectedValue.ToLong(), _cmbCustomers.SelectedValue.ToLongOrNull());
                }
                cmbTicket.AddSource(ticket);
            };
            p.ShowEx();
            // Only an explicit No stops. Closing the popup without an answer goes on to the checks
            // below.
            if (p.DialogResult == false)
            {
                return;
            }
            var cash = cmbCash.SelectedItem as CashBarrierModel;

            // A missing till or ticket shows a load failure and adds nothing.
            if (!dtpDate.Value.HasValue || cash == null || cmbTicket.SelectedItem == null)
            {
                new PopUp(TypePopUp.Stop, Labels.LoadFailed, null, TextBlockDictionary.SectionTitle).ShowEx();
                return;
            }

            // The ticket number is taken from the combo's text.
            var response = _service.GetCustDocLineFromTicket(dtpDate.Value.Value.Date, cash.CashCode, cmbTicket.Text, GlobalProperty.Instance().User, false);
            if (response.Result)
            {
                // The ticket's lines are appended to the document, the grid is rebuilt from the
                // model and the totals are recomputed. When Result is false nothing changes.
                _currModel.DocLinesModel = _currModel.DocLinesModel.Concat(response.DocumentLinesModels).ToList();
                _dtgLine.ItemsSource = _currModel.DocLinesModel.ToList();
                updateHeader();
            }
        }

        /// <summary>
        /// Builds the packing slip report from the document's line list, which Validate and
        /// updateHeader refresh from the grid, and opens it.
        /// </summary>
        private void export_Click(object sender, RoutedEventArgs e)
        {
            ReportsLayout layout = ReportsLayout.CustPackingSlip;
            List<ReportDataSource> list = new List<ReportDataSource>();
            List<DocumentsReportModel> docs = new List<DocumentsReportModel>();
            List<DocumentLinesReportModel> lines = new List<DocumentLinesReportModel>();
            List<DocumentVatsReportModel> vats = new List<DocumentVatsReportModel>();
            // The VAT summary adds up line totals including VAT, grouped by rate.
            Dictionary<double, double> vatDictionary = new Dictionary<double, double>();

            docs.Add(new DocumentsReportModel(_currModel));
            foreach (var line in _currModel.DocLinesModel)
            {
                lines.Add(new DocumentLinesReportModel(line, layout));
                if (!vatDictionary.ContainsKey(line.VatValue))
                {
                    vatDictionary.Add(line.VatValue, 0.0);
                }
                vatDictionary[line.VatValue] += line.TotalLineVat;
            }
            // Rates are listed in ascending order. The tax is gross minus gross / (1 + rate). For
            // example, 36.60 at 0.22 gives a tax of 6.60 and 30.00 without VAT.
            foreach (KeyValuePair<double, double> kv in vatDictionary.OrderBy(o => o.Key))
            {
                double totalTax = kv.Value - kv.Value / (1 + kv.Key);
                vats.Add(new DocumentVatsReportModel()
                {
                    VatCode = kv.Key.ToString(LR_StringFormat.Percentage),
                    ValueNoVat = (kv.Value - totalTax).ToString(LR_StringFormat.CurrencyToString),
                    Tax = totalTax.ToString(LR_StringFormat.CurrencyToString),
                    ValueTotal = kv.Value.ToString(LR_StringFormat.CurrencyToString)
                });
            }

            if (docs == null || docs.Count == 0)
                return;

            var serverConfig = _service.GetServerConfig(new ServerConfigFilter(false, false));
            List<ReportParameter> parameters = new List<ReportParameter>();
            parameters.Add(new ReportParameter("Header", Labels.CustPackingSlipHeader));
            // An empty IBAN is shown as "--". The owner data set uses the config loaded in
            // AfterLoad, not the one fetched here.
            parameters.Add(new ReportParameter("IBAN", string.IsNullOrEmpty(serverConfig?.SocietyIBAN) ? "--" : serverConfig.SocietyIBAN));
            list.Add(new ReportDataSource(Datasets.DataSet_DocumentsReport.ToString(), docs));
            list.Add(new ReportDataSource(Datasets.DataSet_DocumentLinesReport.ToString(), lines));
            list.Add(new ReportDataSource(Datasets.DataSet_DocumentVatsReport.ToString(), vats));
            list.Add(new ReportDataSource(Datasets.DataSet_CustomerReport.ToString(), new List<CustomersReportModel>() { new CustomersReportModel(_currModel.Customer) }));
            list.Add(new ReportDataSource(Datasets.DataSet_Owner.ToString(), new List<OwnerReportModel>() { new OwnerReportModel(_serverConfigModel) }));
            // The destination data set is always added. It is empty when no other location is set.
            if (_currModel.OtherLocationID != null)
            {
                list.Add(new ReportDataSource(Datasets.DataSet_OtherLocation.ToString(), new List<OtherLocationReportModel>() { new OtherLocationReportModel(_currModel.Customer.OtherLocations.Where(w => w.ID == _currModel.OtherLocationID.Value).FirstOrDefault()) }));
            }
            else
            {
                list.Add(new ReportDataSource(Datasets.DataSet_OtherLocation.ToString(), new List<OtherLocationReportModel>() { }));
            }
            new ReportManager.ReportForm(layout, parameters, list.ToArray()).Show();
        }

        /// <summary>
        /// Deletes the document and closes the page. Confirmed or closed documents are refused.
        /// </summary>
        private void delete_Click(object sender, RoutedEventArgs e)
        {
            if (_currModel.Confirmed || _currModel.Closed)
            {
                new PopUp(TypePopUp.Notification, Labels.DocumentConfirmedOrCloseYet).ShowEx();
                return;
            }
            PopUp p = new PopUp(TypePopUp.YesNo, Labels.ConfirmDeleteDoc, this);
            p.ShowEx();
            if (p.DialogResult == false)
            {
                return;
            }
            // An unsaved document (ID 0) needs no service call. The page just closes.
            if (_currModel.ID != 0 && !_service.DeleteDocuments(new long[] { _currModel.ID }).Result)
            {
                new PopUp(TypePopUp.Stop, Labels.DeleteError).ShowEx();
                return;
            }
            Close();
        }

        private void save_Click(object sender, RoutedEventArgs e)
        {
            save();
        }

        /// <summary>
        /// Confirms the document through the service and closes the page. The confirmation is asked
        /// before anything else.
        /// </summary>
        private void btnConferm_Click(object sender, RoutedEventArgs e)
        {
            PopUp p = new PopUp(TypePopUp.YesNo, Labels.WantConfirmDocument, null, TextBlockDictionary.SectionTitle);
            p.ShowEx();
            if (p.DialogResult == false)
            {
                return;
            }
            // Validate also copies the grid rows into the model, so ConfirmDoc receives the lines
            // as edited, even if they were never saved.
            if (!_currModel.Confirmed || !_currModel.Closed)
            {
                if (Validate())
                {
                    if (!_service.ConfirmDoc(_currModel).Result)
                    {
                        new PopUp(TypePopUp.Stop, Labels.ConfirmError).ShowEx();
                        return;
                    }
                    new PopUp(TypePopUp.Info, Labels.ConfirmDone).ShowEx();
                }
                else
                {
                    new PopUp(TypePopUp.Notification, Labels.ErrorValidation, null, TextBlockDictionary.SectionTitle).ShowEx();
                    return;
                }
            }
            // The page also closes when the document is both confirmed and closed, without calling
            // the service.
            Close();
        }

        /// <summary>
        /// Closes the page, first offering to save an unconfirmed document that has changes in its
        /// header or in any line.
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            if (!_currModel.Confirmed && (_currModel.IsChanged || _currModel.DocLinesModel.Any(w => w.IsChanged)))
            {
                PopUp popUp = new PopUp(TypePopUp.YesNo, Labels.SavingBeforeClose, null, TextBlockDictionary.SectionTitle);
                popUp.ShowEx();
                // Closing the question without an answer counts as Yes. A failed save keeps the
                // page open.
                if (popUp.DialogResult.GetValueOrDefault(true))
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
        /// Context menu for the item code column, with one entry that opens the item search for the
        /// selected line.
        /// </summary>
        private IEnumerable<MenuItem> builderContextMenuItemRef()
        {
            List<MenuItem> contextMenu = new List<MenuItem>();
            MenuItem item = new MenuItem
            {
                Header = Labels.DiscoveryItems
            };
            item.Click += (sender, e) => searchAndPopulateFromItem();
            contextMenu.Add(item);
            return contextMenu;
        }

        /// <summary>
        /// Picks an import from the mobile buffer and loads its rows on a progress worker. The
        /// completion handler reports the result.
        /// </summary>
        private void btnLoadFromBuffer_Click(object sender, RoutedEventArgs e)
        {
            ClientModule.CS_ObjectProviders.Discovery.DiscoveryImportMobile attributeForm = new ClientModule.CS_ObjectProviders.Discovery.DiscoveryImportMobile(SelectionMode.Single, _client, ImportType.MobileToBuffer);
            attributeForm.ShowEx();
            if (attributeForm.SelectedItem != null)
            {
                _importDocumentModel = attributeForm.SelectedItem;
                _progressBarRole = new PopUpProgressBar(Labels.LoadFromImported, Labels.LoadDocLine_Img.ToBitmap());
                _progressBarRole.DoWork += progressBarDoWorkFromBuffer;
                _progressBarRole.RunWorkerCompleted += progressBarRole_RunWorkerCompleted;
                // The worker's DoWork and completion handlers share _importDocumentModel, _errors
                // and _bufferLoadFailed.
                _progressBarRole.StartWorker(null);
            }
            else
            {
                new PopUp(TypePopUp.Stop, Labels.OperationFailed, null, TextBlockDictionary.SectionTitle).ShowEx();
            }
        }

        /// <summary>
        /// Worker body. It turns each buffered row into a line, then merges all found lines into
        /// the document on the UI thread.
        /// </summary>
        private void progressBarDoWorkFromBuffer(object sender, DoWorkEventArgs e)
        {
            try
            {
                // Reset on each run, so an earlier failure does not affect this one.
                _bufferLoadFailed = false;
                var importModelFilter = new ImportModelFilter(ImportType.MobileToBuffer, false, true) { DocumentCode = _importDocumentModel.DocumentNumber };
                Common.Model.Imports.ImportModel[] results = _service.GetImportedBuffers(importModelFilter);
                // An empty result shows a notice, but the run goes on: no lines are added and the
                // merge below still runs.
                if (results.Length == 0)
                {
                    new PopUp(TypePopUp.Notification, Labels.OperationFailed, this, TextBlockDictionary.SectionTitle).ShowEx();
                }
                // Progress step per row, so the bar reaches 100 after the last one. For example, 4
                // rows give 25 each.
                double step = results.Length == 0 ? 100 : 100.0 / results.Length;

                MessageDictonaryManager.Instance();
                List<DocumentLinesModel> items = new List<DocumentLinesModel>();
                _errors = new List<string>();
                foreach (var bufferModel in results)
                {
                    if (bufferModel is Common.Model.Imports.ImportDocumentModel bf)
                    {
                        // Once cancellation is requested, remaining rows are skipped and e.Cancel
                        // is set, but the lines found so far are still merged.
                        if (!_progressBarRole.CancellationPending)
                        {
                            string desc = bf.Barcode + " - " + bf.Description;

                            DocumentLinesModel line = new DocumentLinesModel();
                            // A positive quantity gives an Item line, and zero or a negative
                            // quantity gives an ItemRefund line. In both cases the absolute
                            // quantity is used.
                            line.DocLineType = bf.Quantity > 0 ? DocumentLineType.Item : DocumentLineType.ItemRefund;
                            // The item is found by barcode alone, at the customer's price group.
                            ViewItemModel itemViewModel = _service.GetViewItem(null, null, bf.Barcode, customerPriceGroupId());
                            if (itemViewModel != null)
                            {
                                updateLineFromItem(line, itemViewModel, Math.Abs(bf.Quantity));
                                updateRow(line);
                                items.Add(line);
                            }
                            else
                            {
                                // Rows with an unknown barcode are collected for the error file
                                // rather than stopping the import.
                                _errors.Add(desc);
                            }
                            _progressBarRole.Inc(step, desc);
                        }
                        else
                        {
                            e.Cancel = true;
                        }
                    }
                }

                // Model and grid updates are sent to the UI thread, and the header totals are
                // rebuilt from the new rows.
                Dispatcher.Invoke(() =>
                {
                    _currModel.DocLinesModel = _currModel.DocLinesModel.Concat(items).ToList();
                    _dtgLine.ItemsSource = _currModel.DocLinesModel;
                    _currModel.DataChanged();
                    updateHeader();
                });
            }
            catch (Exception ex)
            {
                Logger.Error(ex, 1000);
                // The flag tells the completion handler to show a failure instead of the normal
                // report.
                _bufferLoadFailed = true;
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Set by the buffer worker on an exception and read by the completion handler.
        /// </summary>
        private bool _bufferLoadFailed;

        /// <summary>
        /// Reports the import result, offers to save the missing barcodes, then offers to delete
        /// the imported buffer.
        /// </summary>
        private void progressBarRole_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                // After a failure, nothing else is offered, not even deleting the buffer.
                if (_bufferLoadFailed)
                {
                    new PopUp(TypePopUp.Stop, Labels.OperationFailed, this).ShowEx();
                    return;
                }

                // Unmatched rows can be written to a text file, one entry per line.
                if (_errors.Any())
                {
                    new PopUp(TypePopUp.Notification, Labels.OperationCompletedWithErrors, this).ShowEx();
                    PopUp p = new PopUp(TypePopUp.YesNo, Labels.DoYouWantSaveErrors, this);
                    p.ShowEx();
                    if (p.DialogResult.GetValueOrDefault())
                    {
                        using (System.Windows.Forms.SaveFileDialog saveDialog = new System.Windows.Forms.SaveFileDialog())
                        {
                            saveDialog.Filter = "Text (*.txt)|*.txt; |All files (*.*)|*.*";
                            saveDialog.RestoreDirectory = false;
                            saveDialog.FileName = "Errors";
                            if (saveDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                            {
                                File.WriteAllLines(saveDialog.FileName, _errors);
                            }
                        }
                        new PopUp(TypePopUp.Info, Labels.OperationDone, this).ShowEx();
                    }
                }
                else
                {
                    new PopUp(TypePopUp.Info, Labels.OperationDone, this).ShowEx();
                }

                // The buffer is deleted by document number, whether or not some rows failed.
                if (_importDocumentModel != null)
                {
                    PopUp p = new PopUp(TypePopUp.YesNo, Labels.DoYouWantDeleteImport, this);
                    p.ShowEx();
                    if (p.DialogResult.GetValueOrDefault())
                    {
                        var importModelFilter = new ImportModelFilter(ImportType.MobileToBuffer, false, false) { DocumentCode = _importDocumentModel.DocumentNumber };
                        if (_service.DeleteImportedBuffersFromFilter(importModelFilter))
                        {
                            new PopUp(TypePopUp.Info, Labels.OperationDone, this).ShowEx();
                        }
                        else
                        {
                            new PopUp(TypePopUp.Stop, Labels.OperationFailed, this).ShowEx();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                new PopUp(TypePopUp.Stop, Labels.OperationFailed, this).ShowEx();
                Logger.Error(ex, 1000);
            }
        }

        /// <summary>
        /// Performs no work on dispose.
        /// </summary>
        protected override void OnDispose()
        {
        }

        /// <summary>
        /// Performs no work on finalize.
        /// </summary>
        protected override void OnFinalize()
        {
        }

    }
}
