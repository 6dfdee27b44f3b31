/*
 * Shows one cash-register sales document as a header/detail page. The header binds read-only
 * totals and payment splits to the DocumentsModel passed in. The detail builds tabs of grids and
 * column charts from that model's DocLinesModel, plus a few model and service lookups. The
 * constructor draws the header before the detail, and a Loaded handler then disables Save and
 * clears IsChanged. Toolbar handlers call the service to save, confirm, delete or re-send the
 * document, and export or report from the per-till grid, while row buttons open item and receipt
 * dialogs. Receipt-level lines, typed SellCashBarrierTickets, are kept apart from sale lines: most
 * grids and charts show one kind or the other.
 */
using System.Drawing;
using System.Linq;
using System.Collections.Generic;
using System;
using Common.Model;
using System.Windows.Data;
using System.Windows;
using Common.Model.Internal;
using Common.Helper;
using Common.Helper.Extention;
using Common.Enum;
using Common.MessageDictionary;
using Common.GlobalProperties;
using Common.Model.Filter;
using System.Windows.Controls;
using System.Windows.Media;
using SolteRel.Utility;
using VisualApplicationFramework;
using VisualApplicationFramework.Controls.CustomControl;
using VisualApplicationFramework.Controls.CustomControl.CustomDateColums;
using System.Windows.Controls.Primitives;
using VisualApplicationFramework.Controls;
using Common.Service.ServiceHelper;
using VisualApplicationFramework.Controls.Virtualization;
using Common.BindingConverter;
using Common.StringFormat;
using Client.ObjectProviders;
using LiveCharts;
using LiveCharts.Wpf;
using NerpLabels._Labels;

namespace Client.Modules._Documents.Wizard
{
    /// <summary>
    /// Logica di interazione per Wizard_SellCashBarrier.xaml
    /// </summary>
    public partial class Wizard_SellCashBarrier : PageAncestralHeaderDetail
    {
        /// <summary>
        /// Service proxy behind the page's data calls: warehouse lookup, item load and save,
        /// document save, confirm, delete and re-send, deletability check and ticket types. It is
        /// also handed on to the item and receipt dialogs.
        /// </summary>
        private Services.Service _service;
        //header
        #region Chk
        private CheckBox _chkConfirmed;
        private CheckBox _chkClose;
        #endregion

        #region Txt
        private TextBox _txtSellCashBarrierCode;
        private TextBox _txtInfo;
        private TextBox _txtPayCash;
        private TextBox _txtPayCoupon;
        private TextBox _txtPayPos;
        private TextBox _txtPayTickets;
        private TextBox _txtPayFidelity;
        private TextBox _txtCredits;
        private TextBox _txtTotalTicketInvoice;
        private TextBox _txtQuotation;

        private TextBox _txtTotalDiscount;

        private TextBox _txtTotal;
        private TextBox _txtTotalCost;
        private TextBox _txtTotalRevenue;


        private TextBox _txtTotalItem;
        private TextBox _txtTotalRow;
        #endregion

        #region DatePicker
        private DatePicker _dtpDate;
        #endregion

        #region ComboBox
        private ComboBox _cmbWarehouse;
        #endregion

        #region TabItem
        private TabItem _tabGeneral;
        #endregion
        //detail
        #region tab
        private TabItem _tabLine;
        private TabItem _tabTickets;

        private TabItem _tabChartsCash;
        private TabItem _tabChartsDepartment;
        private TabItem _tabChartsVats;
        private TabItem _tabChartsSellFree;
        private TabItem _tabChartsLineType;
        private TabItem _tabChartsPromo;
        private TabItem _tabChartsUsers;
        private TabItem _tabCashOperations;
        private TabItem _tabChartsTickets;
        #endregion

        /// <summary>
        /// The document on show. Header bindings, grids and charts are all built from this instance
        /// during construction, and save() later replaces it with the instance the service returns.
        /// </summary>
        private DocumentsModel _currModel;

        /// <summary>
        /// Not called in this class; it is only passed on unchanged to the item and receipt dialogs
        /// the page opens.
        /// </summary>
        private CR_ClientManagerService.ClientManagerService _client;

        /// <summary>
        /// Gives the base page the current document; after a successful save() it returns the
        /// reassigned instance rather than the one passed to the constructor.
        /// </summary>
        protected override Models CurrentModel
        {
            get
            {
                return _currModel;
            }
        }

        private DataGridCustom _dtgLine;
        private DataGridCustom _dtgTickets;
        /// <summary>
        /// Holds one DocumentsModel per till from GetPaymentsTotal; btnReports_Click reads this
        /// grid's ItemsSource as the data for both the Excel and the report-form output.
        /// </summary>
        private DataGridCustom _dtgCashes;
        private DataGridCustom _dtgUsers;
        private DataGridCustom _dtgCashOperations;
        private DataGridCustom _dtgTypeTickets;

        #region button
        private Button _btnConfirm;
        private Button _btnReports;
        /// <summary>
        /// Created only when the session token is a server client, so it stays null on other
        /// clients.
        /// </summary>
        private Button _btnReSendSell;
        #endregion

        #region DataGridColumn
        private DataGridTextColumnCustom _colItemCode;
        private DataGridTextColumnCustom _colDescription;
        private DataGridTextColumnCustom _colQuantity;
        private DataGridTextColumnCustom _colUnitPrice;
        private DataGridTextColumnCustom _colDep;
        private DataGridTextColumnCustom _colVat;
        private DataGridTextColumnCustom _colTotalCost;
        private DataGridTextColumnCustom _colTototal;
        private DataGridTextColumnCustom _colTotalMargin;
        private DataGridTextColumnCustom _colTotalMarginPerc;
        private DataGridCheckBoxColumnCustom _colConfirmed;
        private DataGridCheckBoxColumnCustom _colClosed;
        private DataGridColumnButtonCustom _btnGoItem;
        /// <summary>
        /// _btnGoTicket sits in the receipts grid and opens the selected receipt; _btnGoTicket2
        /// sits in the lines grid and opens the receipt that the selected sale line belongs to.
        /// </summary>
        private DataGridColumnButtonCustom _btnGoTicket;
        private DataGridColumnButtonCustom _btnGoTicket2;
        #endregion

        public Wizard_SellCashBarrier(string name, DocumentsModel sellDocument, string title, Bitmap logo, CR_ClientManagerService.ClientManagerService client, Services.Service service) : base(title, logo,name)
        {
            InitializeComponent();
            ClosedConfirm = false;
            // Assigned before drawing because DrawingHeader, DrawingDetail and the button setup
            // all read _currModel.
            _currModel = sellDocument;
            _client = client;
            _service = service;
            Topmost = false;
            // Header first, detail second: both bind to or query _currModel, and neither depends
            // on the other's controls.
            DrawingHeader();
            DrawingDetail();
            // Runs once the page is loaded, after all drawing and binding is done, so Save starts
            // disabled, the code box takes focus, and IsChanged is cleared last so the page opens
            // marked as unmodified whatever the drawing steps set.
            Loaded+=(object sender, RoutedEventArgs e) =>
            {
                _btnSave.IsEnabled = false;
                _txtSellCashBarrierCode.Focus();
                _currModel.IsChanged = false;
            };

        }
        #region Header e button
        /// <summary>
        /// Builds the single General tab of the header. Every control is bound to _currModel and
        /// set read-only or disabled, except Info, which stays editable; money boxes use
        /// LR_StringFormat.Currency for their display text.
        /// </summary>
        protected override void DrawingHeader()
        {
            //Tab Generale
            _tabGeneral = _tabHeader.AddTabItem(NerpLabels._Labels.Labels.General, TabItemDictionary.Tab_1);
            StackPanel sp = _tabGeneral.AddScrollView().AddStackPanel(StackPanelDictionary.Standard);
            WrapPanel wrap0 = sp.AddWrapPanel(WrapPanelDictionary.Rows);
            _txtSellCashBarrierCode = wrap0.AddTextBox(NerpLabels._Labels.Labels.DocumentCode);
            _txtSellCashBarrierCode.AddBinding("DocumentCode", TextBox.TextProperty, _currModel);
            _txtSellCashBarrierCode.IsReadOnly = true;
            _dtpDate = wrap0.AddDatePicker(NerpLabels._Labels.Labels.Date);
            _dtpDate.AddBinding("Date", DatePicker.SelectedDateProperty, _currModel);
            _dtpDate.IsEnabled = false;
            // The provider receives getFilterWarehouse as a callback, so its queries filter by the
            // warehouse box's current text rather than a fixed value.
            _cmbWarehouse = wrap0.AddVirtualComboBox(NerpLabels._Labels.Labels.Warehouse, new WarehousesProvider(_service, getFilterWarehouse), 20, "Warehouse");
            // The warehouse selection is bound through SelectedValue to the model's _warehouseId,
            // so the model holds the ID, not the list item.
            _cmbWarehouse.AddBinding("_warehouseId", Selector.SelectedValueProperty, _currModel);
            _cmbWarehouse.IsReadOnly = true;
            _txtInfo = wrap0.AddTextBox(NerpLabels._Labels.Labels.Info);
            // Info is the one editable header field, and the only binding that save() re-creates
            // after the service hands back a new model instance.
            _txtInfo.AddBinding("Info", TextBox.TextProperty, _currModel);
            _txtTotalTicketInvoice = wrap0.AddTextBox(NerpLabels._Labels.Labels.Invoice);
            _txtTotalTicketInvoice.IsReadOnly = true; ;
            _txtTotalTicketInvoice.AddBinding("TotalTicketInvoice", TextBox.TextProperty, _currModel, BindingMode.TwoWay, null, LR_StringFormat.Currency);
            WrapPanel wrap1 = sp.AddWrapPanel(WrapPanelDictionary.Rows);
            _chkConfirmed = wrap1.AddCheckBox(NerpLabels._Labels.Labels.Confirmed);
            _chkConfirmed.IsEnabled = false;
            _chkConfirmed.AddBinding("Confirmed", ToggleButton.IsCheckedProperty, _currModel);
            _chkClose = wrap1.AddCheckBox(NerpLabels._Labels.Labels.Close);
            _chkClose.IsEnabled = false;
            _chkClose.AddBinding("Closed", ToggleButton.IsCheckedProperty, _currModel);
            _txtTotalItem = wrap1.AddTextBox(NerpLabels._Labels.Labels.TotalItem);
            _txtTotalItem.IsReadOnly = true;
            _txtTotalItem.AddBinding("TotalItems", TextBox.TextProperty, _currModel);
            _txtTotalRow = wrap1.AddTextBox(NerpLabels._Labels.Labels.TotalRow);
            _txtTotalRow.IsReadOnly = true;
            _txtTotalRow.AddBinding("TotalRow", TextBox.TextProperty, _currModel);
            _txtQuotation = wrap1.AddTextBox(NerpLabels._Labels.Labels.Quotation);
            _txtQuotation.IsReadOnly = true;
            _txtQuotation.AddBinding("Quotation", TextBox.TextProperty, _currModel, BindingMode.TwoWay, null, LR_StringFormat.Currency);
            WrapPanel wrap11 = sp.AddWrapPanel(WrapPanelDictionary.Rows);
            _txtTotalDiscount = wrap11.AddTextBox(NerpLabels._Labels.Labels.TotalDiscount);
            _txtTotalDiscount.IsReadOnly = true;
            _txtTotalDiscount.AddBinding("TotalDiscount", TextBox.TextProperty, _currModel, BindingMode.TwoWay, null, LR_StringFormat.Currency);
            _txtTotal = wrap11.AddTextBox(NerpLabels._Labels.Labels.Total);
            _txtTotal.IsReadOnly = true;
            _txtTotal.AddBinding("Total", TextBox.TextProperty, _currModel, BindingMode.TwoWay, null, LR_StringFormat.Currency);
            _txtTotalCost = wrap11.AddTextBox(NerpLabels._Labels.Labels.TotalCost);
            _txtTotalCost.IsReadOnly = true;
            _txtTotalCost.AddBinding("TotalCost", TextBox.TextProperty, _currModel, BindingMode.TwoWay, null, LR_StringFormat.Currency);
            _txtTotalRevenue = wrap11.AddTextBox(NerpLabels._Labels.Labels.TotalRevenue);
            _txtTotalRevenue.IsReadOnly = true;
            // The revenue box shows the model's _totalMargin property.
            _txtTotalRevenue.AddBinding("_totalMargin", TextBox.TextProperty, _currModel, BindingMode.TwoWay, null, LR_StringFormat.Currency);
            _txtCredits = wrap11.AddTextBox(NerpLabels._Labels.Labels.Credits);
            _txtCredits.IsReadOnly = true;
            _txtCredits.AddBinding("Credits", TextBox.TextProperty, _currModel, BindingMode.TwoWay, null, LR_StringFormat.Currency);
            WrapPanel wrap12 = sp.AddWrapPanel(WrapPanelDictionary.Rows);
            _txtPayCash = wrap12.AddTextBox(NerpLabels._Labels.Labels.PaymentCash);
            _txtPayCash.IsReadOnly = true;
            // This line also creates the coupon box, right after binding the cash box.
            _txtPayCash.AddBinding("PaymentCash", TextBox.TextProperty, _currModel, BindingMode.TwoWay, null, LR_StringFormat.Currency); _txtPayCoupon = wrap12.AddTextBox(NerpLabels._Labels.Labels.PaymentCoupon);
            _txtPayCoupon.IsReadOnly = true;
            // Likewise, the POS box is created at the end of this line after the coupon binding.
            _txtPayCoupon.AddBinding("PaymentCoupon", TextBox.TextProperty, _currModel, BindingMode.TwoWay, null, LR_StringFormat.Currency); _txtPayPos = wrap12.AddTextBox(NerpLabels._Labels.Labels.PaymentPos);
            _txtPayPos.IsReadOnly = true;
            _txtPayPos.AddBinding("PaymentPos", TextBox.TextProperty, _currModel, BindingMode.TwoWay, null, LR_StringFormat.Currency);
            _txtPayTickets = wrap12.AddTextBox(NerpLabels._Labels.Labels.PaymentTicket);
            _txtPayTickets.IsReadOnly = true;
            _txtPayTickets.AddBinding("PaymentTicket", TextBox.TextProperty, _currModel, BindingMode.TwoWay, null, LR_StringFormat.Currency);
            _txtPayFidelity = wrap12.AddTextBox(NerpLabels._Labels.Labels.PaymentFidelity);
            _txtPayFidelity.IsReadOnly = true;
            _txtPayFidelity.AddBinding("PaymentFidelity", TextBox.TextProperty, _currModel, BindingMode.TwoWay, null, LR_StringFormat.Currency);

            // For a saved document, ID not 0, that is confirmed or closed, the lock-down is
            // applied again. Each control listed was already made read-only or disabled above, so
            // open and locked documents end up with the same control state.
            if ((_currModel != null) && (_currModel.ID != 0))
            {
                if (_currModel.Confirmed || _currModel.Closed)
                {
                    _txtSellCashBarrierCode.IsReadOnly = true;
                    _dtpDate.IsEnabled = false;
                    _cmbWarehouse.IsReadOnly = true;
                    _chkConfirmed.IsEnabled = false;
                    _chkClose.IsEnabled = false;
                    _txtTotalItem.IsReadOnly = true;
                    _txtTotalRow.IsReadOnly = true;
                    _txtTotalCost.IsReadOnly = true;
                    _txtTotal.IsReadOnly = true;
                    _txtTotalRevenue.IsReadOnly = true;
                    _txtTotalTicketInvoice.IsReadOnly = true;
                }
            }
            // Called once every header binding exists; what it raises or recomputes is defined on
            // the model.
            _currModel.DataChanged();
        }


        /// <summary>
        /// Fills the toolbar. The wrap panel and the _btnSave, _btnDelete, _btnReport and _btnClose
        /// fields come from the base page, since they are not declared here.
        /// </summary>
        protected override void CreateButton(WrapPanel wrapPanel)
        {
            // Asks the service whether this document may be deleted; the response object itself is
            // the source for the ResultReverse binding below.
            var resp = _service.CanDeleteDocument(_currModel.ID);
            Binding confirmed = new Binding("Confirmed") { Source = _currModel };
            Binding reverse = new Binding("ResultReverse") { Source = resp };
            // The same two bindings, the document's Confirmed flag and the response's
            // ResultReverse, drive both Save and Delete through one converter type, so the two
            // buttons show or hide together.
            List<Binding> bindings = new List<Binding>();
            bindings.Add(confirmed);
            bindings.Add(reverse);
            _btnSave = wrapPanel.AddButton(NerpLabels._Labels.Labels.Save, NerpLabels._Labels.Labels.Save_Img, ButtonDictionary.ToolBar, ImageDictionary.Toolbar, LabelDictionary.Counter);
            _btnSave.Click += save_Click;
            _btnSave.AddMultiBinding(VisibilityProperty, bindings, new MultiBindConvBoolToVisibility(true, false));
            _btnDelete = wrapPanel.AddButton(NerpLabels._Labels.Labels.Delete, NerpLabels._Labels.Labels.Delete_Img, ButtonDictionary.ToolBar, ImageDictionary.Toolbar, LabelDictionary.Counter);
            _btnDelete.Click += delete_Click;
            _btnDelete.AddMultiBinding(VisibilityProperty, bindings, new MultiBindConvBoolToVisibility(true, false));
            _btnReport = wrapPanel.AddButton(NerpLabels._Labels.Labels.Export, NerpLabels._Labels.Labels.Export_Img, ButtonDictionary.ToolBar, ImageDictionary.Toolbar, LabelDictionary.Counter);
            _btnReport.Click += export_Click;
            _btnConfirm = wrapPanel.AddButton(NerpLabels._Labels.Labels.Confirm, NerpLabels._Labels.Labels.Confirm_Img, ButtonDictionary.ToolBar, ImageDictionary.Toolbar, LabelDictionary.Counter);
            _btnConfirm.Click += btnConferm_Click;
            // Confirm's visibility follows Confirmed alone, one-way, through
            // BindConvBoolToVisibility.
            _btnConfirm.AddBinding("Confirmed", VisibilityProperty, _currModel, BindingMode.OneWay, new BindConvBoolToVisibility(true));
            _btnReports = wrapPanel.AddButton(NerpLabels._Labels.Labels.Reports, NerpLabels._Labels.Labels.Report_Img, ButtonDictionary.ToolBar, ImageDictionary.Toolbar, LabelDictionary.Counter);
            _btnReports.Click += btnReports_Click;
            // The re-send button is added only for server-client tokens, which is why
            // btnReSendSell_Click can be reached only on such clients.
            if (GlobalProperty.Instance().Token.IsServerClient)
            {
                _btnReSendSell = wrapPanel.AddButton(NerpLabels._Labels.Labels.ReSendSell, NerpLabels._Labels.Labels.ReSendSell_Img, ButtonDictionary.ToolBar, ImageDictionary.Toolbar, LabelDictionary.Counter);
                _btnReSendSell.Click += btnReSendSell_Click;
            }
            _btnClose = wrapPanel.AddButton(NerpLabels._Labels.Labels.Close, NerpLabels._Labels.Labels.Close_Img, ButtonDictionary.ToolBar, ImageDictionary.Toolbar, LabelDictionary.Counter);
            _btnClose.Click += btnClose_Click;

        }
        #endregion
        #region Detail
        /// <summary>
        /// Builds the detail tabs in order: receipts, lines, per-till totals, cash operations,
        /// users, charts by department, promo, VAT, free sales and line type, then a ticket-type
        /// grid. Grids fed through ToList or ToArray and all charts are snapshots taken here, so
        /// later changes to the lines do not reach them.
        /// </summary>
        protected override void DrawingDetail()
        {
            // Used by the line-type chart to turn enum values into display names.
            MessageDictonaryManager mdm = MessageDictonaryManager.Instance();

            _tabTickets = _tabDetail.AddTabItem(NerpLabels._Labels.Labels.Tickets, TabItemDictionary.Tab_4);
            _dtgTickets = _tabTickets.AddDataGrid(DataGridDictionary.Standard);
            // Each column gets a factory that, given the filter input, returns a row predicate
            // over the same property the column shows; this date column's factory takes a from/to
            // pair for range filtering.
            _dtgTickets.Columns.Add(new DataGridTextColumnCustom("TicketDateTime", NerpLabels._Labels.Labels.Date, new DataGridLength(0.8, DataGridLengthUnitType.Star), LR_StringFormat.Time, true, BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged,0,null,null,0,_dtgTickets,null,null,null, (t, from, to) => { return (f) => FilterHelper.FilterCust((f as DocumentLinesModel).TicketDateTime, t, from, to); }));
            _dtgTickets.Columns.Add(new DataGridTextColumnCustom("_cashName", NerpLabels._Labels.Labels.CashName, new  DataGridLength(1, DataGridLengthUnitType.Star),_dtgTickets, (t, s) => { return (f) => FilterHelper.FilterCust((f as DocumentLinesModel)._cashName, t, s); }));
            _dtgTickets.Columns.Add(new DataGridTextColumnCustom("TicketNo", NerpLabels._Labels.Labels.TicketNo, new DataGridLength(1, DataGridLengthUnitType.Star), _dtgTickets, (t, s) => { return (f) => FilterHelper.FilterCust((f as DocumentLinesModel).TicketNo, t, s); }));
            _dtgTickets.Columns.Add(new DataGridTextColumnCustom("Customer", NerpLabels._Labels.Labels.Customer, new DataGridLength(1, DataGridLengthUnitType.Star), _dtgTickets, (t, s) => { return (f) => FilterHelper.FilterCust((f as DocumentLinesModel).Customer, t, s); }));
            _dtgTickets.Columns.Add(new DataGridTextColumnCustom("TotalRowTicket", NerpLabels._Labels.Labels.Rows, new DataGridLength(0.8, DataGridLengthUnitType.Star),_dtgTickets,(t,s)=> {return (f) => FilterHelper.FilterCust((f as DocumentLinesModel).TotalRowTicket, t, s); }));
            _dtgTickets.Columns.Add(new DataGridTextColumnCustom("TotalItemTicket", NerpLabels._Labels.Labels.Items, new DataGridLength(0.8, DataGridLengthUnitType.Star),_dtgTickets,(t,s)=> {return (f) => FilterHelper.FilterCust((f as DocumentLinesModel).TotalItemTicket, t, s); }));
            _dtgTickets.Columns.Add(new DataGridTextColumnCustom("TotalDiscount", NerpLabels._Labels.Labels.TotalDiscount, new DataGridLength(0.7, DataGridLengthUnitType.Star), _dtgTickets, (t, s) => { return (f) => FilterHelper.FilterCust((f as DocumentLinesModel).TotalDiscount, t, s); }, LR_StringFormat.CurrencyDateGridColumn));
            _dtgTickets.Columns.Add(new DataGridTextColumnCustom("TotalLineVat", NerpLabels._Labels.Labels.Total, new DataGridLength(0.8, DataGridLengthUnitType.Star),_dtgTickets,(t,s)=> {return (f) => FilterHelper.FilterCust((f as DocumentLinesModel).TotalLineVat, t, s); }, LR_StringFormat.CurrencyDateGridColumn));
            _dtgTickets.Columns.Add(new DataGridTextColumnCustom("PaymentCash", Labels.PaymentCash, new DataGridLength(0.8, DataGridLengthUnitType.Star), _dtgTickets, (t, s) => { return (f) => FilterHelper.FilterCust((f as DocumentLinesModel).PaymentCash, t, s); }, LR_StringFormat.CurrencyDateGridColumn));
            _dtgTickets.Columns.Add(new DataGridTextColumnCustom("PaymentCoupon", Labels.PaymentBankCheck, new DataGridLength(0.8, DataGridLengthUnitType.Star), _dtgTickets, (t, s) => { return (f) => FilterHelper.FilterCust((f as DocumentLinesModel).PaymentCoupon, t, s); }, LR_StringFormat.CurrencyDateGridColumn));
            _dtgTickets.Columns.Add(new DataGridTextColumnCustom("PaymentFidelity", Labels.PaymentFidelity, new DataGridLength(0.8, DataGridLengthUnitType.Star), _dtgTickets, (t, s) => { return (f) => FilterHelper.FilterCust((f as DocumentLinesModel).PaymentFidelity, t, s); }, LR_StringFormat.CurrencyDateGridColumn));
            _dtgTickets.Columns.Add(new DataGridTextColumnCustom("PaymentPos", Labels.PaymentPos, new DataGridLength(0.8, DataGridLengthUnitType.Star),_dtgTickets,(t,s)=> {return (f) => FilterHelper.FilterCust((f as DocumentLinesModel).PaymentPos, t, s); }, LR_StringFormat.CurrencyDateGridColumn));
            _dtgTickets.Columns.Add(new DataGridTextColumnCustom("PaymentTicket", Labels.PaymentTicket, new DataGridLength(0.8, DataGridLengthUnitType.Star), _dtgTickets, (t, s) => { return (f) => FilterHelper.FilterCust((f as DocumentLinesModel).PaymentTicket, t, s); }, LR_StringFormat.CurrencyDateGridColumn));
            _dtgTickets.Columns.Add(new DataGridTextColumnCustom("Credits", NerpLabels._Labels.Labels.Credits, new DataGridLength(0.8, DataGridLengthUnitType.Star),_dtgTickets,(t,s)=> {return (f) => FilterHelper.FilterCust((f as DocumentLinesModel).Credits, t, s); }, LR_StringFormat.CurrencyDateGridColumn));
            _dtgTickets.Columns.Add(new DataGridTextColumnCustom("Quotation", NerpLabels._Labels.Labels.Quotation, new DataGridLength(0.8, DataGridLengthUnitType.Star),_dtgTickets,(t,s)=> {return (f) => FilterHelper.FilterCust((f as DocumentLinesModel).Quotation, t, s); }, LR_StringFormat.CurrencyDateGridColumn));
            _dtgTickets.Columns.Add(new DataGridCheckBoxColumnCustom("Confirmed", NerpLabels._Labels.Labels.Confirmed, new DataGridLength(0.6, DataGridLengthUnitType.Star), _dtgTickets, (t) => { return (f) => FilterHelper.FilterCust((f as DocumentLinesModel).Confirmed, t); }, true, false, _dtgTickets));
            _dtgTickets.Columns.Add(new DataGridCheckBoxColumnCustom("Closed", NerpLabels._Labels.Labels.Closed, new DataGridLength(0.9, DataGridLengthUnitType.Star), _dtgTickets, (t) => { return (f) => FilterHelper.FilterCust((f as DocumentLinesModel).Closed, t); }, true, false, _dtgTickets));
            _btnGoTicket = new DataGridColumnButtonCustom(NerpLabels._Labels.Labels.TicketsDiscovery_Img, new DataGridLength(50), ButtonDictionary.DataGridWarning);
            _dtgTickets.Columns.Add(_btnGoTicket);
            _btnGoTicket.OnClick += new DataGridColumnButtonCustom.OnClickEvent(btnGoTicket_OnClick);
            if (_currModel != null)
            {
                // When receipt-level lines exist, the grid shows a copy of each one. Otherwise
                // receipts are rebuilt by grouping every line by till and ticket number.
                if (_currModel.DocLinesModel.Where(w => w.DocLineType == DocumentLineType.SellCashBarrierTickets).Any())
                {
                    // Copies keep the source ID, which btnGoTicket_OnClick matches against sale
                    // lines' DocLineTicketId, and get DocumentId from the page's document; rows
                    // are ordered by ticket number, then till.
                    _dtgTickets.ItemsSource = (from s in _currModel.DocLinesModel.Where(w => w.DocLineType == DocumentLineType.SellCashBarrierTickets)
                                               select new Common.Model.DocumentLinesModel()
                                               {
                                                   ID=s.ID,
                                                   DocLineType= DocumentLineType.SellCashBarrierTickets,
                                                   TicketDateTime = s.TicketDateTime,
                                                   CashBarrier = s.CashBarrier,
                                                   CashBarrierId = s.CashBarrierId,
                                                   Closed = s.Closed,
                                                   Confirmed = s.Confirmed,
                                                   DocumentId = _currModel.ID,
                                                   TicketNo = s.TicketNo,
                                                   TotalCost = s.TotalCost,
                                                   TotalDiscount = s.TotalDiscount,
                                                   TotalLineNoVat = s.TotalLineNoVat,
                                                   TotalLineVat = s.TotalLineVat,
                                                   PaymentCoupon = s.PaymentCoupon,
                                                   PaymentCash = s.PaymentCash,
                                                   PaymentFidelity = s.PaymentFidelity,
                                                   PaymentPos = s.PaymentPos,
                                                   PaymentTicket = s.PaymentTicket,
                                                   Credits = s.Credits,
                                                   Quotation = s.Quotation,
                                                   TotalItemTicket = s.TotalItemTicket,
                                                   TotalRowTicket = s.TotalRowTicket,
                                                   CreatedBy = s.CreatedBy,
                                                   Customer = s.Customer,
                                                   CustomerID = s.CustomerID
                                               }).OrderBy(t => t.TicketNo).ThenBy(o => o.CashBarrierId).ToList();
                }
                else
                {
                    // Fallback: one row per CashBarrierId and TicketNo pair. For example two lines
                    // of the same till and ticket with TotalLineVat 4.50 and 2.00 become one row
                    // with 6.50; Closed and Confirmed are true only when every line in the group
                    // has them.
                    _dtgTickets.ItemsSource = (from g in _currModel.DocLinesModel
                     group g by new { g.CashBarrierId, g.TicketNo }
                    into s
                     select new Common.Model.DocumentLinesModel()
                     {
                         // The date comes from the group's first line. These rows set neither ID
                         // nor DocLineType, the two fields btnGoTicket_OnClick checks before
                         // opening a receipt.
                         TicketDateTime = s.FirstOrDefault().TicketDateTime,
                         CashBarrier = s.FirstOrDefault(f => f.CashBarrierId == s.Key.CashBarrierId).CashBarrier,
                         CashBarrierId = s.Key.CashBarrierId,
                         Closed = s.All(a => a.Closed == true),
                         Confirmed = s.All(a => a.Confirmed == true),
                         DocumentId = _currModel.ID,
                         TicketNo = s.Key.TicketNo,
                         TotalCost = s.Sum(ss => ss.TotalCost),
                         TotalDiscount = s.Sum(ss => ss.TotalDiscount),
                         TotalLineNoVat = s.Sum(ss => ss.TotalLineNoVat),
                         TotalLineVat = s.Sum(ss => ss.TotalLineVat)
                     }).OrderBy(t => t.TicketNo).ThenBy(o => o.CashBarrierId).ToList();
                }
            }
            // The receipts grid is display-only; so is the lines grid below.
            _dtgTickets.IsReadOnly = true;
            _tabLine = _tabDetail.AddTabItem(NerpLabels._Labels.Labels.Line, TabItemDictionary.Tab_4);
            _dtgLine = _tabLine.AddDataGrid(DataGridDictionary.Standard);
            // Type choices are limited to the line types EnumHelper allows for this document's
            // type.
            var lst = CiD.GetSourceEnum<DocumentLineType>(EnumHelper.GetDocLineTypeFromDocType(_currModel.DocumentType));
            // Filtering on this column compares the line type as its integer value.
            DataGridComboBoxColumnCustom dgColDocLineType = new DataGridComboBoxColumnCustom("DocLineType", NerpLabels._Labels.Labels.Type, lst, "Display", "Value", new DataGridLength(70), false, new BindConvKeyValueCmb(typeof(DocumentLineType)), BindingMode.TwoWay, 0, UpdateSourceTrigger.PropertyChanged, _dtgLine, (t, s) => { return (f) => FilterHelper.FilterCust((f as DocumentLinesModel).DocLineType.ToInt(), t, s); }, typeof(DocumentLineType));
            _dtgLine.Columns.Add(dgColDocLineType);
            _dtgLine.Columns.Add(new DataGridTextColumnCustom("TicketDateTime", NerpLabels._Labels.Labels.Date, new DataGridLength(1.6, DataGridLengthUnitType.Star), LR_StringFormat.Time, true, BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged, 0, null, null, 0, _dtgLine, null,null,null,(t,from,to)=> { return (f) => FilterHelper.FilterCust((f as DocumentLinesModel).TicketDateTime,t, from,to); }));
            _dtgLine.Columns.Add(new DataGridTextColumnCustom("_cashName", NerpLabels._Labels.Labels.CashName, new DataGridLength(2.5, DataGridLengthUnitType.Star), _dtgLine, (t, s) => { return (f) => FilterHelper.FilterCust((f as DocumentLinesModel)._cashName, t, s); }));
            _dtgLine.Columns.Add(new DataGridTextColumnCustom("TicketNo", NerpLabels._Labels.Labels.TicketNo, new DataGridLength(2.5,DataGridLengthUnitType.Star), _dtgLine, (t, s) => { return (f) => FilterHelper.FilterCust((f as DocumentLinesModel).TicketNo, t, s); }));
            _colItemCode = new DataGridTextColumnCustom("ItemCode", NerpLabels._Labels.Labels.ItemCode, new DataGridLength(2, DataGridLengthUnitType.Star), _dtgLine, (t, s) => { return (f) => FilterHelper.FilterCust((f as DocumentLinesModel).ItemCode, t, s); });
            _dtgLine.Columns.Add(_colItemCode);
            _colDescription = new DataGridTextColumnCustom("Description", NerpLabels._Labels.Labels.Description, new DataGridLength(4, DataGridLengthUnitType.Star), _dtgLine, (t, s) => { return (f) => FilterHelper.FilterCust((f as DocumentLinesModel).Description, t, s); });
            _dtgLine.Columns.Add(_colDescription);
            _colQuantity = new DataGridTextColumnCustom("Quantity", NerpLabels._Labels.Labels.Quantity, new DataGridLength(1.5, DataGridLengthUnitType.Star), _dtgLine, (t, s) => { return (f) => FilterHelper.FilterCust((f as DocumentLinesModel).Quantity, t, s); });           
            _dtgLine.Columns.Add(_colQuantity);
            _colUnitPrice = new DataGridTextColumnCustom("UnitPrice", NerpLabels._Labels.Labels.UnitPrice, new DataGridLength(2, DataGridLengthUnitType.Star), _dtgLine, (t, s) => { return (f) => FilterHelper.FilterCust((f as DocumentLinesModel).UnitPrice, t, s); }, LR_StringFormat.CurrencyDateGridColumn);
            _dtgLine.Columns.Add(_colUnitPrice);
            _colDep = new DataGridTextColumnCustom("ItemDepartment", Labels.Department, new DataGridLength(2, DataGridLengthUnitType.Star), _dtgLine, (t, s) => { return (f) => FilterHelper.FilterCust((f as DocumentLinesModel).ItemDepartment, t, s); }, LR_StringFormat.CurrencyDateGridColumn);
            _dtgLine.Columns.Add(_colDep);            
            _dtgLine.Columns.Add(new DataGridTextColumnCustom("TotalDiscount", NerpLabels._Labels.Labels.TotalDiscount, new DataGridLength(1.8, DataGridLengthUnitType.Star), _dtgLine, (t, s) => { return (f) => FilterHelper.FilterCust((f as DocumentLinesModel).TotalDiscount, t, s); }, LR_StringFormat.CurrencyDateGridColumn));
            _colTototal = new DataGridTextColumnCustom("TotalLineVat", NerpLabels._Labels.Labels.Total, new DataGridLength(2, DataGridLengthUnitType.Star), _dtgLine, (t, s) => { return (f) => FilterHelper.FilterCust((f as DocumentLinesModel).TotalLineVat, t, s); }, LR_StringFormat.CurrencyDateGridColumn);
            _dtgLine.Columns.Add(_colTototal);
            _colTotalCost= new DataGridTextColumnCustom("TotalCost", NerpLabels._Labels.Labels.TotalCost, new DataGridLength(2, DataGridLengthUnitType.Star), _dtgLine, (t, s) => { return (f) => FilterHelper.FilterCust((f as DocumentLinesModel).TotalCost, t, s); }, LR_StringFormat.CurrencyDateGridColumn);
            _dtgLine.Columns.Add(_colTotalCost);
            // Margin and margin-percentage columns are bound one-way, so the grid never writes
            // them back to the line.
            _colTotalMargin = new DataGridTextColumnCustom("_totalMargin", Labels.TotalMargin, new DataGridLength(2, DataGridLengthUnitType.Star), _dtgLine, (t, s) => { return (f) => FilterHelper.FilterCust((f as DocumentLinesModel)._totalMargin, t, s); }, LR_StringFormat.CurrencyDateGridColumn, true, BindingMode.OneWay);
            _dtgLine.Columns.Add(_colTotalMargin);
            _colTotalMarginPerc = new DataGridTextColumnCustom("_totalMarginPerc", Labels.TotalMarginPerc, new DataGridLength(2, DataGridLengthUnitType.Star), _dtgLine, (t, s) => { return (f) => FilterHelper.FilterCust((f as DocumentLinesModel)._totalMarginPerc, t, s); }, LR_StringFormat.Percentage, true, BindingMode.OneWay);
            _dtgLine.Columns.Add(_colTotalMarginPerc);
            _colConfirmed = new DataGridCheckBoxColumnCustom("Confirmed", NerpLabels._Labels.Labels.Confirmed, new DataGridLength(2.4, DataGridLengthUnitType.Star), _dtgLine, (t) => { return (f) => FilterHelper.FilterCust((f as DocumentLinesModel).Confirmed, t); }, true, false, _dtgLine);
            _dtgLine.Columns.Add(_colConfirmed);
            _colClosed = new DataGridCheckBoxColumnCustom("Closed", NerpLabels._Labels.Labels.Closed, new DataGridLength(1.7, DataGridLengthUnitType.Star), _dtgLine, (t) => { return (f) => FilterHelper.FilterCust((f as DocumentLinesModel).Closed, t); }, true, false, _dtgLine);
            _dtgLine.Columns.Add(_colClosed);
            _btnGoItem = new DataGridColumnButtonCustom(NerpLabels._Labels.Labels.Zoom_Img, new DataGridLength(50), ButtonDictionary.DataGridWarning);
            _dtgLine.Columns.Add(_btnGoItem);
            _btnGoItem.OnClick += new DataGridColumnButtonCustom.OnClickEvent(btnGoItem_OnClick);
            _btnGoTicket2 = new DataGridColumnButtonCustom(NerpLabels._Labels.Labels.TicketsDiscovery_Img, new DataGridLength(50), ButtonDictionary.DataGridWarning);
            _dtgLine.Columns.Add(_btnGoTicket2);
            _btnGoTicket2.OnClick += new DataGridColumnButtonCustom.OnClickEvent(btnGoTicket2_OnClick);
            if (_currModel != null)
            {
                // The lines grid lists every line except receipt-level ones, as a list snapshot of
                // the current lines.
                _dtgLine.ItemsSource = _currModel.DocLinesModel.Where(w => w.DocLineType != DocumentLineType.SellCashBarrierTickets).ToList();
            }
            _dtgLine.IsReadOnly = true;
            var gp = GlobalProperty.Instance();
            // Colours rows as they load: a line not closed gets LineConfirmNotClose, a line both
            // closed and confirmed gets LineConfirmedAndClose, and a closed but unconfirmed line
            // keeps whatever background the row already has.
            _dtgLine.LoadingRow += (object sender, DataGridRowEventArgs e) =>
            {
                DocumentLinesModel l = e.Row.Item as DocumentLinesModel;
                if (l != null)
                {
                    if (!l.Closed)
                    {
                        e.Row.Background = (System.Windows.Media.Brush)gp.LineConfirmNotClose;
                    }
                    else if (l.Closed && l.Confirmed)
                    {
                        e.Row.Background = (System.Windows.Media.Brush)GlobalProperty.Instance().LineConfirmedAndClose;
                    }
                }
            };
            _tabChartsCash = _tabDetail.AddTabItem(NerpLabels._Labels.Labels.CashBarrier, TabItemDictionary.Tab_4);
            _dtgCashes = _tabChartsCash.AddDataGrid(DataGridDictionary.Standard);
            // Rows here are DocumentsModel objects, one per till; their DocumentCode is shown
            // under the cash-name heading.
            _dtgCashes.Columns.Add(new DataGridTextColumnCustom("DocumentCode", NerpLabels._Labels.Labels.CashName, new DataGridLength(2, DataGridLengthUnitType.Star), _dtgCashes, (t, s) => { return (f) => FilterHelper.FilterCust((f as DocumentsModel).DocumentCode, t, s); }));
            _dtgCashes.Columns.Add(new DataGridTextColumnCustom("AvgTicket", NerpLabels._Labels.Labels.AvgTicket, new DataGridLength(2, DataGridLengthUnitType.Star), _dtgCashes, (t, s) => { return (f) => FilterHelper.FilterCust((f as DocumentsModel).AvgTicket, t, s); }, LR_StringFormat.CurrencyDateGridColumn));
            _dtgCashes.Columns.Add(new DataGridTextColumnCustom("PaymentCash", NerpLabels._Labels.Labels.PaymentCash, new DataGridLength(2, DataGridLengthUnitType.Star), _dtgCashes, (t, s) => { return (f) => FilterHelper.FilterCust((f as DocumentsModel).PaymentCash, t, s); }, LR_StringFormat.CurrencyDateGridColumn));
            _dtgCashes.Columns.Add(new DataGridTextColumnCustom("PaymentPos", NerpLabels._Labels.Labels.PaymentPos, new DataGridLength(2, DataGridLengthUnitType.Star), _dtgCashes, (t, s) => { return (f) => FilterHelper.FilterCust((f as DocumentsModel).PaymentPos, t, s); }, LR_StringFormat.CurrencyDateGridColumn));
            _dtgCashes.Columns.Add(new DataGridTextColumnCustom("PaymentTicket", NerpLabels._Labels.Labels.PaymentTicket, new DataGridLength(2, DataGridLengthUnitType.Star), _dtgCashes, (t, s) => { return (f) => FilterHelper.FilterCust((f as DocumentsModel).PaymentTicket, t, s); }, LR_StringFormat.CurrencyDateGridColumn));
            _dtgCashes.Columns.Add(new DataGridTextColumnCustom("PaymentFidelity", NerpLabels._Labels.Labels.PaymentFidelity, new DataGridLength(2, DataGridLengthUnitType.Star), _dtgCashes, (t, s) => { return (f) => FilterHelper.FilterCust((f as DocumentsModel).PaymentFidelity, t, s); }, LR_StringFormat.CurrencyDateGridColumn));
            _dtgCashes.Columns.Add(new DataGridTextColumnCustom("PaymentCoupon", NerpLabels._Labels.Labels.PaymentCoupon, new DataGridLength(2, DataGridLengthUnitType.Star), _dtgCashes, (t, s) => { return (f) => FilterHelper.FilterCust((f as DocumentsModel).PaymentCoupon, t, s); }, LR_StringFormat.CurrencyDateGridColumn));
            _dtgCashes.Columns.Add(new DataGridTextColumnCustom("Credits", NerpLabels._Labels.Labels.Credits, new DataGridLength(2, DataGridLengthUnitType.Star), _dtgCashes, (t, s) => { return (f) => FilterHelper.FilterCust((f as DocumentsModel).Credits, t, s); }, LR_StringFormat.CurrencyDateGridColumn));
            _dtgCashes.Columns.Add(new DataGridTextColumnCustom("TotalTicketInvoice", NerpLabels._Labels.Labels.Invoice, new DataGridLength(2, DataGridLengthUnitType.Star), _dtgCashes, (t, s) => { return (f) => FilterHelper.FilterCust((f as DocumentsModel).TotalTicketInvoice, t, s); }, LR_StringFormat.CurrencyDateGridColumn));
            _dtgCashes.Columns.Add(new DataGridTextColumnCustom("Total", NerpLabels._Labels.Labels.Total, new DataGridLength(2, DataGridLengthUnitType.Star), _dtgCashes, (t, s) => { return (f) => FilterHelper.FilterCust((f as DocumentsModel).Total, t, s); }, LR_StringFormat.CurrencyDateGridColumn));
            _currModel.GetPaymentsTotal();
            // Per-till payment totals from the model. The list bound here is the one
            // btnReports_Click later casts back to DocumentsModel for its reports.
            _dtgCashes.ItemsSource = _currModel.GetPaymentsTotal();
            _tabCashOperations = _tabDetail.AddTabItem(NerpLabels._Labels.Labels.CashOperations, TabItemDictionary.Tab_4);
            _dtgCashOperations = _tabCashOperations.AddDataGrid(DataGridDictionary.Standard);
            // The date and operation-type columns are built without a filter factory; the
            // remaining columns each filter on the property they show.
            _dtgCashOperations.Columns.Add(new DataGridTextColumnCustom("CreationDate", NerpLabels._Labels.Labels.Date, new DataGridLength(1, DataGridLengthUnitType.Star), LR_StringFormat.Time, true, BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged,0,null,null,0));
            // Operation types come from the CashOperationType enum, shown through
            // BindConvKeyValueCmb so stored values display as names.
            var lst2 = CiD.GetSourceEnum(typeof(StandardHelper.Enum.CashOperationType));
            DataGridComboBoxColumnCustom combo = new DataGridComboBoxColumnCustom("OperationType", NerpLabels._Labels.Labels.Type, lst2, "Display", "Value", new DataGridLength(100, DataGridLengthUnitType.Pixel), true, new BindConvKeyValueCmb(typeof(StandardHelper.Enum.CashOperationType)), BindingMode.TwoWay, 0, UpdateSourceTrigger.PropertyChanged);
            _dtgCashOperations.Columns.Add(combo);
            _dtgCashOperations.Columns.Add(new DataGridTextColumnCustom("Operator", NerpLabels._Labels.Labels.User, new DataGridLength(2, DataGridLengthUnitType.Star), _dtgCashOperations, (t, s) => { return (f) => FilterHelper.FilterCust((f as StandardHelper.Models.CashOperationModel).Operator, t, s); }));
            _dtgCashOperations.Columns.Add(new DataGridTextColumnCustom("CashName", NerpLabels._Labels.Labels.CashName, new DataGridLength(2, DataGridLengthUnitType.Star), _dtgCashOperations, (t, s) => { return (f) => FilterHelper.FilterCust((f as StandardHelper.Models.CashOperationModel).CashName, t, s); }, "", true, BindingMode.OneWay));
            _dtgCashOperations.Columns.Add(new DataGridTextColumnCustom("CashVariation", Labels.Cash, new DataGridLength(2, DataGridLengthUnitType.Star), _dtgCashOperations, (t, s) => { return (f) => FilterHelper.FilterCust((f as StandardHelper.Models.CashOperationModel).CashVariation, t, s); }, LR_StringFormat.CurrencyDateGridColumn));
            _dtgCashOperations.Columns.Add(new DataGridTextColumnCustom("PosVariation", Labels.PaymentElettronic, new DataGridLength(2, DataGridLengthUnitType.Star), _dtgCashOperations, (t, s) => { return (f) => FilterHelper.FilterCust((f as StandardHelper.Models.CashOperationModel).PosVariation, t, s); }, LR_StringFormat.CurrencyDateGridColumn));
            _dtgCashOperations.Columns.Add(new DataGridTextColumnCustom("TicketVariation", NerpLabels._Labels.Labels.Ticket, new DataGridLength(2, DataGridLengthUnitType.Star), _dtgCashOperations, (t, s) => { return (f) => FilterHelper.FilterCust((f as StandardHelper.Models.CashOperationModel).TicketVariation, t, s); }, LR_StringFormat.CurrencyDateGridColumn));
            _dtgCashOperations.Columns.Add(new DataGridTextColumnCustom("CouponVariation", NerpLabels._Labels.Labels.Coupon, new DataGridLength(2, DataGridLengthUnitType.Star), _dtgCashOperations, (t, s) => { return (f) => FilterHelper.FilterCust((f as StandardHelper.Models.CashOperationModel).CouponVariation, t, s); }, LR_StringFormat.CurrencyDateGridColumn));
            _dtgCashOperations.Columns.Add(new DataGridTextColumnCustom("FidelityVariation", NerpLabels._Labels.Labels.Fidelity, new DataGridLength(2, DataGridLengthUnitType.Star), _dtgCashOperations, (t, s) => { return (f) => FilterHelper.FilterCust((f as StandardHelper.Models.CashOperationModel).FidelityVariation, t, s); }, LR_StringFormat.CurrencyDateGridColumn));
            _dtgCashOperations.Columns.Add(new DataGridTextColumnCustom("CreditVariation", NerpLabels._Labels.Labels.Credits, new DataGridLength(2, DataGridLengthUnitType.Star), _dtgCashOperations, (t, s) => { return (f) => FilterHelper.FilterCust((f as StandardHelper.Models.CashOperationModel).CreditVariation, t, s); }, LR_StringFormat.CurrencyDateGridColumn));
            _dtgCashOperations.Columns.Add(new DataGridTextColumnCustom("TotalVariation", NerpLabels._Labels.Labels.Total, new DataGridLength(2, DataGridLengthUnitType.Star), _dtgCashOperations, (t, s) => { return (f) => FilterHelper.FilterCust((f as StandardHelper.Models.CashOperationModel).TotalVariation, t, s); }, LR_StringFormat.CurrencyDateGridColumn));
            _dtgCashOperations.Columns.Add(new DataGridTextColumnCustom("AdditionalInfo", NerpLabels._Labels.Labels.Info, new DataGridLength(4, DataGridLengthUnitType.Star),_dtgCashOperations,(t,s)=> { return (f) => FilterHelper.FilterCust((f as StandardHelper.Models.CashOperationModel).AdditionalInfo, t, s); }, LR_StringFormat.CurrencyDateGridColumn));
            // Bound straight to the model's CashOperationModels collection rather than to a copied
            // list.
            _dtgCashOperations.ItemsSource = _currModel.CashOperationModels;
            _tabChartsUsers = _tabDetail.AddTabItem(NerpLabels._Labels.Labels.Users, TabItemDictionary.Tab_4);
            _dtgUsers = _tabChartsUsers.AddDataGrid(DataGridDictionary.Standard);
            // Rows come from GetUsersTotal as DocumentsModel objects; DocumentCode again appears
            // under the cash-name heading.
            _dtgUsers.Columns.Add(new DataGridTextColumnCustom("DocumentCode", NerpLabels._Labels.Labels.CashName, new DataGridLength(2, DataGridLengthUnitType.Star),_dtgUsers,(t,s)=> { return (f) => FilterHelper.FilterCust((f as DocumentsModel).DocumentCode, t, s); }));
            // This line adds five columns: cash, POS, ticket, fidelity and coupon payments.
            _dtgUsers.Columns.Add(new DataGridTextColumnCustom("PaymentCash", NerpLabels._Labels.Labels.PaymentCash, new DataGridLength(2, DataGridLengthUnitType.Star),_dtgUsers,(t,s)=> { return (f) => FilterHelper.FilterCust((f as DocumentsModel).PaymentCash, t, s); }, LR_StringFormat.CurrencyDateGridColumn));            _dtgUsers.Columns.Add(new DataGridTextColumnCustom("PaymentPos", Labels.PaymentPos, new DataGridLength(2, DataGridLengthUnitType.Star), _dtgUsers, (t, s) => { return (f) => FilterHelper.FilterCust((f as DocumentsModel).PaymentPos, t, s); }, LR_StringFormat.CurrencyDateGridColumn));            _dtgUsers.Columns.Add(new DataGridTextColumnCustom("PaymentTicket", NerpLabels._Labels.Labels.PaymentTicket, new DataGridLength(2, DataGridLengthUnitType.Star), _dtgUsers, (t, s) => { return (f) => FilterHelper.FilterCust((f as DocumentsModel).PaymentTicket, t, s); }, LR_StringFormat.CurrencyDateGridColumn));            _dtgUsers.Columns.Add(new DataGridTextColumnCustom("PaymentFidelity", Labels.PaymentFidelity, new DataGridLength(2, DataGridLengthUnitType.Star), _dtgUsers, (t, s) => { return (f) => FilterHelper.FilterCust((f as DocumentsModel).PaymentFidelity, t, s); }, LR_StringFormat.CurrencyDateGridColumn));            _dtgUsers.Columns.Add(new DataGridTextColumnCustom("PaymentCoupon", NerpLabels._Labels.Labels.PaymentCoupon, new DataGridLength(2, DataGridLengthUnitType.Star), _dtgUsers, (t, s) => { return (f) => FilterHelper.FilterCust((f as DocumentsModel).PaymentCoupon, t, s); }, LR_StringFormat.CurrencyDateGridColumn));
            // This line adds two columns: credits and invoice total.
            _dtgUsers.Columns.Add(new DataGridTextColumnCustom("Credits", NerpLabels._Labels.Labels.Credits, new DataGridLength(2, DataGridLengthUnitType.Star),_dtgUsers,(t,s)=> { return (f) => FilterHelper.FilterCust((f as DocumentsModel).Credits, t, s); }, LR_StringFormat.CurrencyDateGridColumn));            _dtgUsers.Columns.Add(new DataGridTextColumnCustom("TotalTicketInvoice", NerpLabels._Labels.Labels.Invoice, new DataGridLength(2, DataGridLengthUnitType.Star), _dtgUsers, (t, s) => { return (f) => FilterHelper.FilterCust((f as DocumentsModel).TotalTicketInvoice, t, s); }, LR_StringFormat.CurrencyDateGridColumn));
            _dtgUsers.Columns.Add(new DataGridTextColumnCustom("Total", NerpLabels._Labels.Labels.Total, new DataGridLength(2, DataGridLengthUnitType.Star),_dtgUsers,(t,s)=> { return (f) => FilterHelper.FilterCust((f as DocumentsModel).Total, t, s); }, LR_StringFormat.CurrencyDateGridColumn));
            _dtgUsers.ItemsSource = _currModel.GetUsersTotal();
            _tabChartsDepartment = _tabDetail.AddTabItem(NerpLabels._Labels.Labels.Department, TabItemDictionary.Tab_4);
            // Each chart tab gets its own dock panel as content, which AddCharColumns then fills
            // with the chart.
            DockPanel dpD = CiD.AddDockPanel(null, DockPanelDictionary.Standard);
            _tabChartsDepartment.Content = dpD;
            // Sale lines grouped by department, each bar the sum of TotalLineVat, largest first:
            // lines of 10 and 5 in one department and 8 in another give bars 15 and 8.
            var groupedDepartmentVat = _currModel.DocLinesModel.Where(w => w.DocLineType != DocumentLineType.SellCashBarrierTickets)
                .GroupBy(g => g.ItemDepartment)
                .Select(s => new KeyDouble()
                {
                    Display = s.Key,
                    Value = s.Sum(ss => ss.TotalLineVat)
                })
                .OrderByDescending(o => o.Value)
                .ToArray();
            SeriesCollection sideA = new SeriesCollection();
            sideA.Add(new ColumnSeries() { DataLabels = true, Title = NerpLabels._Labels.Labels.Department, Values = new ChartValues<double>(groupedDepartmentVat.Select(s => s.Value)) });
            SeriesCollection side = sideA;
            // Axis labels are the department names, getLabels formats the values, and
            // calculateStep picks the axis step from the largest bar.
            dpD.AddCharColumns(side, groupedDepartmentVat.Select(s => s.Display).ToArray(), getLabels, calculateStep(groupedDepartmentVat));
            _tabChartsPromo = _tabDetail.AddTabItem(NerpLabels._Labels.Labels.Promo, TabItemDictionary.Tab_4);
            DockPanel dpP = CiD.AddDockPanel(null, DockPanelDictionary.Standard);
            _tabChartsPromo.Content = dpP;
            // The promo chart is built only when the model has lines; otherwise its tab stays
            // empty.
            if ((_currModel.DocLinesModel != null) && (_currModel.DocLinesModel.Any()))
            {
                List<KeyDouble> groupedPromo;
                // The constant key folds every discounted sale line into one group, giving a
                // single Promo bar; with no discounted lines the list is empty.
                groupedPromo = _currModel.DocLinesModel.Where(w => w.DocLineType != DocumentLineType.SellCashBarrierTickets && w.TotalDiscount != 0)
                .GroupBy(g => 1)
                .Select(s => new KeyDouble()
                {
                    Display = "Promo",
                    Value = s.Sum(ss => ss.TotalLineVat)
                })
                .OrderByDescending(o => o.Value)
                .ToList();
                // Undiscounted sale lines give at most one NO Promo bar, appended after Promo:
                // discounted lines worth 30 and undiscounted worth 70 give the bars Promo 30 and
                // NO Promo 70.
                var groupedNoPromo = _currModel.DocLinesModel.Where(w => w.DocLineType != DocumentLineType.SellCashBarrierTickets && w.TotalDiscount == 0)
    .GroupBy(g => 1)
    .Select(s => new KeyDouble()
    {
        Display = "NO Promo",
        Value = s.Sum(ss => ss.TotalLineVat)
    }).OrderByDescending(o => o.Value).FirstOrDefault();
                if (groupedNoPromo != null)
                    groupedPromo.Add(groupedNoPromo);
                SeriesCollection sidePromo = new SeriesCollection();
                sidePromo.Add(new ColumnSeries() { DataLabels = true, Values = new ChartValues<double>(groupedPromo.Select(s => s.Value)), Title = NerpLabels._Labels.Labels.Promo });
                var sidePro = sidePromo;
                dpP.AddCharColumns(sidePro, groupedPromo.Select(s => s.Display).ToArray(), getLabels, calculateStep(groupedPromo.ToArray()));
            }

            _tabChartsVats = _tabDetail.AddTabItem(NerpLabels._Labels.Labels.Vats, TabItemDictionary.Tab_4);
            DockPanel dpV = CiD.AddDockPanel(null, DockPanelDictionary.Standard);
            _tabChartsVats.Content = dpV;
            // Sale lines grouped by VAT rate and labelled with the P format, so a rate of 0.22
            // shows as 22.00% under en-US, the current culture deciding the exact text.
            var groupedVat = _currModel.DocLinesModel.Where(w => w.DocLineType != DocumentLineType.SellCashBarrierTickets)
                .GroupBy(g => g.VatValue)                
                .Select(s => new KeyDouble()
                {
                    Display = s.Key.ToString("P"),
                    Value = s.Sum(ss => ss.TotalLineVat)
                })
                .OrderByDescending(o => o.Value)
                .ToArray();
            SeriesCollection sideV = new SeriesCollection();
            sideV.Add(new ColumnSeries() { DataLabels = true, Values = new ChartValues<double>(groupedVat.Select(s => s.Value)), Title = NerpLabels._Labels.Labels.Vats });
            var sideVA = sideV;
            dpV.AddCharColumns(sideVA, groupedVat.Select(s => s.Display).ToArray(), getLabels, calculateStep(groupedVat));
            _tabChartsSellFree = _tabDetail.AddTabItem(NerpLabels._Labels.Labels.SellFree, TabItemDictionary.Tab_4);
            DockPanel dpSellFree = CiD.AddDockPanel(null, DockPanelDictionary.Standard);
            _tabChartsSellFree.Content = dpSellFree;
            // Only SellFree lines, grouped by their description, each bar the summed TotalLineVat.
            var groupedSellFree = _currModel.DocLinesModel.Where(w => w.DocLineType == DocumentLineType.SellFree)
                .GroupBy(g => g.Description)
                .Select(s => new KeyDouble()
                {
                    Display = s.Key,
                    Value = s.Sum(ss => ss.TotalLineVat)
                })
                .OrderByDescending(o => o.Value)
                .ToArray();
            SeriesCollection sideSellFree = new SeriesCollection();
            sideSellFree.Add(new ColumnSeries() { DataLabels = true, Values = new ChartValues<double>(groupedSellFree.Select(s => s.Value)), Title = NerpLabels._Labels.Labels.SellFree });
            var sideSellFreeA = sideSellFree;
            dpSellFree.AddCharColumns(sideSellFreeA, groupedSellFree.Select(s => s.Display).ToArray(), getLabels, calculateStep(groupedSellFree));
            _tabChartsLineType = _tabDetail.AddTabItem(NerpLabels._Labels.Labels.Type, TabItemDictionary.Tab_4);
            DockPanel dpLineType = CiD.AddDockPanel(null, DockPanelDictionary.Standard);
            _tabChartsLineType.Content = dpLineType;
            // Sale lines grouped by line type; each bar's label is MessageDictonaryManager's name
            // for that enum value.
            var groupedLineType = _currModel.DocLinesModel.Where(w => w.DocLineType != DocumentLineType.SellCashBarrierTickets)
                .GroupBy(g => g.DocLineType)
                .Select(s => new KeyDouble()
                {
                    Display = mdm.GetNameFromEnumValue("DocumentLineType", s.Key.ToString()),
                    Value = s.Sum(ss => ss.TotalLineVat)
                })
                .OrderByDescending(o => o.Value)
                .ToArray();
            SeriesCollection sideLineType = new SeriesCollection();
            sideLineType.Add(new ColumnSeries() { DataLabels = true, Values = new ChartValues<double>(groupedLineType.Select(s => s.Value)), Title = NerpLabels._Labels.Labels.Type });
            var sideLineTypeA = sideLineType;
            dpLineType.AddCharColumns(sideLineTypeA, groupedLineType.Select(s => s.Display).ToArray(), getLabels, calculateStep(groupedLineType));
            #region tickets stats
            // All ticket types, fetched once so the groups below can be given a code and
            // description.
            var lstTT = _service.GetTicketsTypes(new TicketsTypeFilter() { All = true });
            _tabChartsTickets = _tabDetail.AddTabItem(NerpLabels._Labels.Labels.TicketsTypes, TabItemDictionary.Tab_4);            
            _dtgTypeTickets = _tabChartsTickets.AddDataGrid(DataGridDictionary.Standard);
            // Only receipt-level lines with both PaymentTicket and TicketsTypeID set, so the
            // .Value reads below never meet null; lines are grouped by ticket type and single
            // value.
            var tickGrps = (from g in _currModel.DocLinesModel.Where(w => { return w.DocLineType == DocumentLineType.SellCashBarrierTickets && w.PaymentTicket != null && w.TicketsTypeID != null; })
                            group g by new { g.TicketsTypeID, g.TicketSingleValue }
                            into s
                            select new TicketsGrouped()
                            {
                                // TicketNo of each group holds the ticket type ID, which the loop
                                // below matches against the fetched types.
                                TicketNo = s.Key.TicketsTypeID.Value,                                
                                TicketSingleValue = s.Key.TicketSingleValue,
                                TicketNumber = s.Sum(ss => (int)Math.Round(ss.PaymentTicket.Value / (ss.TicketSingleValue == null ? ss.PaymentTicket.Value : ss.TicketSingleValue.Value), 0)),
                                Total = s.Sum(ss => (int)Math.Round(ss.PaymentTicket.Value))
                            }).OrderByDescending(o => o.TicketNo).ToArray();
            foreach (var item in tickGrps)
            {
                // A type ID missing from the fetched list leaves Description and Code null through
                // the null-conditional access.
                item.Description = lstTT.FirstOrDefault(f => f.ID == item.TicketNo)?.Description;
                item.Code = lstTT.FirstOrDefault(f => f.ID == item.TicketNo)?.Code;
            }
            _dtgTypeTickets.Columns.Add(new DataGridTextColumnCustom("Code", NerpLabels._Labels.Labels.Code, new DataGridLength(2, DataGridLengthUnitType.Star),_dtgTypeTickets,(t,s)=> { return (f) => FilterHelper.FilterCust((f as TicketsGrouped).Code, t, s); }));
            _dtgTypeTickets.Columns.Add(new DataGridTextColumnCustom("Description", NerpLabels._Labels.Labels.Description, new DataGridLength(2, DataGridLengthUnitType.Star), _dtgTypeTickets, (t, s) => { return (f) => FilterHelper.FilterCust((f as TicketsGrouped).Description, t, s); }));
            _dtgTypeTickets.Columns.Add(new DataGridTextColumnCustom("TicketSingleValue", Labels.TicketSingleValue, new DataGridLength(2, DataGridLengthUnitType.Star), _dtgTypeTickets, (t, s) => { return (f) => FilterHelper.FilterCust((f as TicketsGrouped).TicketSingleValue, t, s); }, LR_StringFormat.CurrencyDateGridColumn));
            _dtgTypeTickets.Columns.Add(new DataGridTextColumnCustom("TicketNumber", Labels.Quantity, new DataGridLength(2, DataGridLengthUnitType.Star), _dtgTypeTickets, (t, s) => { return (f) => FilterHelper.FilterCust((f as TicketsGrouped).TicketNumber, t, s); }));
            _dtgTypeTickets.Columns.Add(new DataGridTextColumnCustom("Total", NerpLabels._Labels.Labels.Total, new DataGridLength(2, DataGridLengthUnitType.Star), _dtgTypeTickets, (t, s) => { return (f) => FilterHelper.FilterCust((f as TicketsGrouped).Total, t, s); }, LR_StringFormat.CurrencyDateGridColumn));
            _dtgTypeTickets.ItemsSource = tickGrps;
            #endregion

        }
        #endregion

        /// <summary>
        /// Only clears the lines grid's filter and returns true; if that throws, the error is
        /// logged and false is returned. save() and btnConferm_Click both stop when this returns
        /// false.
        /// </summary>
        public bool Validate()
        {
            try
            {

                _dtgLine.ClearFilter();
                return true;
            }
            catch (Exception ex)
            {

                Logger.Error(ex);
                return false;
            }
        }
        /// <summary>
        /// Formats chart values with two decimals and a euro sign, the decimal separator coming
        /// from the current culture: 1234.5 becomes 1234.50 € under en-US.
        /// </summary>
        private string getLabels(double arg)
        {
            return arg.ToString("0.00 €");
        }
        /// <summary>
        /// Callback for the warehouse provider, building a filter from the box's current text.
        /// </summary>
        private WarehouseFilter getFilterWarehouse()
        {
            WarehouseFilter filter = new WarehouseFilter();
            // _cmbWarehouse is null until AddVirtualComboBox has returned, so a call before then
            // yields a filter with Warehouse left unset.
            if (_cmbWarehouse != null)
            {
                filter.Warehouse = _cmbWarehouse.Text;
            }
            return filter;
        }
        /// <summary>
        /// With a selected line that has an item, opens that item's wizard and saves it on OK. Any
        /// other selection, including the new-row placeholder or a line without ItemId, opens a
        /// blank new-item wizard; nothing happens when no row is selected.
        /// </summary>
        private void btnGoItem_OnClick(object sender, RoutedEventArgs e)
        {
            if (_dtgLine.SelectedItem != null)
            {
                if (_dtgLine.SelectedItem != CollectionView.NewItemPlaceholder)
                {
                    if (_dtgLine.SelectedItem is DocumentLinesModel currLine && currLine.ItemId != null)
                    {
                        // Loads the item through an ItemsFilter; when the service returns no
                        // model, nothing opens.
                        var model = _service.GetItem(currLine.ItemId.Value, new ItemsFilter(false, false, true)).ItemModel;
                        if (model == null)
                            return;
                        var itemWizardStep = new Client.Modules._Items.Wizard.Wizard_Item(model, model.ItemCode + " - " + model.ShortDescription, _client, _service);
                        var itemsProductWizard = new PageWizard(this, itemWizardStep, NerpLabels._Labels.Labels.Items, NerpLabels._Labels.Labels.Items_Img, UtilityModules.CanSave, false, 
                            WindowsDictionary.Standard60);
                        // Saves only when the dialog returns true and yields a model; the error
                        // popup appears only when the service save reports failure.
                        if (itemsProductWizard.ShowDialog() == true && itemsProductWizard.TryGetModel(out model) && !_service.AddOrUpdateItem(model).Result)
                        {
                            new PopUp(TypePopUp.Error, NerpLabels._Labels.Labels.AddOrUpdateError, this).ShowEx();
                        }
                        // Returning here keeps the new-item path below from running once an
                        // existing item was handled.
                        return;
                    }
                }
                var newItemWizardStep = new Client.Modules._Items.Wizard.Wizard_Item(new ItemModel(), NerpLabels._Labels.Labels.NewItem, _client, _service);
                var newItemWizard = new PageWizard(this, newItemWizardStep, NerpLabels._Labels.Labels.Items, NerpLabels._Labels.Labels.Items_Img, UtilityModules.CanSave, false,
                    WindowsDictionary.Standard60);
                if (newItemWizard.ShowDialog() == true && newItemWizard.TryGetModel(out ItemModel newModel) && !_service.AddOrUpdateItem(newModel).Result)
                {
                    new PopUp(TypePopUp.Error, NerpLabels._Labels.Labels.AddOrUpdateError, this).ShowEx();
                }
            }
        }

        /// <summary>
        /// Opens the receipt dialog for the selected receipt row, passing the lines whose
        /// DocLineTicketId equals that row's ID. Rows not typed SellCashBarrierTickets, such as
        /// those built by the grouping fallback, do nothing.
        /// </summary>
        private void btnGoTicket_OnClick(object sender, RoutedEventArgs e)
        {
            if (_dtgTickets.SelectedItem != null)
            {
                if (_dtgTickets.SelectedItem != CollectionView.NewItemPlaceholder)
                {
                    var currLine = _dtgTickets.SelectedItem as DocumentLinesModel;
                    if((currLine != null))
                    {
                        if (currLine.DocLineType == DocumentLineType.SellCashBarrierTickets)
                        {
                            var array = _currModel.DocLinesModel.Where(w => w.DocLineTicketId == currLine.ID).ToArray();
                            ShowWindowsAsDialog(typeof(Wizard_SellCashBarrierTicket), "Wizard_SellCashBarrierTicket_Dialog",  WindowsDictionary.Standard, currLine, array,
                                Labels.SellTicket, Labels.SellCashBarrier_Img.ToBitmap(), _client, _service);
                        }
                    }
                }
            }
        }
        private void btnGoTicket2_OnClick(object sender, RoutedEventArgs e)
        {
            if (_dtgLine.SelectedItem != null)
            {
                if (_dtgLine.SelectedItem != CollectionView.NewItemPlaceholder)
                {
                    var currLine = _dtgLine.SelectedItem as DocumentLinesModel;
                    if ((currLine != null))
                    {
                        // A sale line opens the receipt it belongs to: the receipt-level line
                        // whose ID is the sale line's DocLineTicketId, with that receipt's lines.
                        var ticket = _currModel.DocLinesModel.FirstOrDefault(w => w.DocLineType == DocumentLineType.SellCashBarrierTickets && w.ID == currLine.DocLineTicketId);
                        if (ticket != null)
                        {
                            var array = _currModel.DocLinesModel.Where(w => w.DocLineTicketId == ticket.ID).ToArray();
                            ShowWindowsAsDialog(typeof(Wizard_SellCashBarrierTicket), "Wizard_SellCashBarrierTicket_Dialog", WindowsDictionary.Standard, ticket, array,
                                Labels.SellTicket, Labels.SellCashBarrier_Img.ToBitmap(), _client, _service);
                        }
                    }
                }
            }
        }


        #region event
        /// <summary>
        /// Saves unless the document is both confirmed and closed; in that case it returns true
        /// without calling the service or showing any popup.
        /// </summary>
        private bool save()
        {
            try
            {
                if (!_currModel.Confirmed || !_currModel.Closed)
                {
                    if (Validate())
                    {
                        // The wait cursor covers the service call; the catch below also restores
                        // the arrow in case the call throws.
                        GlobalStaticMethods.MouseStateWait();
                        var resp = _service.AddOrUpdateDocument(_currModel);
                        GlobalStaticMethods.MouseStateArrow();
                        // A null response and a false Result both count as failure.
                        if (resp?.Result != true)
                        {                            
                            new PopUp(TypePopUp.Error, NerpLabels._Labels.Labels.AddOrUpdateError).ShowEx();
                            return false;
                        }
                        // From here on the page works on the instance the service returned, which
                        // also becomes CurrentModel.
                        _currModel = resp.DocumentsModel;
                        // Bindings keep the source instance they were given, so Info is rebound to
                        // the new model.
                        _txtInfo.AddBinding("Info", TextBox.TextProperty, _currModel);
                        // The lines grid is rebound to the lines of the returned model.
                        _dtgLine.ItemsSource = _currModel.DocLinesModel.ToList();
                        _currModel.DataChanged();
                        // Change flags on the document and on each of its lines are cleared so the
                        // saved state reads as unmodified.
                        _currModel.IsChanged = false;
                        _currModel.DocLinesModel.ToList().ForEach(f => { f.IsChanged = false; });
                    }
                    else
                    {
                        new PopUp(TypePopUp.Warning, NerpLabels._Labels.Labels.ErrorValidation).ShowEx();
                        return false;
                    }
                    // Reached only after a successful save, since every failure path above returns
                    // first.
                    new PopUp(TypePopUp.OkSignal, NerpLabels._Labels.Labels.SaveDone).ShowEx();
                }
                // True both after a save and when the document was skipped for being confirmed and
                // closed.
                return true;
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                GlobalStaticMethods.MouseStateArrow();
                return false;
            }
        }
        /// <summary>
        /// Picks a chart axis step from the largest value: null or empty input gives 100, a maximum
        /// of 75 gives 50, 450 gives 100, 2500 gives 1000, and 25000 gives 10000. A negative
        /// maximum falls under 100 and gives 50.
        /// </summary>
        private int calculateStep(KeyDouble[] keyDoubles)
        {
            if (keyDoubles == null || keyDoubles.Length == 0)
                return 100;
            int step = keyDoubles.Max(m => m.Value).ToString().ToDouble().ToInt();
            if (step < 100)
                return 50;
            else if (step < 1000)
                return 100;
            else if (step < 10000)
                return 1000;
            else return 10000;
        }
        /// <summary>
        /// Shows a two-list field picker in a popup, with listPropertyDescriptorTrue as the
        /// available fields and listPropertySelected as the chosen ones; callers read the choice
        /// from listPropertySelected afterwards, as export_Click does.
        /// </summary>
        private bool graphicSelectProperty(List<KeyString> listPropertySelected, List<KeyString> listPropertyDescriptorTrue)
        {
            DoubleList<KeyString> dl = new DoubleList<KeyString>(constrLine, listPropertyDescriptorTrue, listPropertySelected, Labels.DoubleListLeft, Labels.DoubleListRight);
            PopUp pp = new PopUp(TypePopUp.Init, Labels.SelectField, this);
            pp.ControlWrapPanel.Children.Add(dl);
            pp.ShowEx();
            // A null DialogResult counts as acceptance; only an explicit false returns false.
            if (pp.DialogResult != false)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Exports the document to a two-sheet workbook after two field-selection popups, one for
        /// document fields and one for line fields. Any exception is logged and shown as an error
        /// popup.
        /// </summary>
        private void export_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                List<KeyString> lstPropertyPerSelection = new List<KeyString>();
                List<KeyString> lstPropertyCompleteDescriptor = new List<KeyString>();
                List<KeyString> lstPropertyPerSelectionL = new List<KeyString>();
                List<KeyString> lstPropertyCompleteDescriptorL = new List<KeyString>();
                List<string> sheets = new List<string>();
                List<IEnumerable<KeyString>> listDoubleReport = new List<IEnumerable<KeyString>>();
                List<IEnumerable<Models>> listPropertyPerSelectionT = new List<IEnumerable<Models>>();
                // Fills the descriptor list with the DocumentsModel properties offered for export.
                ExportToExcelHelper.ListDescriptorTrue(lstPropertyCompleteDescriptor, typeof(DocumentsModel));
                if (graphicSelectProperty(lstPropertyPerSelection, lstPropertyCompleteDescriptor))
                {
                    sheets.Add(NerpLabels._Labels.Labels.Sell);
                    listDoubleReport.Add(lstPropertyPerSelection);
                    // First sheet: the document itself as a one-row table with the chosen fields.
                    listPropertyPerSelectionT.Add(new DocumentsModel[] { _currModel });
                    ExportToExcelHelper.ListDescriptorTrue(lstPropertyCompleteDescriptorL, typeof(DocumentLinesModel));
                    // Cancelling the second picker also drops the first sheet: nothing is exported
                    // unless both popups are accepted.
                    if (graphicSelectProperty(lstPropertyPerSelectionL, lstPropertyCompleteDescriptorL))
                    {
                        sheets.Add(NerpLabels._Labels.Labels.Sell);
                        listDoubleReport.Add(lstPropertyPerSelectionL);
                        // Second sheet: sale lines grouped per till and ticket number, with summed
                        // totals and Closed and Confirmed true only when every line in the group
                        // has them.
                        listPropertyPerSelectionT.Add((from g in _currModel.DocLinesModel.Where(w => w.DocLineType != DocumentLineType.SellCashBarrierTickets)
                                                       group g by new { g.CashBarrierId, g.TicketNo }
                                                       into s
                                                       select new Common.Model.DocumentLinesModel()
                                                       {
                                                           CashBarrier = s.FirstOrDefault(f => f.CashBarrierId == s.Key.CashBarrierId).CashBarrier,
                                                           CashBarrierId = s.Key.CashBarrierId,
                                                           Closed = s.All(a => a.Closed),
                                                           Confirmed = s.All(a => a.Confirmed),
                                                           DocumentId = _currModel.ID,
                                                           TicketNo = s.Key.TicketNo,
                                                           TotalCost = s.Sum(ss => ss.TotalCost),
                                                           TotalDiscount = s.Sum(ss => ss.TotalDiscount),
                                                           TotalLineNoVat = s.Sum(ss => ss.TotalLineNoVat),
                                                           TotalLineVat = s.Sum(ss => ss.TotalLineVat)
                                                       }).OrderBy(t => t.TicketNo).ThenBy(o => o.CashBarrierId).ToList());
                        // The caption is the Sell label plus the document date as day_month_year;
                        // the yyy pattern prints a four-digit year in full.
                        string cap = NerpLabels._Labels.Labels.Sell + " " + _currModel.Date.ToString("dd_MM_yyy");
                        ExportToExcelHelper.ExportToExcelMultiTable(sheets, listDoubleReport, listPropertyPerSelectionT,cap);
                        new PopUp(TypePopUp.OkSignal, NerpLabels._Labels.Labels.OperationDone).ShowEx();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                new PopUp(TypePopUp.Error, NerpLabels._Labels.Labels.Error).ShowEx();
            }
        }
        private VisualApplicationFramework.Controls.CustomControl.ListViewItemExtended<KeyString> constrLine(KeyString keyString)
        {
            return new VisualApplicationFramework.Controls.CustomControl.ListViewItemExtended<KeyString>(null, keyString) { Content = CiD.AddLabel(null, keyString.Value, LabelDictionary.Standard58) };
        }
        /// <summary>
        /// Refuses when the document is confirmed or closed; otherwise asks for confirmation,
        /// deletes through the service and closes the page.
        /// </summary>
        private void delete_Click(object sender, RoutedEventArgs e)
        {
            if (_currModel.Confirmed || _currModel.Closed)
            {
                new PopUp(TypePopUp.Warning, NerpLabels._Labels.Labels.DocumentConfirmedOrCloseYet).ShowEx();
            }
            else
            {
                PopUp pp = new PopUp(TypePopUp.YesNoReject, NerpLabels._Labels.Labels.ConfirmDeleteDoc, this);
                pp.ShowEx();
                // Only an explicit false cancels; any other dialog result goes on to delete.
                if (pp.DialogResult == false)
                    return;
                // An unsaved document, ID 0, is never sent to the service; the page just closes. A
                // failed delete leaves the page open.
                if (_currModel.ID != 0)
                {
                    if (!_service.DeleteDocuments(new long[] { _currModel.ID }).Result)
                    {
                        new PopUp(TypePopUp.Error, NerpLabels._Labels.Labels.DeleteError).ShowEx();
                        return;
                    }
                }
                Close();
            }            
        }
        /// <summary>
        /// The result of save() is not used; the outcome is shown through save's own popups.
        /// </summary>
        private void save_Click(object sender, RoutedEventArgs e)
        {
            save();
        }
        /// <summary>
        /// Asks for confirmation, then confirms the document through the service and closes the
        /// page.
        /// </summary>
        private void btnConferm_Click(object sender, RoutedEventArgs e)
        {
            PopUp pp = new PopUp(TypePopUp.YesNoReject, NerpLabels._Labels.Labels.WantConfirmDocument);
            pp.ShowEx();
            if (pp.DialogResult == false)
                return;
            // A document already both confirmed and closed skips validation and ConfirmDoc and the
            // page simply closes.
            if (!_currModel.Confirmed || !_currModel.Closed)
            {
                if (Validate())
                {
                    var respConf = _service.ConfirmDoc(_currModel);
                    // On success the page closes after the popup; on failure it stays open.
                    if (respConf.Result)
                    {
                        new PopUp(TypePopUp.OkSignal, NerpLabels._Labels.Labels.ConfirmDone).ShowEx();
                    }
                    else
                    {
                        new PopUp(TypePopUp.Error, NerpLabels._Labels.Labels.ConfirmError).ShowEx();
                        return;
                    }
                }
                else
                {
                    new PopUp(TypePopUp.Warning, NerpLabels._Labels.Labels.ErrorValidation).ShowEx();
                    return;
                }
            }
            Close();
        }
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        /// <summary>
        /// Lets the user pick an export type and report type in a popup, then writes the cash-flow
        /// data either to Excel or to a report form. Any exception is logged and shown as a failure
        /// popup.
        /// </summary>
        private void btnReports_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                PopUp pp = new PopUp(TypePopUp.Init, NerpLabels._Labels.Labels.SelectReport, this);
                ComboBox cmbxTipo = pp.ControlWrapPanel.AddComboBox(NerpLabels._Labels.Labels.ExportType, LabelDictionary.PopUpDoc);
                // Export types offered are limited to Excel and ReportManager, and report types to
                // CashFlow.
                cmbxTipo.AddSourceEnum(typeof(Common.Enum.ExportType), new int[] { ((Common.Enum.ExportType)Common.Enum.ExportType.Excel).ToInt(), ((Common.Enum.ExportType)Common.Enum.ExportType.ReportManager).ToInt() });
                ComboBox cmbReportType = pp.ControlWrapPanel.AddComboBox(NerpLabels._Labels.Labels.ReportType, LabelDictionary.PopUpDoc);
                cmbReportType.AddSourceEnum(typeof(CashBarrierReportType), new int[] { ((CashBarrierReportType)CashBarrierReportType.CashFlow).ToInt() });
                pp.ShowEx();
                if (pp.DialogResult == true)
                {
                    // A missing export type shows NoSelectedReportType, and a missing report type
                    // shows NoSelectedReport.
                    if (cmbxTipo.SelectedValue != null)
                    {
                        if (cmbReportType.SelectedValue != null)
                        {
                            var tipoReport = cmbReportType.SelectedValue.ToInt().ToEnum<CashBarrierReportType>();
                            var t = cmbxTipo.SelectedValue.ToInt().ToEnum<ExportType>();
                            if (t == ExportType.Excel)
                            {
                                List<KeyString> lstPropertyCompleteDescriptor = new List<KeyString>();
                                if (tipoReport == CashBarrierReportType.CashFlow)
                                {
                                    // Descriptor list for the cash-flow report model; the extra
                                    // argument 1 is passed through to ListDescriptorTrue.
                                    ExportToExcelHelper.ListDescriptorTrue(lstPropertyCompleteDescriptor, typeof(ReportManager.ReportModel.CashBarrierCashFlowReportModel), 1);
                                    // The Excel export builds each report row from the
                                    // per-till grid's rows, keeping their cash name.
                                    ExportToExcelHelper.ExportToExcel<ReportManager.ReportModel.CashBarrierCashFlowReportModel>(lstPropertyCompleteDescriptor, NerpLabels._Labels.Labels.CashBarrierCashFlow, _dtgCashes.ItemsSource.Cast<DocumentsModel>().Select(s => new ReportManager.ReportModel.CashBarrierCashFlowReportModel(s)
                                    {
                                        CashName = s._cashName
                                    }).ToList(), "");
                                }
                                // Shown after any Excel choice, following the CashFlow export when
                                // that type was picked.
                                new PopUp(TypePopUp.OkSignal, NerpLabels._Labels.Labels.ExportCompleted, this).ShowEx();
                            }
                            else if (cmbxTipo.SelectedValue.ToInt().ToEnum<ExportType>() == ExportType.ReportManager)
                            {
                                // The layout starts at the enum's zero value and is replaced when
                                // CashFlow is chosen.
                                ReportManager.Enum.ReportsLayout rl = 0;
                                var rpParams = new List<Microsoft.Reporting.WinForms.ReportParameter>();
                                var dataSources = new List<Microsoft.Reporting.WinForms.ReportDataSource>();
                                var filters = "";
                                if (tipoReport == CashBarrierReportType.CashFlow)
                                {
                                    var stList = new List<ReportManager.ReportModel.CashBarrierCashFlowReportModel>();
                                    rl = ReportManager.Enum.ReportsLayout.CashBarrierCashFlow;
                                    rpParams.Add(new Microsoft.Reporting.WinForms.ReportParameter("Header", NerpLabels._Labels.Labels.CashBarrierCashFlow ?? ""));
                                    // Filter text for the report header: the document date in
                                    // short date form and the document code.
                                    filters = NerpLabels._Labels.Labels.Filter + ": " + NerpLabels._Labels.Labels.Date + ": " + _currModel.Date.ToString("d") + " - " + NerpLabels._Labels.Labels.DocumentCode + ": " + _currModel.DocumentCode;
                                    // Report rows are built from the per-till grid's rows through
                                    // the report model's constructor.
                                    stList = _dtgCashes.ItemsSource.Cast<DocumentsModel>().Select(s => new ReportManager.ReportModel.CashBarrierCashFlowReportModel(s)).ToList();
                                    dataSources.Add(new Microsoft.Reporting.WinForms.ReportDataSource(ReportManager.Enum.Datasets.CashBarrierCashFlowReportModel.ToString(), stList));
                                }
                                // The Filter parameter is added for every report type, left empty
                                // when no type set it.
                                rpParams.Add(new Microsoft.Reporting.WinForms.ReportParameter("Filter", filters));
                                var rpf = new ReportManager.ReportForm(rl, rpParams, dataSources.ToArray());
                                rpf.Show();
                            }
                        }
                        else
                        {
                            new PopUp(TypePopUp.Error, NerpLabels._Labels.Labels.NoSelectedReport, this).ShowEx();
                        }
                    }
                    else
                    {
                        new PopUp(TypePopUp.Error, NerpLabels._Labels.Labels.NoSelectedReportType, this).ShowEx();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                new PopUp(TypePopUp.Error, Labels.OperationFailed,this).ShowEx();
            }

        }
        /// <summary>
        /// Asks for confirmation, then asks the service to re-send this document.
        /// </summary>
        private void btnReSendSell_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                PopUp pp = new PopUp(TypePopUp.YesNoReject, NerpLabels._Labels.Labels.ConfirmReSendSell);
                pp.ShowEx();
                if (pp.DialogResult == false)
                    return;
                // The batch file runs only when the service reports success and the file exists at
                // that fixed path.
                bool reprocess = _service.ReSendSellToCedi(_currModel.ID).Result;
                if (reprocess)
                {
                    string path = @"C:\HOST\BATCH\Invio_Ticket.bat";
                    if (System.IO.File.Exists(path))
                        ProcessHelper.ExecuteBatch(path);
                    // The success popup shows even when the batch file is absent and nothing was
                    // run.
                    new PopUp(TypePopUp.OkSignal, NerpLabels._Labels.Labels.OperationComplete, this).ShowEx();
                }
                else
                {
                    new PopUp(TypePopUp.Error, NerpLabels._Labels.Labels.OperationFailed, this).ShowEx();
                }
            }
            catch (Exception ex)
            {                
                // Exceptions from the service call or the batch run are logged and shown as the
                // same failure popup.
                Logger.Error(ex);
                new PopUp(TypePopUp.Error, NerpLabels._Labels.Labels.OperationFailed, this).ShowEx();
            }
        }
        #endregion
        
        protected override void OnDispose()
        {
        }
        protected override void OnFinalize()
        {
        }
    }
}
