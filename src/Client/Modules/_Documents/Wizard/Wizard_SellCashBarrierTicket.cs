/*
 * Shows one sold cash-register ticket in a read-only detail page: a header tab with the ticket's
 * totals and payment split, a grid of its lines, and column charts that sum line totals with VAT
 * by department, promo status, VAT rate, free-value description and line type. The constructor
 * stores the header model, the line array and the two service objects, then builds the header and
 * the detail, and both drawing methods read those fields. Warranty lines are left out of the grid
 * and the charts, while the Excel export receives the whole line array. A zoom button on each grid
 * row opens the linked item in its own wizard and saves it through the service.
 */
using Common.Enum;
using LiveCharts;
using LiveCharts.Wpf;
using SolteRel.Utility;
using StandardHelper.Enum;
using System;
using System.Windows.Data;
using System.Linq;
using System.Resources;
using System.Windows.Controls;
using System.Windows.Media;
using VisualApplicationFramework;
using VisualApplicationFramework.Controls.CustomControl;
using VisualApplicationFramework.Controls.CustomControl.CustomDateColums;
using System.Collections.Generic;

using System.Windows;
using Common.Service.ServiceHelper;
using Common.Model.Filter;
using System.Drawing;
using Common.Model.Internal;
using System.Data;
using Common.GlobalProperties;
using Common.StringFormat;
using Common.BindingConverter;
using ReportManager;
using Common.MessageDictionary;
using VirtualKeyboard.Wpf;
using Common.Helper;
using Common.Service;
using Common.Helper.Extention;
using Common.Model;
using System.Windows.Media.Animation;
using NerpLabels;
using System.ComponentModel;

namespace Client.Modules._Documents.Wizard
{
    /// <summary>
    /// Logica di interazione per Wizard_SellCashBarrierTicket.xaml
    /// </summary>
    public partial class Wizard_SellCashBarrierTicket : PageAncestralHeaderDetail
    {
        /// <summary>
        /// Service used by the zoom button to load an item by id and to save it after the item
        /// wizard closes.
        /// </summary>
        private Services.Service _service;
        private CheckBox _chkConfirmed;
        private CheckBox _chkClose;
        private TextBox _txtDate;
        private TextBox _txtCash;
        private TextBox _txtOperator;
        private TextBox _txtTicketNo;
        private TextBox _txtTotalItem;
        private TextBox _txtTotalRow;
        private TextBox _txtTotalCost;
        private TextBox _txtTotalRevenue;
        private TextBox _txtTotal;
        private TextBox _txtTotalDiscount;
        private TextBox _txtPayCash;
        private TextBox _txtPayCoupon;
        private TextBox _txtPayPos;
        private TextBox _txtPayTickets;
        private TextBox _txtPayFidelity;
        private TabItem _tabGeneral;
        private TabItem _tabLine;
        private TabItem _tabChartsDepartment;
        private TabItem _tabChartsVats;
        private TabItem _tabChartsSellFree;
        private TabItem _tabChartsLineType;
        private TabItem _tabChartsPromo;
        private TextBox _txtCredits;
        private TextBox _txtQuotation;
        private TextBox _txtTotalTicketInvoice;
        /// <summary>
        /// Passed on unchanged to every Wizard_Item opened from the grid.
        /// </summary>
        private CR_ClientManagerService.ClientManagerService _client;
        /// <summary>
        /// Ticket header; it is the source of every header binding, the model returned by
        /// CurrentModel, and the source of the cash name and ticket number in the export file name.
        /// </summary>
        private DocumentLinesModel _currHeader = null;
        /// <summary>
        /// Every line of the ticket, warranty lines included; the grid and the charts filter this
        /// array, while export_Click passes it whole to the Excel export.
        /// </summary>
        private DocumentLinesModel[] _currLines = null;
        private DataGridCustom _dtgLine;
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
        /// Hands the ticket header to the base page as the model it works on.
        /// </summary>
        protected override Common.Model.Models CurrentModel
        {
            get
            {
                return _currHeader;
            }
        }



        /// <summary>
        /// The fields must be assigned before DrawingHeader and DrawingDetail run, because the
        /// bindings, the grid source and the chart queries read _currHeader and _currLines.
        /// </summary>
        public Wizard_SellCashBarrierTicket(string name, DocumentLinesModel header, DocumentLinesModel[] lines, string title, System.Drawing.Bitmap logo, CR_ClientManagerService.ClientManagerService client, Client.Services.Service service) : base(title, logo, name)
        {

            InitializeComponent();


            // Starts with ClosedConfirm cleared, so closing this page is not flagged as confirmed.
            ClosedConfirm = false;
            _currLines = lines;
            _currHeader = header;
            _client = client;
            _service = service;

            this.Topmost = false;


            DrawingHeader();
            DrawingDetail();


        }



        /// <summary>
        /// Builds the General tab as four wrap-panel rows of fields bound to _currHeader: identity
        /// (date, cash, ticket, user), status and counts, money totals, and payment amounts by
        /// method. Every field is read-only or disabled, so the page only displays the ticket.
        /// </summary>
        protected override void DrawingHeader()
        {

            _tabGeneral = CiD.AddTabItem(_tabHeader, NerpLabels._Labels.Labels.General, TabItemDictionary.EmptyItem);
            StackPanel stp = CiD.AddStackPanel(CiD.AddScrollView(_tabGeneral, ScrollViewDictionary.Vertical), StackPanelDictionary.VerButtonTabControl, false);

            //Row 1
            WrapPanel wrp1 = CiD.AddWrapPanel(stp, WrapPanelDictionary.FieldCode);

            _txtDate = CiD.AddTextBox(wrp1, NerpLabels._Labels.Labels.Date, TextBoxDictionary.FieldCode);
            // One-way binding with a year-to-second format, so the ticket timestamp is shown but
            // never written back.
            CiD.AddBinding(_txtDate, "TicketDateTime", TextBox.TextProperty, _currHeader, BindingMode.OneWay, null, LR_StringFormat.YearMonthDayHourMinutSec);
            _txtDate.IsReadOnly = true;

            _txtCash = CiD.AddTextBox(wrp1, NerpLabels._Labels.Labels.CashName, TextBoxDictionary.FieldCode);
            CiD.AddBinding(_txtCash, "_cashName", TextBox.TextProperty, _currHeader, BindingMode.TwoWay, null, "");
            _txtCash.IsReadOnly = true;

            _txtTicketNo = CiD.AddTextBox(wrp1, NerpLabels._Labels.Labels.TicketNo, TextBoxDictionary.FieldCode);
            CiD.AddBinding(_txtTicketNo, "TicketNo", TextBox.TextProperty, _currHeader, BindingMode.TwoWay, null, "");
            _txtTicketNo.IsReadOnly = true;

            _txtOperator = CiD.AddTextBox(wrp1, NerpLabels._Labels.Labels.User, TextBoxDictionary.FieldCode);
            CiD.AddBinding(_txtOperator, "CreatedBy", TextBox.TextProperty, _currHeader, BindingMode.TwoWay, null, "");
            _txtOperator.IsReadOnly = true;

            //Row 2
            WrapPanel wrp2 = CiD.AddWrapPanel(stp, WrapPanelDictionary.FieldCode);

            // The checkbox is disabled, so the two-way binding to Confirmed only reflects the
            // header and the user cannot change it.
            _chkConfirmed = CiD.AddCheckBox(wrp2, NerpLabels._Labels.Labels.Confirmed, LabelDictionary.FieldCode, CheckBoxDictionary.Enabled);
            _chkConfirmed.IsEnabled = false;
            CiD.AddBinding(_chkConfirmed, "Confirmed", System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, _currHeader, BindingMode.TwoWay, null, "");

            _chkClose = CiD.AddCheckBox(wrp2, NerpLabels._Labels.Labels.Close, LabelDictionary.FieldCode, CheckBoxDictionary.Enabled);
            _chkClose.IsEnabled = false;
            CiD.AddBinding(_chkClose, "Closed", System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, _currHeader, BindingMode.TwoWay, null, "");

            _txtTotalItem = CiD.AddTextBox(wrp2, NerpLabels._Labels.Labels.TotalItem, TextBoxDictionary.FieldCode);
            _txtTotalItem.IsReadOnly = true;
            CiD.AddBinding(_txtTotalItem, "TotalItemTicket", TextBox.TextProperty, _currHeader, BindingMode.TwoWay, null, "");

            _txtTotalRow = CiD.AddTextBox(wrp2, NerpLabels._Labels.Labels.TotalRow, TextBoxDictionary.FieldCode);
            _txtTotalRow.IsReadOnly = true;
            CiD.AddBinding(_txtTotalRow, "TotalRowTicket", TextBox.TextProperty, _currHeader, BindingMode.TwoWay, null, "");

            _txtQuotation = CiD.AddTextBox(wrp2, NerpLabels._Labels.Labels.Quotation, TextBoxDictionary.FieldCode);
            _txtQuotation.IsReadOnly = true;
            CiD.AddBinding(_txtQuotation, "Quotation", TextBox.TextProperty, _currHeader, BindingMode.TwoWay, null, "");

            //Row 3
            WrapPanel wrp3 = CiD.AddWrapPanel(stp, WrapPanelDictionary.FieldCode);

            _txtTotalDiscount = CiD.AddTextBox(wrp3, NerpLabels._Labels.Labels.TotalDiscount, TextBoxDictionary.FieldCode);
            _txtTotalDiscount.IsReadOnly = true;
            // Money fields from here on use one-way bindings with the currency format, so their
            // values are formatted for display and never parsed back into the header.
            CiD.AddBinding(_txtTotalDiscount, "TotalDiscount", TextBox.TextProperty, _currHeader, BindingMode.OneWay, null, LR_StringFormat.Currency);

            _txtTotal = CiD.AddTextBox(wrp3, NerpLabels._Labels.Labels.Total, TextBoxDictionary.FieldCode);
            _txtTotal.IsReadOnly = true;
            CiD.AddBinding(_txtTotal, "TotalLineVat", TextBox.TextProperty, _currHeader, BindingMode.OneWay, null, LR_StringFormat.Currency);

            _txtTotalCost = CiD.AddTextBox(wrp3, NerpLabels._Labels.Labels.TotalCost, TextBoxDictionary.FieldCode);
            _txtTotalCost.IsReadOnly = true;
            CiD.AddBinding(_txtTotalCost, "TotalCost", TextBox.TextProperty, _currHeader, BindingMode.OneWay, null, LR_StringFormat.Currency);

            _txtTotalRevenue = CiD.AddTextBox(wrp3, NerpLabels._Labels.Labels.TotalRevenue, TextBoxDictionary.FieldCode);
            _txtTotalRevenue.IsReadOnly = true;
            // Shows the header's _totalMargin value under the TotalRevenue label.
            CiD.AddBinding(_txtTotalRevenue, "_totalMargin", TextBox.TextProperty, _currHeader, BindingMode.OneWay, null, LR_StringFormat.Currency);

            _txtCredits = CiD.AddTextBox(wrp3, NerpLabels._Labels.Labels.Credits, TextBoxDictionary.FieldCode);
            _txtCredits.IsReadOnly = true;
            CiD.AddBinding(_txtCredits, "Credits", TextBox.TextProperty, _currHeader, BindingMode.OneWay, null, LR_StringFormat.Currency);


            //Row 4
            WrapPanel wrp4 = CiD.AddWrapPanel(stp, WrapPanelDictionary.FieldCode);

            // Payment row: one field for each payment method the header carries (cash, coupon,
            // POS, tickets, fidelity).
            _txtPayCash = CiD.AddTextBox(wrp4, NerpLabels._Labels.Labels.PaymentCash, TextBoxDictionary.FieldCode);
            _txtPayCash.IsReadOnly = true;
            CiD.AddBinding(_txtPayCash, "PaymentCash", TextBox.TextProperty, _currHeader, BindingMode.OneWay, null, LR_StringFormat.Currency);

            _txtPayCoupon = CiD.AddTextBox(wrp4, NerpLabels._Labels.Labels.PaymentCoupon, TextBoxDictionary.FieldCode);
            _txtPayCoupon.IsReadOnly = true;
            CiD.AddBinding(_txtPayCoupon, "PaymentCoupon", TextBox.TextProperty, _currHeader, BindingMode.OneWay, null, LR_StringFormat.Currency);

            _txtPayPos = CiD.AddTextBox(wrp4, NerpLabels._Labels.Labels.PaymentPos, TextBoxDictionary.FieldCode);
            _txtPayPos.IsReadOnly = true;
            CiD.AddBinding(_txtPayPos, "PaymentPos", TextBox.TextProperty, _currHeader, BindingMode.OneWay, null, LR_StringFormat.Currency);

            _txtPayTickets = CiD.AddTextBox(wrp4, NerpLabels._Labels.Labels.PaymentTicket, TextBoxDictionary.FieldCode);
            _txtPayTickets.IsReadOnly = true;
            CiD.AddBinding(_txtPayTickets, "PaymentTicket", TextBox.TextProperty, _currHeader, BindingMode.OneWay, null, LR_StringFormat.Currency);

            _txtPayFidelity = CiD.AddTextBox(wrp4, NerpLabels._Labels.Labels.PaymentFidelity, TextBoxDictionary.FieldCode);
            _txtPayFidelity.IsReadOnly = true;
            CiD.AddBinding(_txtPayFidelity, "PaymentFidelity", TextBox.TextProperty, _currHeader, BindingMode.OneWay, null, LR_StringFormat.Currency);



            _txtDate.IsReadOnly = true;
            _chkConfirmed.IsEnabled = false;
            _chkClose.IsEnabled = false;
            _txtTotalItem.IsReadOnly = true;
            _txtTotalRow.IsReadOnly = true;
            _txtTotalCost.IsReadOnly = true;
            _txtTotal.IsReadOnly = true;
            _txtTotalRevenue.IsReadOnly = true;


        }
        /// <summary>
        /// Fills the button bar the base page hands in with Export, which starts the two-step Excel
        /// export, and Close, which closes the page.
        /// </summary>
        protected override void CreateButton(WrapPanel wrapPanel)
        {




            _btnReport = CiD.AddButton(wrapPanel, NerpLabels._Labels.Labels.Export, NerpLabels._Labels.Labels.Export_Img, ButtonDictionary.VerTab, ImageDictionary.ButtonTab, LabelDictionary.ButtonBottom);
            _btnReport.Click += export_Click;


            _btnClose = CiD.AddButton(wrapPanel, NerpLabels._Labels.Labels.Close, NerpLabels._Labels.Labels.Close_Img, ButtonDictionary.VerTab, ImageDictionary.ButtonTab, LabelDictionary.ButtonBottom);
            _btnClose.Click += _btnClose_Click;

        }
        /// <summary>
        /// Builds the Line tab with a read-only grid of the ticket lines, then one chart tab each
        /// for department, promo, VAT, free-value sales and line type. Every chart sums
        /// TotalLineVat per group and passes its labels, getLabels as the value formatter and a
        /// step from calculateStep to CiD.AddCharColumns.
        /// </summary>
        protected override void DrawingDetail()
        {



            // Needed by the line-type chart to turn DocumentLineType values into display names.
            var mdm = MessageDictonaryManager.Instance();



            _tabLine = CiD.AddTabItem(_tabDetail, NerpLabels._Labels.Labels.Line, TabItemDictionary.DataGrid);
            _dtgLine = CiD.AddDataGrid(_tabLine, DataGridDictionary.Complete);


            // Combo source holding only the line types that EnumHelper allows for a CashMovement
            // document.
            var sourceEnumType = CiD.GetSourceEnum<DocumentLineType>(EnumHelper.GetDocLineTypeFromDocType(DocumentType.CashMovement), null);

            // Every column below gets a filter lambda that casts the grid row to
            // DocumentLinesModel and passes its field with the filter arguments to
            // FilterHelper.FilterCust; text, numeric and bool columns use the matching filter
            // delegate type.
            DataGridComboBoxColumnCustom dgType = new DataGridComboBoxColumnCustom("DocLineType", NerpLabels._Labels.Labels.Type, sourceEnumType, "Display", "Value", new DataGridLength(70, DataGridLengthUnitType.Pixel),
               false, new BindConvKeyValueCmb(typeof(DocumentLineType)), BindingMode.TwoWay, default, System.Windows.Data.UpdateSourceTrigger.PropertyChanged, _dtgLine, new FilterComboBoxValueFunction((t, s) => _ => Common.Helper.FilterHelper.FilterCust(((DocumentLinesModel)_).DocLineType.ToInt(), t, s)), typeof(DocumentLineType));
            _dtgLine.Columns.Add(dgType);

            _colItemCode = new DataGridTextColumnCustom("ItemCode", NerpLabels._Labels.Labels.ItemCode, new DataGridLength(2, DataGridLengthUnitType.Star), _dtgLine, new FilterFunction((t, s) => _ => Common.Helper.FilterHelper.FilterCust(((DocumentLinesModel)_).ItemCode, t, s)), "", isReadOnly: true);
            _dtgLine.Columns.Add(_colItemCode);


            _colDescription = new DataGridTextColumnCustom("Description", NerpLabels._Labels.Labels.Description, new DataGridLength(4, DataGridLengthUnitType.Star), _dtgLine, new FilterFunction((t, s) => _ => Common.Helper.FilterHelper.FilterCust(((DocumentLinesModel)_).Description, t, s)), "", isReadOnly: true);
            _dtgLine.Columns.Add(_colDescription);



            _colQuantity = new DataGridTextColumnCustom("Quantity", NerpLabels._Labels.Labels.Quantity, new DataGridLength(1, DataGridLengthUnitType.Star), _dtgLine, new FilterNumericFunction((t, s) => _ => Common.Helper.FilterHelper.FilterCust(((DocumentLinesModel)_).Quantity, t, s)), "", isReadOnly: true);
            _dtgLine.Columns.Add(_colQuantity);

            _colUnitPrice = new DataGridTextColumnCustom("UnitPrice", NerpLabels._Labels.Labels.UnitPrice, new DataGridLength(2, DataGridLengthUnitType.Star), _dtgLine, new FilterNumericFunction((t, s) => _ => Common.Helper.FilterHelper.FilterCust(((DocumentLinesModel)_).UnitPrice, t, s)), LR_StringFormat.CurrencyDateGridColumn, isReadOnly: true);
            _dtgLine.Columns.Add(_colUnitPrice);


            _colDep = new DataGridTextColumnCustom("ItemDepartment", NerpLabels._Labels.Labels.Department, new DataGridLength(2, DataGridLengthUnitType.Star), _dtgLine, new FilterFunction((t, s) => _ => Common.Helper.FilterHelper.FilterCust(((DocumentLinesModel)_).ItemDepartment, t, s)), LR_StringFormat.CurrencyDateGridColumn, isReadOnly: true);
            _dtgLine.Columns.Add(_colDep);

            _colVat = new DataGridTextColumnCustom("VatValue", NerpLabels._Labels.Labels.Vat, new DataGridLength(1, DataGridLengthUnitType.Star), _dtgLine, new FilterNumericFunction((t, s) => _ => Common.Helper.FilterHelper.FilterCust(((DocumentLinesModel)_).VatValue, t, s)), LR_StringFormat.Percentage, isReadOnly: true);
            _dtgLine.Columns.Add(_colVat);

            var dgTotalDiscount = new DataGridTextColumnCustom("TotalDiscount", NerpLabels._Labels.Labels.TotalDiscount, new DataGridLength(1.5, DataGridLengthUnitType.Star), _dtgLine, new FilterNumericFunction((t, s) => _ => Common.Helper.FilterHelper.FilterCust(((DocumentLinesModel)_).TotalDiscount, t, s)), LR_StringFormat.CurrencyDateGridColumn, isReadOnly: true);
            _dtgLine.Columns.Add(dgTotalDiscount);

            _dtgLine.Columns.Add(new DataGridTextColumnCustom("TotalLineNoVat", NerpLabels._Labels.Labels.TotalNoVat, new DataGridLength(2, DataGridLengthUnitType.Star), _dtgLine, new FilterNumericFunction((t, s) => _ => Common.Helper.FilterHelper.FilterCust(((DocumentLinesModel)_).TotalLineNoVat, t, s)), LR_StringFormat.CurrencyDateGridColumn, isReadOnly: true));

            _colTototal = new DataGridTextColumnCustom("TotalLineVat", NerpLabels._Labels.Labels.Total, new DataGridLength(2, DataGridLengthUnitType.Star), _dtgLine, new FilterNumericFunction((t, s) => _ => Common.Helper.FilterHelper.FilterCust(((DocumentLinesModel)_).TotalLineVat, t, s)), LR_StringFormat.CurrencyDateGridColumn, isReadOnly: true);
            _dtgLine.Columns.Add(_colTototal);



            _colTotalCost = new DataGridTextColumnCustom("TotalCost", NerpLabels._Labels.Labels.TotalCost, new DataGridLength(2, DataGridLengthUnitType.Star), _dtgLine, new FilterNumericFunction((t, s) => _ => Common.Helper.FilterHelper.FilterCust(((DocumentLinesModel)_).TotalCost, t, s)), LR_StringFormat.CurrencyDateGridColumn, isReadOnly: true);
            _dtgLine.Columns.Add(_colTotalCost);

            // Both margin columns bind one-way, so the computed margin values are only read from
            // the line.
            _colTotalMargin = new DataGridTextColumnCustom("_totalMargin", NerpLabels._Labels.Labels.TotalMargin, new DataGridLength(2, DataGridLengthUnitType.Star), _dtgLine, new FilterNumericFunction((t, s) => _ => Common.Helper.FilterHelper.FilterCust(((DocumentLinesModel)_)._totalMargin, t, s)), LR_StringFormat.CurrencyDateGridColumn, true, BindingMode.OneWay);
            _dtgLine.Columns.Add(_colTotalMargin);

            _colTotalMarginPerc = new DataGridTextColumnCustom("_totalMarginPerc", NerpLabels._Labels.Labels.TotalMarginPerc, new DataGridLength(2, DataGridLengthUnitType.Star), _dtgLine, new FilterNumericFunction((t, s) => _ => Common.Helper.FilterHelper.FilterCust(((DocumentLinesModel)_)._totalMarginPerc, t, s)), LR_StringFormat.Percentage, true, BindingMode.OneWay);
            _dtgLine.Columns.Add(_colTotalMarginPerc);



            _colConfirmed = new DataGridCheckBoxColumnCustom("Confirmed", NerpLabels._Labels.Labels.Confirmed, new DataGridLength(1, DataGridLengthUnitType.Star), _dtgLine,
                     new FilterBoolFunction(t => _ => Common.Helper.FilterHelper.FilterCust(((DocumentLinesModel)_).Confirmed, t)), true,
                     false, _dtgLine, null);
            _dtgLine.Columns.Add(_colConfirmed);

            _colClosed = new DataGridCheckBoxColumnCustom("Closed", NerpLabels._Labels.Labels.Closed, new DataGridLength(1, DataGridLengthUnitType.Star), _dtgLine,
                     new FilterBoolFunction(t => _ => Common.Helper.FilterHelper.FilterCust(((DocumentLinesModel)_).Closed, t)), true,
                     false, _dtgLine, null);
            _dtgLine.Columns.Add(_colClosed);



            // Row button, not bound to any field; its click opens the selected line's item,
            // handled in _btnGoItem_OnClick.
            _btnGoItem = new DataGridColumnButtonCustom(NerpLabels._Labels.Labels.Zoom_Img, new DataGridLength(50, DataGridLengthUnitType.Pixel), ButtonDictionary.IconDataGrid, false);
            _dtgLine.Columns.Add(_btnGoItem);
            _btnGoItem.OnClick += _btnGoItem_OnClick;



            // Warranty lines are left out of the grid; when _currLines is null the grid has no
            // source at all.
            if (_currLines != null)
                _dtgLine.ItemsSource = _currLines.Where(w => w.DocLineType != DocumentLineType.WarrantyItem).ToList();
            _dtgLine.IsReadOnly = true;

            GlobalProperty gp = GlobalProperty.Instance();

            // Colours each row as it loads: a line that is not closed gets LineConfirmNotClose
            // whatever its Confirmed flag, a closed and confirmed line gets LineConfirmedAndClose,
            // and a closed but unconfirmed line gets no background from this handler.
            _dtgLine.LoadingRow += new EventHandler<DataGridRowEventArgs>((sender, e) => {

                var line = (e.Row.Item as DocumentLinesModel);
                if (line != null)
                {
                    if (!line.Closed)
                    {
                        e.Row.Background = gp.LineConfirmNotClose;
                    }
                    else if (line.Closed && line.Confirmed)
                    {
                        e.Row.Background = GlobalProperty.Instance().LineConfirmedAndClose;
                    }
                }


            });



            _tabChartsDepartment = CiD.AddTabItem(_tabDetail, NerpLabels._Labels.Labels.Department, TabItemDictionary.DataGrid);

            DockPanel dkCanvasSerieDep = CiD.AddDockPanel(null, DockPanelDictionary.Complete);
            _tabChartsDepartment.Content = dkCanvasSerieDep;

            // Groups non-warranty lines by department and orders by total descending; for example
            // lines A 10, A 5 and B 20 give the columns B 20 then A 15.
            var destGroupSeriesDep = _currLines.Where(w => w.DocLineType != DocumentLineType.WarrantyItem).GroupBy(g => g.ItemDepartment).Select(s => new Common.Model.Internal.KeyDouble() { Display = s.Key, Value = s.Sum(ss => ss.TotalLineVat) }).OrderByDescending(o => o.Value).ToArray();

            LiveCharts.SeriesCollection series2Dep = new LiveCharts.SeriesCollection()
            {

                 new ColumnSeries
                {
                    DataLabels = true, Title = NerpLabels._Labels.Labels.Department, Values = new ChartValues<double>(destGroupSeriesDep.Select(s => s.Value)),
                },

            };
            // The chart labels come from the same ordered array as the values, so label i always
            // matches column i.
            CiD.AddCharColumns(dkCanvasSerieDep, series2Dep, destGroupSeriesDep.Select(s => s.Display).ToArray(),getLabels, calculateStep(destGroupSeriesDep), -15);



            _tabChartsPromo = CiD.AddTabItem(_tabDetail, NerpLabels._Labels.Labels.Promo, TabItemDictionary.DataGrid);

            DockPanel dkCanvasSeriePromo = CiD.AddDockPanel(null, DockPanelDictionary.Complete);
            _tabChartsPromo.Content = dkCanvasSeriePromo;

            // The promo chart is built only when there are lines; an empty array leaves the Promo
            // tab with an empty dock panel.
            if (_currLines != null && _currLines.Any())
            {
                // Grouping on the constant 1 collapses every discounted non-warranty line into one
                // "Promo" entry; when no line has a discount the list starts empty. For example
                // discounted totals 10 and 5 give one Promo value of 15.
                var destGroupSeriesPromo = _currLines.Where(w => w.DocLineType != DocumentLineType.WarrantyItem && w.TotalDiscount != 0).GroupBy(g => 1).Select(s => new Common.Model.Internal.KeyDouble() { Display = "Promo", Value = s.Sum(ss => ss.TotalLineVat) }).OrderByDescending(o => o.Value).ToList();

                // The undiscounted lines are summed the same way and appended as a second column.
                // When every line has a discount, no second column is appended.
                destGroupSeriesPromo.AddRange(_currLines.Where(w => w.DocLineType != DocumentLineType.WarrantyItem && w.TotalDiscount == 0).GroupBy(g => 1).Select(s => new Common.Model.Internal.KeyDouble() { Display = "NO Promo", Value = s.Sum(ss => ss.TotalLineVat) }).OrderByDescending(o => o.Value).Take(1));

                LiveCharts.SeriesCollection series2Promo = new LiveCharts.SeriesCollection()
                        {

                             new ColumnSeries
                            {
                                DataLabels = true, Title = NerpLabels._Labels.Labels.Promo, Values = new ChartValues<double>(destGroupSeriesPromo.Select(s => s.Value)),
                            },

                        };
                // Promo is always the first column when present, followed by NO Promo, since each
                // part holds at most one entry.
                CiD.AddCharColumns(dkCanvasSeriePromo, series2Promo, destGroupSeriesPromo.Select(s => s.Display).ToArray(),getLabels, calculateStep(destGroupSeriesPromo.ToArray()), -15);
            }

            _tabChartsVats = CiD.AddTabItem(_tabDetail, NerpLabels._Labels.Labels.Vats, TabItemDictionary.DataGrid);

            DockPanel dkCanvasSerieVat = CiD.AddDockPanel(null, DockPanelDictionary.Complete);
            _tabChartsVats.Content = dkCanvasSerieVat;

            // Groups by VAT rate and labels each column with the rate in the standard "P"
            // percentage format of the current culture, so a rate of 0.22 appears as 22% with
            // culture-specific decimals and spacing.
            var destGroupSeriesVats = _currLines.Where(w => w.DocLineType != DocumentLineType.WarrantyItem).GroupBy(g => g.VatValue).Select(s => new Common.Model.Internal.KeyDouble() { Display = s.Key.ToString("P"), Value = s.Sum(ss => ss.TotalLineVat) }).OrderByDescending(o => o.Value).ToArray();

            LiveCharts.SeriesCollection series2Vats = new LiveCharts.SeriesCollection()
            {

                 new ColumnSeries
                {
                    DataLabels = true, Title = NerpLabels._Labels.Labels.Vats, Values = new ChartValues<double>(destGroupSeriesVats.Select(s => s.Value)),
                },

            };
            CiD.AddCharColumns(dkCanvasSerieVat, series2Vats, destGroupSeriesVats.Select(s => s.Display).ToArray(),getLabels, calculateStep(destGroupSeriesVats), -15);


            _tabChartsSellFree = CiD.AddTabItem(_tabDetail, NerpLabels._Labels.Labels.SellFree, TabItemDictionary.DataGrid);

            DockPanel dkCanvasSerieFreevalue = CiD.AddDockPanel(null, DockPanelDictionary.Complete);
            _tabChartsSellFree.Content = dkCanvasSerieFreevalue;

            // Only FreeValue lines count here, grouped by their Description text, so lines with
            // the same description share one column.
            var destGroupSeries = _currLines.Where(w => w.DocLineType == DocumentLineType.FreeValue).GroupBy(g => g.Description).Select(s => new Common.Model.Internal.KeyDouble() { Display = s.Key, Value = s.Sum(ss => ss.TotalLineVat) }).OrderByDescending(o => o.Value).ToArray();

            LiveCharts.SeriesCollection series2 = new LiveCharts.SeriesCollection()
            {
                 new ColumnSeries
                {
                    DataLabels = true,Title = NerpLabels._Labels.Labels.SellFree, Values = new ChartValues<double>(destGroupSeries.Select(s => s.Value)),
                },

            };
            CiD.AddCharColumns(dkCanvasSerieFreevalue, series2, destGroupSeries.Select(s => s.Display).ToArray(),getLabels, calculateStep(destGroupSeries), -15);




            _tabChartsLineType = CiD.AddTabItem(_tabDetail, NerpLabels._Labels.Labels.Type, TabItemDictionary.DataGrid);

            DockPanel dkCanvasType = CiD.AddDockPanel(null, DockPanelDictionary.Complete);
            _tabChartsLineType.Content = dkCanvasType;

            // Groups non-warranty lines by line type and names each column through the message
            // dictionary, using the enum name as the lookup key.
            var destGroup = _currLines.Where(w => w.DocLineType != DocumentLineType.WarrantyItem).GroupBy(g => g.DocLineType).Select(s => new Common.Model.Internal.KeyDouble() { Display = mdm.GetNameFromEnumValue("DocumentLineType", s.Key.ToString()), Value = s.Sum(ss => ss.TotalLineVat) }).OrderByDescending(o => o.Value).ToArray();

            LiveCharts.SeriesCollection series = new LiveCharts.SeriesCollection()
            {

                 new ColumnSeries
                {
                    DataLabels = true, Title = NerpLabels._Labels.Labels.Type,Values = new ChartValues<double>(destGroup.Select(s => s.Value)),
                },

            };
            CiD.AddCharColumns(dkCanvasType, series, destGroup.Select(s => s.Display).ToArray(),getLabels, calculateStep(destGroup), -15);




        }
        /// <summary>
        /// The try body returns true, so validation passes; an exception inside it is logged with
        /// code 1000 and turns the result into false.
        /// </summary>
        public bool Validate()
        {
            try
            {
                return true;

            }
            catch (Exception ex)
            {
                Logger.Error(ex, 1000);
                return false;
            }
        }
        /// <summary>
        /// Axis and data label formatter for all charts: two decimals followed by the euro sign, so
        /// 12.5 becomes "12.50 €", with the decimal separator taken from the current culture.
        /// </summary>
        private string getLabels(double arg)
        {
            return arg.ToString("0.00 €");
        }
        /// <summary>
        /// Opens the item behind the selected grid line in a popup Wizard_Item. A line with an
        /// ItemId loads that item with an ItemsFilter(false, false, true); if the wizard ends with
        /// true and returns a model, the model is saved. When nothing is selected nothing happens.
        /// </summary>
        private void _btnGoItem_OnClick(object sender, RoutedEventArgs e)
        {


            if (_dtgLine.SelectedItem != null)
            {
                Modules._Items.Wizard.Wizard_Item wzIte;
                ItemModel it;

                // The grid's new-item placeholder is not a line, so it skips the lookup and falls
                // through to the new-item wizard below.
                if (_dtgLine.SelectedItem != System.Windows.Data.CollectionView.NewItemPlaceholder)
                {
                    var editItem = _dtgLine.SelectedItem as DocumentLinesModel;
                    if (editItem != null && editItem.ItemId.HasValue)
                    {
                        // The service call is synchronous; when it yields no ItemModel no wizard
                        // opens, and the method still returns below.
                        it = _service.GetItem(editItem.ItemId.Value, new ItemsFilter(false, false, true)).ItemModel;
                        if (it != null)
                        {
                            wzIte = new Modules._Items.Wizard.Wizard_Item(it, it.ItemCode + " - " + it.ShortDescription, _client, _service);
                            PageWizard wz = new PageWizard(this, wzIte, NerpLabels._Labels.Labels.Items, NerpLabels._Labels.Labels.Items_Img, UtilityModules.CanSave, false, WindowsDictionary.Popup);
                            // The edited model is saved only when the dialog result is true and
                            // TryGetModel succeeds; the save's Result is awaited synchronously,
                            // and a false result shows the AddOrUpdateError popup.
                            if ((bool)wz.ShowDialog() && wz.TryGetModel(out it))
                            {
                                if (_service.AddOrUpdateItem(it).Result == false)
                                {
                                    PopUp pop = new PopUp(TypePopUp.Confirm, NerpLabels._Labels.Labels.AddOrUpdateError, this, TextBlockDictionary.Popup, LabelDictionary.Popup, WindowsDictionary.CenterPage);
                                    pop.ShowEx();
                                }
                            }
                        }
                        // A line with an ItemId always ends here, whether or not the item was
                        // found or saved.
                        return;
                    }
                }

                // Reached for the placeholder row, a row that is not a DocumentLinesModel, or a
                // line without ItemId: a wizard on a blank ItemModel, saved by the same rule as
                // above.
                wzIte = new Modules._Items.Wizard.Wizard_Item(new ItemModel(), NerpLabels._Labels.Labels.NewItem, _client, _service);
                PageWizard wzNew = new PageWizard(this, wzIte, NerpLabels._Labels.Labels.Items, NerpLabels._Labels.Labels.Items_Img, UtilityModules.CanSave, false, WindowsDictionary.Popup);
                if ((bool)wzNew.ShowDialog() && wzNew.TryGetModel(out it) && _service.AddOrUpdateItem(it).Result == false)
                {
                    PopUp pop = new PopUp(TypePopUp.Confirm, NerpLabels._Labels.Labels.AddOrUpdateError, this, TextBlockDictionary.Popup, LabelDictionary.Popup, WindowsDictionary.CenterPage);
                    pop.ShowEx();
                }

            }


        }


        /// <summary>
        /// Chooses the axis step for a chart from the largest group value: null or empty input
        /// gives 100, a maximum below 100 gives 50, below 1000 gives 100, below 10000 gives 1000,
        /// and anything larger 10000. For example a maximum of 845 gives 100 and 2500 gives 1000.
        /// </summary>
        private int calculateStep(Common.Model.Internal.KeyDouble[] keyDoubles)
        {

            if (keyDoubles == null || keyDoubles.Length == 0)
                return 100;

            var max = keyDoubles.Max(m => m.Value).ToString().ToDouble().ToInt();

            if (max < 100)

                return 50;
            if (max < 1000)

                return 100;
            if (max < 10000)

                return 1000;

            return 10000;
        }

        /// <summary>
        /// Shows a DoubleList of field names inside an OkCancel popup, with constrLine building
        /// each list entry. Only a DialogResult of false counts as cancel; any other result returns
        /// true and lets the caller continue.
        /// </summary>
        private bool graphicSelectProperty(List<KeyString> listPropertySelected, List<KeyString> listPropertyDescriptorTrue)
        {


            // listPropertyDescriptorTrue fills one side and listPropertySelected the other;
            // export_Click later hands the same listPropertySelected instance to the export.
            var dl = new DoubleList<KeyString>(constrLine, listPropertyDescriptorTrue, listPropertySelected, NerpLabels._Labels.Labels.DoubleListLeft, NerpLabels._Labels.Labels.DoubleListRight);


            var saveAndCloseSelect = new PopUp(TypePopUp.OkCancel, NerpLabels._Labels.Labels.SelectField, this, TextBlockDictionary.Popup, LabelDictionary.Popup, WindowsDictionary.CenterPage);
            saveAndCloseSelect.ControlWrapPanel.Children.Add(dl);
            saveAndCloseSelect.ShowEx();
            if (saveAndCloseSelect.DialogResult == false) return false;

            return true;
        }

        /// <summary>
        /// Runs only when the ticket has lines; an empty array exports nothing. Two field pickers
        /// follow, the first for header fields and the second for line fields, both listing
        /// DocumentLinesModel properties, and cancelling either stops the export.
        /// </summary>
        private void export_Click(object sender, RoutedEventArgs e)
        {
            if (_currLines.Length > 0)
            {
                List<KeyString> listPropertyTrue = new List<KeyString>();
                List<KeyString> listPropertynew = new List<KeyString>();

                List<KeyString> listPropertyTrueLine = new List<KeyString>();
                List<KeyString> listPropertynewLine = new List<KeyString>();


                ExportToExcelHelper.ListDescriptorTrue(listPropertynew, typeof(DocumentLinesModel));
                if (graphicSelectProperty(listPropertyTrue, listPropertynew))
                {
                    ExportToExcelHelper.ListDescriptorTrue(listPropertynewLine, typeof(DocumentLinesModel));
                    if (graphicSelectProperty(listPropertyTrueLine, listPropertynewLine))
                    {
                        // File name is the TicketNo label, the cash name and the ticket number
                        // joined by underscores, for example "TicketNo_C1_42" for cash C1 and
                        // ticket 42.
                        string name = NerpLabels._Labels.Labels.TicketNo + "_" + _currHeader._cashName + "_" + _currHeader.TicketNo;
                        // The header model and the full line array, warranty lines included, go to
                        // the export together with both chosen field lists.
                        ExportToExcelHelper.ExportToExcel(listPropertyTrue, listPropertyTrueLine, name, _currHeader, _currLines, "");
                    }
                }
            }
        }
        /// <summary>
        /// Item factory for the DoubleList: wraps the KeyString and shows its Value as a label.
        /// </summary>
        private ListViewItemExtended<KeyString> constrLine(KeyString keyString)
        {
            return new ListViewItemExtended<KeyString>(null, keyString, ListViewItemDictionary.EmptyItem)
            {
                Content = CiD.AddLabel(null, keyString.Value, LabelDictionary.ListViewItem)
            };
        }
        private void _btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        /// <summary>
        /// No page-specific resources are held here, so both cleanup overrides have no body.
        /// </summary>
        protected override void OnDispose()
        {

        }
        protected override void OnFinalize()
        {

        }

    }
}
