/*
 * Edits one supplier order in a header-and-lines page. Header fields and the line grid are bound
 * to the OrderModel in _currModel, and grid edits flow through updateRow, updateTotalRow and
 * updateHeader, which recompute each line's totals and then the header's item count, weight and
 * money totals. Lines come from typed supplier references, the F1 lookup, a pre-order request, a
 * device file or an imported buffer; the three bulk loads append only items whose ItemID is not
 * yet on the order. save validates, posts the model and swaps in the instance the server returns,
 * then re-points every binding at it. Sending depends on the server's CeDiType: some types only
 * mark the order ToSend and save, others first write a fixed-width file and run a configured
 * batch, then mark it Sent and save.
 */
using ClientModule.CS_ObjectProviders.Discovery;
using Client.Modules._Items.Wizard;
using Client.ObjectProviders;
using Client.Services;
using CR_ClientManagerService;
using Common.BindingConverter;
using Common.Enum;
using Common.GlobalProperties;
using Common.Helper;
using Common.Helper.Extention;
using Common.Model;
using Common.Model.Imports;
using Common.Model.Internal;
using Common.Model.View;
using Common.Service.ServiceModel;
using Common.Service.ServiceModel.Documents;
using Common.Service.ServiceModel.Orders;
using Common.StringFormat;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using VisualApplicationFramework;
using VisualApplicationFramework.Controls.CustomControl;
using VisualApplicationFramework.Controls.CustomControl.CustomDateColums;
using VisualApplicationFramework.Controls.Virtualization;
using VisualApplicationFramework.Progress_Bar;
using System.Linq.Expressions;
using StandardHelper.Enum;
using Common.Model.Filter;
using SolteRel.Utility;
using System.Data;
using Common;
using NerpLabels._Labels;

namespace Client.Modules._Orders.Wizard
{
    /// <summary>
    /// Interaction logic for Wizard_Order.xaml
    /// </summary>
    public partial class Wizard_Order : PageAncestralHeaderDetail
    {
        /// <summary>
        /// Every server call for items, references, numerations, pre-orders, buffers and saving
        /// goes through this service; it is handed in by the caller and kept for the page's life.
        /// </summary>
        private Service _service;

        /// <summary>
        /// Sits next to the read-only order code box; its handler asks the server for a code only
        /// while the order is unsaved (ID 0).
        /// </summary>
        private Button _btnTakeCode;

        /// <summary>
        /// Created in CreateButton for every CeDiType except Device on a machine where
        /// IsServerClient is false, where it stays null. save re-binds its visibility only when it
        /// is non-null and already bound.
        /// </summary>
        private Button _btnSend;
        /// <summary>
        /// Abort send and undo send are never created for the Device type and stay null there,
        /// which is why save reaches both through null-conditional calls.
        /// </summary>
        private Button _btnAbortSend;
        private Button _btnUndoSend;

        /// <summary>
        /// The three load buttons share the flag-driven visibility binding built in CreateButton,
        /// and save rebuilds that binding against the new model after a successful save.
        /// </summary>
        private Button _btnLoadPreorder;
        private Button _btnLoadFromDevice;
        private Button _btnLoadBuffer;

        /// <summary>
        /// Read-only; its text comes from AfterLoad's default numeration, from btnTakeCode_Clic or
        /// from the model through the binding, and Validate refuses to save when it is empty.
        /// </summary>
        private TextBox _txtOrderCode;

        private DatePicker _dtpDateOrder;
        /// <summary>
        /// Expected receipt date. The order-date and supplier handlers set it to order date plus
        /// the supplier's LeadTime, and the user can still change it by hand.
        /// </summary>
        private DatePicker _dtpDateRecivedExp;
        /// <summary>
        /// The sent and received date boxes are disabled text views of the model's _DateSent and
        /// _DateRecived; within this page only the send, undo and abort handlers change the
        /// underlying dates.
        /// </summary>
        private TextBox _txtDateSent;
        private TextBox _txtDateRecived;

        /// <summary>
        /// The three check boxes mirror the status flags. _chkSent and _chkInError are always
        /// disabled, so within this page those two flags change only through the send, undo and
        /// abort handlers.
        /// </summary>
        private CheckBox _chkSent;
        private CheckBox _chkInError;
        private CheckBox _chkToSend;

        /// <summary>
        /// Virtual combos whose providers call back into getFilterSupp and getFilterWarehouse for
        /// the typed text. Their SelectedValue is bound to the model's _suppId and _warehouseId and
        /// writes back only on LostFocus.
        /// </summary>
        private ComboBox _cmbSupplier;
        private ComboBox _cmbWarehouse;

        /// <summary>
        /// Read-only header totals; updateHeader recomputes them on the model after every change to
        /// the lines, and the bindings show the new values.
        /// </summary>
        private TextBox _txtTotalItem;
        private TextBox _txtTotalNoVat;
        private TextBox _txtTotalVat;

        /// <summary>
        /// The order being edited. save replaces this reference with the instance the server
        /// returns, so code must read the field each time instead of keeping its own copy; the
        /// autosave delegate and CurrentModel both read it at call time.
        /// </summary>
        private OrderModel _currModel;

        private TabItem _tabGeneral;

        private TabItem _tabItemsRow;
        /// <summary>
        /// The lines grid. Its ItemsSource is always a fresh List built from a model's line array,
        /// and Validate and updateHeader rebuild the model's array from ItemsSource, so both sides
        /// must be refreshed together after any change.
        /// </summary>
        private DataGridCustom _dtgOrderLine;
        /// <summary>
        /// The delete column's button shows and hides with the status flags; the zoom column opens
        /// the item wizard for the selected line.
        /// </summary>
        private DataGridColumnButtonCustom _btnColDelete;
        private DataGridColumnButtonCustom _btnColGoItem;

        /// <summary>
        /// Only passed on to the item wizard and the discovery dialogs; this page makes no calls on
        /// it directly.
        /// </summary>
        private ClientManagerService _client;

        /// <summary>
        /// Holds the progress popup that the device load or the buffer load started last; the
        /// DoWork handlers read its CancellationPending and advance it with Inc.
        /// </summary>
        private PopUpProgressBar _progressBarRole;

        /// <summary>
        /// Server configuration read once in the constructor. Its CeDiType chooses the send buttons
        /// and the send path, and it also supplies the default warehouse, price groups, CeDiCode
        /// and send command path.
        /// </summary>
        private ServerConfigModel _serverConfig;

        /// <summary>
        /// Reentrancy guard for the supplier and warehouse SelectionChanged handlers. False means
        /// the next SelectionChanged was caused by the handler itself restoring the old value and
        /// must be ignored once.
        /// </summary>
        private bool _handleSelection = true;

        /// <summary>
        /// Wait popup of a running pre-order load. Non-null means a load is in progress and a
        /// second click is ignored; the load's finally block sets it back to null.
        /// </summary>
        private PopUp _popUp;

        /// <summary>
        /// Boxes of the package calculator popup. calculatePackage creates all four anew on each
        /// call, and updateCalcQuantity reads and writes them through these fields.
        /// </summary>
        private TextBox _txtPackage;
        private TextBox _txtQuantity;

        private TextBox _txtLayer;
        private TextBox _txtPallet;

        /// <summary>
        /// True while updateCalcQuantity writes into the other calculator boxes, so the TextChanged
        /// events raised by those writes return at once instead of recomputing in a loop.
        /// </summary>
        private volatile Boolean _buildPackages;

        /// <summary>
        /// Device lines or buffer entries that could not be matched to a supplier reference. Each
        /// load starts a new list, and the buffer load's completion handler offers to save it to a
        /// file.
        /// </summary>
        private List<String> _errors;

        /// <summary>
        /// The imported document picked in btnLoadFromBuffer_Click; its DocumentNumber selects the
        /// buffer rows to load and, at the end, the rows to delete.
        /// </summary>
        private ImportDocumentModel _importDocumentModel;

        /// <summary>
        /// Gives the base page the field's current value on every read, so after save swaps the
        /// model the base works with the new instance.
        /// </summary>
        protected override Common.Model.Models CurrentModel { get { return _currModel; } }


        /// <summary>
        /// Builds the page for one order. InitializeComponent runs first, and the model, client,
        /// service and server configuration are all set before DrawingHeader and DrawingDetail bind
        /// controls to _currModel.
        /// </summary>
        public Wizard_Order(string name, OrderModel orderModel, string title, System.Drawing.Bitmap logo, ClientManagerService client, Service service) : base(title, logo, name)
        {
            this.InitializeComponent();

            _currModel = orderModel;

            _client = client;
            _service = service;

            this.Topmost = false;

            // Autosave starts only for unsent orders. The call can hand back a different model,
            // which replaces the one passed in; the delegate reads the field when called, so it
            // keeps following _currModel after save swaps it.
            if (!_currModel.Sent)
            {
                _currModel = StartAutosaveAndCheckPending(new GetCurrModel<OrderModel>(delegate ()
                {
                    return _currModel;
                }));
            }

            // Fetched once here; a later change to the server configuration is not seen by this
            // page until it is opened again.
            _serverConfig = _service.GetServerConfig(new ServerConfigFilter(false, false));

            DrawingHeader();
            DrawingDetail();
        }

        /// <summary>
        /// Adds the toolbar. Save, Delete, Export, the three load buttons and Close are always
        /// added, while which send buttons exist, and how they are bound, depends on
        /// _serverConfig.CeDiType.
        /// </summary>
        protected override void CreateButton(WrapPanel wrapPanel)
        {
            _btnSave = CiD.AddButton(wrapPanel, Labels.Save, Labels.Save_Img, ButtonDictionary.ButtonWarpPanel, ImageDictionary.ButtonWarpPanel, LabelDictionary.ButtonWarpPanel);
            _btnSave.Click += save_Click;

            _btnDelete = CiD.AddButton(wrapPanel, Labels.Delete, Labels.Delete_Img, ButtonDictionary.ButtonWarpPanel, ImageDictionary.ButtonWarpPanel, LabelDictionary.ButtonWarpPanel);
            _btnDelete.Click += delete_Click;

            _btnReport = CiD.AddButton(wrapPanel, Labels.Export, Labels.Export_Img, ButtonDictionary.ButtonWarpPanel, ImageDictionary.ButtonWarpPanel, LabelDictionary.ButtonWarpPanel);
            _btnReport.Click += export_Click;

            // One MultiBinding over Sent, ToSend and InError drives the visibility of Send and the
            // three load buttons; WPF lets the same binding object be set on several targets, and
            // the converter turns the three flags into one Visibility.
            MultiBinding b = new MultiBinding();
            b.Bindings.Add(new Binding("Sent") { Source = _currModel });
            b.Bindings.Add(new Binding("ToSend") { Source = _currModel });
            b.Bindings.Add(new Binding("InError") { Source = _currModel });
            b.Converter = new MultiBindConvBoolToVisibility(true, false);
            b.Mode = BindingMode.OneWay;
            b.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;

            // Every type except Device gets Send, Undo send and Abort send with the same bindings:
            // Send uses the three-flag binding, Undo follows Sent and Abort follows InError
            // through a single-value converter. A type without its own case takes the default
            // branch, which builds the same three buttons.
            switch (_serverConfig.CeDiType)
            {
                case CeDiType.None:
                    _btnSend = CiD.AddButton(wrapPanel, Labels.Send, Labels.Send_Img, ButtonDictionary.ButtonWarpPanel, ImageDictionary.ButtonWarpPanel, LabelDictionary.ButtonWarpPanel);
                    _btnSend.Click += btnSend_Click;
                    _btnSend.SetBinding(Button.VisibilityProperty, b);

                    _btnUndoSend = CiD.AddButton(wrapPanel, Labels.UndoSend, Labels.UndoSend_Img, ButtonDictionary.ButtonWarpPanel, ImageDictionary.ButtonWarpPanel, LabelDictionary.ButtonWarpPanel);
                    _btnUndoSend.Click += btnUndoSend_Click;
                    _btnUndoSend.SetBinding(Button.VisibilityProperty, new Binding("Sent") { Source = _currModel, Converter = new BindConvBoolToVisibility(false), UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });

                    _btnAbortSend = CiD.AddButton(wrapPanel, Labels.AbortSend, Labels.AbortSend_Img, ButtonDictionary.ButtonWarpPanel, ImageDictionary.ButtonWarpPanel, LabelDictionary.ButtonWarpPanel);
                    _btnAbortSend.Click += btnAbortSend_Click;
                    _btnAbortSend.SetBinding(Button.VisibilityProperty, new Binding("InError") { Source = _currModel, Converter = new BindConvBoolToVisibility(false), UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
                    break;
                // Device adds only Send, with no visibility binding, and only when
                // GlobalProperty's own IsServerClient is set; btnSend_Click later checks the
                // token's IsServerClient before writing the file.
                case CeDiType.Device:
                    if (GlobalProperty.Instance().IsServerClient)
                    {
                        _btnSend = CiD.AddButton(wrapPanel, Labels.Send, Labels.Send_Img, ButtonDictionary.ButtonWarpPanel, ImageDictionary.ButtonWarpPanel, LabelDictionary.ButtonWarpPanel);
                        _btnSend.Click += btnSend_Click;
                    }
                    break;
                case CeDiType.CRAI:
                    _btnSend = CiD.AddButton(wrapPanel, Labels.Send, Labels.Send_Img, ButtonDictionary.ButtonWarpPanel, ImageDictionary.ButtonWarpPanel, LabelDictionary.ButtonWarpPanel);
                    _btnSend.Click += btnSend_Click;
                    _btnSend.SetBinding(Button.VisibilityProperty, b);

                    _btnUndoSend = CiD.AddButton(wrapPanel, Labels.UndoSend, Labels.UndoSend_Img, ButtonDictionary.ButtonWarpPanel, ImageDictionary.ButtonWarpPanel, LabelDictionary.ButtonWarpPanel);
                    _btnUndoSend.Click += btnUndoSend_Click;
                    _btnUndoSend.SetBinding(Button.VisibilityProperty, new Binding("Sent") { Source = _currModel, Converter = new BindConvBoolToVisibility(false), UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });

                    _btnAbortSend = CiD.AddButton(wrapPanel, Labels.AbortSend, Labels.AbortSend_Img, ButtonDictionary.ButtonWarpPanel, ImageDictionary.ButtonWarpPanel, LabelDictionary.ButtonWarpPanel);
                    _btnAbortSend.Click += btnAbortSend_Click;
                    _btnAbortSend.SetBinding(Button.VisibilityProperty, new Binding("InError") { Source = _currModel, Converter = new BindConvBoolToVisibility(false), UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
                    break;
                case CeDiType.CDS:
                    _btnSend = CiD.AddButton(wrapPanel, Labels.Send, Labels.Send_Img, ButtonDictionary.ButtonWarpPanel, ImageDictionary.ButtonWarpPanel, LabelDictionary.ButtonWarpPanel);
                    _btnSend.Click += btnSend_Click;
                    _btnSend.SetBinding(Button.VisibilityProperty, b);

                    _btnUndoSend = CiD.AddButton(wrapPanel, Labels.UndoSend, Labels.UndoSend_Img, ButtonDictionary.ButtonWarpPanel, ImageDictionary.ButtonWarpPanel, LabelDictionary.ButtonWarpPanel);
                    _btnUndoSend.Click += btnUndoSend_Click;
                    _btnUndoSend.SetBinding(Button.VisibilityProperty, new Binding("Sent") { Source = _currModel, Converter = new BindConvBoolToVisibility(false), UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });

                    _btnAbortSend = CiD.AddButton(wrapPanel, Labels.AbortSend, Labels.AbortSend_Img, ButtonDictionary.ButtonWarpPanel, ImageDictionary.ButtonWarpPanel, LabelDictionary.ButtonWarpPanel);
                    _btnAbortSend.Click += btnAbortSend_Click;
                    _btnAbortSend.SetBinding(Button.VisibilityProperty, new Binding("InError") { Source = _currModel, Converter = new BindConvBoolToVisibility(false), UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
                    break;
                case CeDiType.SISA_Winasit:

                    _btnSend = CiD.AddButton(wrapPanel, Labels.Send, Labels.Send_Img, ButtonDictionary.ButtonWarpPanel, ImageDictionary.ButtonWarpPanel, LabelDictionary.ButtonWarpPanel);
                    _btnSend.Click += btnSend_Click;
                    _btnSend.SetBinding(Button.VisibilityProperty, b);

                    _btnUndoSend = CiD.AddButton(wrapPanel, Labels.UndoSend, Labels.UndoSend_Img, ButtonDictionary.ButtonWarpPanel, ImageDictionary.ButtonWarpPanel, LabelDictionary.ButtonWarpPanel);
                    _btnUndoSend.Click += btnUndoSend_Click;
                    _btnUndoSend.SetBinding(Button.VisibilityProperty, new Binding("Sent") { Source = _currModel, Converter = new BindConvBoolToVisibility(false), UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });

                    _btnAbortSend = CiD.AddButton(wrapPanel, Labels.AbortSend, Labels.AbortSend_Img, ButtonDictionary.ButtonWarpPanel, ImageDictionary.ButtonWarpPanel, LabelDictionary.ButtonWarpPanel);
                    _btnAbortSend.Click += btnAbortSend_Click;
                    _btnAbortSend.SetBinding(Button.VisibilityProperty, new Binding("InError") { Source = _currModel, Converter = new BindConvBoolToVisibility(false), UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
                    break;
                default:
                    _btnSend = CiD.AddButton(wrapPanel, Labels.Send, Labels.Send_Img, ButtonDictionary.ButtonWarpPanel, ImageDictionary.ButtonWarpPanel, LabelDictionary.ButtonWarpPanel);
                    _btnSend.Click += btnSend_Click;
                    _btnSend.SetBinding(Button.VisibilityProperty, b);

                    _btnUndoSend = CiD.AddButton(wrapPanel, Labels.UndoSend, Labels.UndoSend_Img, ButtonDictionary.ButtonWarpPanel, ImageDictionary.ButtonWarpPanel, LabelDictionary.ButtonWarpPanel);
                    _btnUndoSend.Click += btnUndoSend_Click;
                    _btnUndoSend.SetBinding(Button.VisibilityProperty, new Binding("Sent") { Source = _currModel, Converter = new BindConvBoolToVisibility(false), UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });

                    _btnAbortSend = CiD.AddButton(wrapPanel, Labels.AbortSend, Labels.AbortSend_Img, ButtonDictionary.ButtonWarpPanel, ImageDictionary.ButtonWarpPanel, LabelDictionary.ButtonWarpPanel);
                    _btnAbortSend.Click += btnAbortSend_Click;
                    _btnAbortSend.SetBinding(Button.VisibilityProperty, new Binding("InError") { Source = _currModel, Converter = new BindConvBoolToVisibility(false), UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
                    break;
            }

            // The load buttons take the shared binding b, so they show and hide together with the
            // other flag-bound buttons.
            _btnLoadPreorder = CiD.AddButton(wrapPanel, Labels.LoadPreorder, Labels.LoadPReorder_Img, ButtonDictionary.ButtonWarpPanel, ImageDictionary.ButtonWarpPanel, LabelDictionary.ButtonWarpPanel);
            _btnLoadPreorder.Click += btnLoadPReorder_Click;
            _btnLoadPreorder.SetBinding(Button.VisibilityProperty, b);

            _btnLoadFromDevice = CiD.AddButton(wrapPanel, Labels.LoadFromDevice, Labels.LoadFromDevice_Img, ButtonDictionary.ButtonWarpPanel, ImageDictionary.ButtonWarpPanel, LabelDictionary.ButtonWarpPanel);
            _btnLoadFromDevice.Click += btnLoadFromDevice_Click;
            _btnLoadFromDevice.SetBinding(Button.VisibilityProperty, b);

            _btnLoadBuffer = CiD.AddButton(wrapPanel, Labels.LoadFromImported, Labels.LoadDocLine_Img, ButtonDictionary.ButtonWarpPanel, ImageDictionary.ButtonWarpPanel, LabelDictionary.ButtonWarpPanel);
            _btnLoadBuffer.Click += btnLoadFromBuffer_Click;
            _btnLoadBuffer.SetBinding(Button.VisibilityProperty, b);

            // Close is added last with no binding; its handler may offer to save before closing.
            _btnClose = CiD.AddButton(wrapPanel, Labels.Close, Labels.Close_Img, ButtonDictionary.ButtonWarpPanel, ImageDictionary.ButtonWarpPanel, LabelDictionary.ButtonWarpPanel);
            _btnClose.Click += btnClose_Click;
        }

        /// <summary>
        /// Runs once the page has loaded: focuses the order code, clears IsChanged so that opening
        /// does not count as an edit, then fills defaults away from the UI thread.
        /// </summary>
        protected override void AfterLoad(object sender, EventArgs e)
        {
            base.AfterLoad(sender, e);
            _txtOrderCode.Focus();

            _currModel.IsChanged = false;

            // The defaults need server calls, so they run on a thread-pool task; DataChanged is
            // raised once at the end and only if something was filled.
            Task.Run(() =>
            {
                bool needUpdate = false;

                // Only a new order (ID 0) without a warehouse gets the configured default; a saved
                // order, or one that already has a warehouse, keeps its value. With no
                // DefaultWarehouse configured nothing changes.
                if(_currModel.ID == 0 && _currModel._warehouseId == 0)
                {
                    if(_serverConfig.DefaultWarehouse != null)
                    {
                        _currModel._warehouseId = _serverConfig.DefaultWarehouse.Value;
                        needUpdate = true;
                    }
                }

                // An empty code is filled from the default Orders numeration. If the call fails or
                // returns no numeration the code stays empty, and Validate will then stop the
                // save.
                if (StringExtender.IsNullOrEmpties(_currModel.OrderCode))
                {
                    GetDefaultNumerationDefaultResponse response = _service.GetDefaultNumerationDefault(NumerationType.Orders);

                    if (response.Result && response.NumerationsModel != null)
                    {
                        _currModel.OrderCode = response.NumerationsModel.GetNumerationCode();
                        needUpdate = true;
                    }
                }

                if(needUpdate)
                {
                    _currModel.DataChanged();
                }
            });
        }

        /// <summary>
        /// Builds the header tab: code row, order date, supplier and warehouse combos, status
        /// flags, dates and totals, each bound by property name to _currModel. save repeats these
        /// same bindings after swapping the model, so a field added here must also be re-bound
        /// there.
        /// </summary>
        protected override void DrawingHeader()
        {
            _tabGeneral = CiD.AddTabItem(_tabHeader, Labels.Header, TabItemDictionary.Tab);

            StackPanel stk = CiD.AddStackPanel(CiD.AddScrollView(CiD.AddDockPanel(_tabGeneral, DockPanelDictionary.TabContent)), StackPanelDictionary.TabContent);
            WrapPanel wrapPanel = CiD.AddWrapPanel(stk, WrapPanelDictionary.TabContent);

            StackPanel internalWrapPanel = CiD.AddStackPanel(wrapPanel, StackPanelDictionary.StandardFIeld);

            _txtOrderCode = CiD.AddTextBox(internalWrapPanel, Labels.OrderCode, TextBoxDictionary.StandardWithButton, LabelDictionary.StandardFIeld);
            CiD.AddBinding(_txtOrderCode, "OrderCode", TextBox.TextProperty, _currModel, BindingMode.TwoWay);
            _txtOrderCode.IsReadOnly = true;

            // The code button has no caption, only the prefix image, and shares the inner panel
            // with the code box.
            _btnTakeCode = CiD.AddButton(internalWrapPanel, "", Labels.Prefix_Img.ToBitmap(), ButtonDictionary.StandardButton, ImageDictionary.TabHeader, LabelDictionary.ButtonWarpPanel);
            _btnTakeCode.Click += btnTakeCode_Clic;

            _dtpDateOrder = CiD.AddDatePicker(wrapPanel, Labels.DateOrder, LabelDictionary.StandardFIeld, DatePickerDictionary.StandardSingleRow);
            CiD.AddBinding(_dtpDateOrder, "DateOrder", DatePicker.SelectedDateProperty, _currModel, BindingMode.TwoWay);

            _dtpDateOrder.SelectedDateChanged += dtpDateOrder_SelectedDateChanged;

            // _cmbSupplier is still null while the provider is built and the combo is created, so
            // getFilterSupp checks it and falls back to an empty society text.
            _cmbSupplier = CiD.AddVirtualComboBox(wrapPanel, Labels.Supplier, new SuppliersProvider(_service, getFilterSupp), 20, "Society", "ID", LabelDictionary.StandardFIeld, ComboboxDictionary.StandardSingleRow);
            // SelectedValue writes back to _suppId only on LostFocus, while the SelectionChanged
            // handler sets the model's Supplier object immediately.
            CiD.AddBinding(_cmbSupplier, "_suppId", ComboBox.SelectedValueProperty, _currModel, BindingMode.TwoWay, null, null, UpdateSourceTrigger.LostFocus);
            _cmbSupplier.SelectionChanged += cmbSupplier_SelectionChanged;

            _cmbWarehouse = CiD.AddVirtualComboBox(wrapPanel, Labels.Warehouse, new WarehousesProvider(_service, getFilterWarehouse), 20, "Warehouse", "ID", LabelDictionary.StandardFIeld, ComboboxDictionary.StandardSingleRow);
            CiD.AddBinding(_cmbWarehouse, "_warehouseId", ComboBox.SelectedValueProperty, _currModel, BindingMode.TwoWay, null, null, UpdateSourceTrigger.LostFocus);
            _cmbWarehouse.SelectionChanged += cmbWarehouse_SelectionChanged;

            wrapPanel = CiD.AddWrapPanel(stk, WrapPanelDictionary.TabContent);

            _chkSent = CiD.AddCheckBox(wrapPanel, Labels.Sent, LabelDictionary.StandardFIeld, CheckBoxDictionary.StandardSingleRow);
            _chkSent.IsEnabled = false;
            CiD.AddBinding(_chkSent, "Sent", ToggleButton.IsCheckedProperty, _currModel, BindingMode.TwoWay);

            _chkToSend = CiD.AddCheckBox(wrapPanel, Labels.ToSend, LabelDictionary.StandardFIeld, CheckBoxDictionary.StandardSingleRow);
            // Editable only if the order was already marked to send when the page was drawn;
            // IsEnabled is set once here and not bound, so it does not follow later changes of
            // ToSend.
            _chkToSend.IsEnabled = _currModel.ToSend;
            CiD.AddBinding(_chkToSend, "ToSend", ToggleButton.IsCheckedProperty, _currModel, BindingMode.TwoWay);

            _chkInError = CiD.AddCheckBox(wrapPanel, Labels.InError, LabelDictionary.StandardFIeld, CheckBoxDictionary.StandardSingleRow);
            _chkInError.IsEnabled = false;
            CiD.AddBinding(_chkInError, "InError", ToggleButton.IsCheckedProperty, _currModel, BindingMode.TwoWay);

            wrapPanel = CiD.AddWrapPanel(stk, WrapPanelDictionary.TabContent);

            _txtDateSent = CiD.AddTextBox(wrapPanel, Labels.DateSent, TextBoxDictionary.StandardSingleRow, LabelDictionary.StandardFIeld);
            _txtDateSent.IsEnabled = false;
            CiD.AddBinding(_txtDateSent, "_DateSent", TextBox.TextProperty, _currModel, BindingMode.TwoWay);

            _txtDateRecived = CiD.AddTextBox(wrapPanel, Labels.DateRecived, TextBoxDictionary.StandardSingleRow, LabelDictionary.StandardFIeld);
            _txtDateRecived.IsEnabled = false;
            CiD.AddBinding(_txtDateRecived, "_DateRecived", TextBox.TextProperty, _currModel, BindingMode.TwoWay);

            _dtpDateRecivedExp = CiD.AddDatePicker(wrapPanel, Labels.DateRecivedExp, LabelDictionary.StandardFIeld, DatePickerDictionary.StandardSingleRow);
            CiD.AddBinding(_dtpDateRecivedExp, "DateRecivedExp", DatePicker.SelectedDateProperty, _currModel, BindingMode.TwoWay);

            wrapPanel = CiD.AddWrapPanel(stk, WrapPanelDictionary.TabContent);

            _txtTotalItem = CiD.AddTextBox(wrapPanel, Labels.TotalItem, TextBoxDictionary.StandardSingleRow, LabelDictionary.StandardFIeld);
            _txtTotalItem.IsReadOnly = true;
            CiD.AddBinding(_txtTotalItem, "TotalItems", TextBox.TextProperty, _currModel, BindingMode.TwoWay);

            _txtTotalNoVat = CiD.AddTextBox(wrapPanel, Labels.TotalNoVat, TextBoxDictionary.StandardSingleRow, LabelDictionary.StandardFIeld);
            _txtTotalNoVat.IsReadOnly = true;
            CiD.AddBinding(_txtTotalNoVat, "TotalNoVat", TextBox.TextProperty, _currModel, BindingMode.TwoWay, null, LR_StringFormat.Currency.ToString());

            _txtTotalVat = CiD.AddTextBox(wrapPanel, Labels.TotalVat, TextBoxDictionary.StandardSingleRow, LabelDictionary.StandardFIeld);
            _txtTotalVat.IsReadOnly = true;
            CiD.AddBinding(_txtTotalVat, "TotalVat", TextBox.TextProperty, _currModel, BindingMode.TwoWay, null, LR_StringFormat.Currency.ToString());


            // A saved order that has been sent gets its header locked; the line grid is locked
            // separately through its IsReadOnly binding in DrawingDetail.
            if (_currModel != null && _currModel.ID != 0 && _currModel.Sent)
            {
                _txtOrderCode.IsReadOnly = true;
                _dtpDateOrder.IsEnabled = false;
                _cmbSupplier.IsReadOnly = true;
                _cmbWarehouse.IsReadOnly = true;
                _chkSent.IsEnabled = false;
                _txtDateSent.IsEnabled = false;
                _txtDateRecived.IsEnabled = false;
                _dtpDateRecivedExp.IsEnabled = false;
                _txtTotalItem.IsReadOnly = true;
                _txtTotalNoVat.IsReadOnly = true;
                _txtTotalVat.IsReadOnly = true;
            }

            // Raised once after every binding exists, so each bound control reads its current
            // value.
            _currModel.DataChanged();

            _tabGeneral.IsSelected = true;
        }

        /// <summary>
        /// Builds the lines tab: columns with per-column filters, the zoom and delete button
        /// columns, and the handlers that recompute a line when its reference, packages, quantity
        /// or unit cost changes.
        /// </summary>
        protected override void DrawingDetail()
        {
            _tabItemsRow = CiD.AddTabItem(_tabDetail, Labels.Line, TabItemDictionary.TabDetail);

            _dtgOrderLine = CiD.AddDataGrid(_tabItemsRow, DataGridDictionary.TabContentDefaultMargin);

            // The reference column is editable; leaving its cell runs onLostFocusSuppRef, which
            // looks the typed text up and fills the whole line from the match.
            DataGridTextColumnCustom suppRef = new DataGridTextColumnCustom("SuppRef", Labels.SuppRef, new DataGridLength(0.9, DataGridLengthUnitType.Star), _dtgOrderLine
                , new FilterFunction((t, s) => f => FilterHelper.FilterCust((f as OrderLineItemModel).SuppRef, t, s.ToLower()))
                , "", false, BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged, 0);

            suppRef.Order = 10;

            suppRef.OnLostFocus += onLostFocusSuppRef;

            _dtgOrderLine.Columns.Add(suppRef);

            _dtgOrderLine.Columns.Add(new DataGridTextColumnCustom("Description", Labels.Description, new DataGridLength(2.1, DataGridLengthUnitType.Star), _dtgOrderLine
            , new FilterFunction((t, s) => f => FilterHelper.FilterCust((f as OrderLineItemModel).Description, t, s))
            , "", true, BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged, 0));

            // Each text change in the packages cell calls updateRow, which sets Quantity =
            // Packages × PxC and recomputes the totals; 4 packages with PxC 6 give a quantity of
            // 24.
            DataGridTextColumnCustom packCol = new DataGridTextColumnCustom("Packages", Labels.PackagesAbb, new DataGridLength(0.6, DataGridLengthUnitType.Star), _dtgOrderLine
            , new FilterNumericFunction((t, s) => f => FilterHelper.FilterCust((f as OrderLineItemModel).Packages, t, s))
            , "", false, BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged, 0);

            packCol.Order = 20;

            packCol.OnTextChanged += onTextPackChanged;

            _dtgOrderLine.Columns.Add(packCol);

            // Quantity commits on LostFocus and onTextQtnChanged then recomputes. For units that
            // are not balance-weight it overwrites the typed value with Packages × PxC, so only
            // weighed units keep a hand-typed quantity.
            DataGridTextColumnCustom qtnCol = new DataGridTextColumnCustom("Quantity", Labels.Quantity, new DataGridLength(0.8, DataGridLengthUnitType.Star), _dtgOrderLine
                , new FilterNumericFunction((t, s) => f => FilterHelper.FilterCust((f as OrderLineItemModel).Quantity, t, s))
                , LR_StringFormat.Numeric, false, BindingMode.TwoWay, UpdateSourceTrigger.LostFocus, 0);

            qtnCol.OnLostFocus += onTextQtnChanged;

            _dtgOrderLine.Columns.Add(qtnCol);

            _dtgOrderLine.Columns.Add(new DataGridTextColumnCustom("DefaultStock", Labels.Stock, new DataGridLength(0.8, DataGridLengthUnitType.Star), _dtgOrderLine
                , new FilterNumericFunction((t, s) => f => FilterHelper.FilterCust((f as OrderLineItemModel).DefaultStock, t, s))
                , LR_StringFormat.Numeric2Digit, true, BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged, 0));

            _dtgOrderLine.Columns.Add(new DataGridTextColumnCustom("DefaultPrice", Labels.Price, new DataGridLength(0.8, DataGridLengthUnitType.Star), _dtgOrderLine
               , new FilterNumericFunction((t, s) => f => FilterHelper.FilterCust((f as OrderLineItemModel).DefaultPrice, t, s))
                , LR_StringFormat.CurrencyDateGridColumn, true, BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged, 0));

            _dtgOrderLine.Columns.Add(new DataGridTextColumnCustom("SellPromoPrice", Labels.Promo, new DataGridLength(0.8, DataGridLengthUnitType.Star), _dtgOrderLine
               , new FilterNumericFunction((t, s) => f => FilterHelper.FilterCust((f as OrderLineItemModel).SellPromoPrice, t, s))
                , LR_StringFormat.CurrencyDateGridColumn, true, BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged, 0));

            _dtgOrderLine.Columns.Add(new DataGridComboBoxColumnCustom("_UmToInt", Labels.UM, CiD.GetSourceEnum(typeof(UMs)), "Display", "Value", new DataGridLength(1, DataGridLengthUnitType.Auto), _dtgOrderLine
            , new FilterComboBoxValueFunction((t, s) => f => FilterHelper.FilterCust((f as OrderLineItemModel)._UmToInt, t, s))
            , typeof(UMs), true, null, BindingMode.TwoWay, 0, UpdateSourceTrigger.PropertyChanged));

            _dtgOrderLine.Columns.Add(new DataGridTextColumnCustom("Vat", Labels.Vat, new DataGridLength(0.8, DataGridLengthUnitType.Star), _dtgOrderLine
                , new FilterNumericFunction((t, s) => f => FilterHelper.FilterCust((f as OrderLineItemModel).Vat, t, s))
                , LR_StringFormat.Percentage, true, BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged, 0));

            // Unit cost reuses the packages handler: a new cost, committed on LostFocus,
            // recomputes quantity and totals through updateRow.
            DataGridTextColumnCustom unitCostCol = new DataGridTextColumnCustom("UnitCost", Labels.UnitCostAbb, new DataGridLength(0.8, DataGridLengthUnitType.Star), _dtgOrderLine
                , new FilterNumericFunction((t, s) => f => FilterHelper.FilterCust((f as OrderLineItemModel).UnitCost, t, s))
                , LR_StringFormat.CurrencyDateGridColumn, false, BindingMode.TwoWay, UpdateSourceTrigger.LostFocus, 0);

            unitCostCol.OnLostFocus += onTextPackChanged;

            _dtgOrderLine.Columns.Add(unitCostCol);

            _dtgOrderLine.Columns.Add(new DataGridTextColumnCustom("UnitCostPromo", Labels.UnitCostPromoAbb, new DataGridLength(0.8, DataGridLengthUnitType.Star), _dtgOrderLine
                , new FilterNumericFunction((t, s) => f => FilterHelper.FilterCust((f as OrderLineItemModel).UnitCostPromo, t, s))
                , LR_StringFormat.CurrencyDateGridColumn, true, BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged, 0));

            _dtgOrderLine.Columns.Add(new DataGridTextColumnCustom("Margin", Labels.Margin, new DataGridLength(0.8, DataGridLengthUnitType.Star), _dtgOrderLine
                , new FilterNumericFunction((t, s) => f => FilterHelper.FilterCust((f as OrderLineItemModel).Margin, t, s))
                , LR_StringFormat.CurrencyDateGridColumn, true, BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged, 0));

            _dtgOrderLine.Columns.Add(new DataGridTextColumnCustom("MarginPerc", Labels.MarginPerc, new DataGridLength(1, DataGridLengthUnitType.Star), _dtgOrderLine
                , new FilterNumericFunction((t, s) => f => FilterHelper.FilterCust((f as OrderLineItemModel).MarginPerc, t, s))
                , LR_StringFormat.Percentage, true, BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged, 0));

            _dtgOrderLine.Columns.Add(new DataGridTextColumnCustom("TotalCostNoVat", Labels.TotalCostNoVat, new DataGridLength(0.8, DataGridLengthUnitType.Star), _dtgOrderLine
                , new FilterNumericFunction((t, s) => f => FilterHelper.FilterCust((f as OrderLineItemModel).TotalCostNoVat, t, s))
                , LR_StringFormat.CurrencyDateGridColumn, true, BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged, 0));

            _dtgOrderLine.Columns.Add(new DataGridTextColumnCustom("TotalCostVat", Labels.TotalCost, new DataGridLength(1, DataGridLengthUnitType.Star), _dtgOrderLine
                , new FilterNumericFunction((t, s) => f => FilterHelper.FilterCust((f as OrderLineItemModel).TotalCostVat, t, s))
                , LR_StringFormat.CurrencyDateGridColumn, true, BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged, 0));

            _dtgOrderLine.Columns.Add(new DataGridTextColumnCustom("Department", Labels.Department, new DataGridLength(1, DataGridLengthUnitType.Star), _dtgOrderLine
              , new FilterFunction((t, s) => f => FilterHelper.FilterCust((f as OrderLineItemModel).Department, t, s))
                , LR_StringFormat.CurrencyDateGridColumn, true, BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged, 0));

            // Zoom column; its handler opens the selected line's item in the item wizard, or a
            // blank new item when no item can be found for the selection.
            _btnColGoItem = new DataGridColumnButtonCustom(Labels.Zoom_Img, new DataGridLength(50, DataGridLengthUnitType.Pixel), ButtonDictionary.RowData, false
                , null, null, null, null, "", 0);
            _dtgOrderLine.Columns.Add(_btnColGoItem);

            _btnColGoItem.OnClick += btnGoItem_OnClick;

            _btnColDelete = new DataGridColumnButtonCustom(Labels.Delete_Img, new DataGridLength(50, DataGridLengthUnitType.Pixel), ButtonDictionary.RowData, _currModel.Sent || _currModel.ToSend
                , null, null, null, null, "", 0);
            _dtgOrderLine.Columns.Add(_btnColDelete);

            // The delete button uses the same three flags and converter as the toolbar's load
            // buttons, so lines can be deleted exactly when those buttons are visible.
            MultiBinding b = new MultiBinding();
            b.Bindings.Add(new Binding("Sent") { Source = _currModel });
            b.Bindings.Add(new Binding("ToSend") { Source = _currModel });
            b.Bindings.Add(new Binding("InError") { Source = _currModel });
            b.Converter = new MultiBindConvBoolToVisibility(true, false);
            b.Mode = BindingMode.OneWay;
            b.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            _btnColDelete.ButtonElement.SetBinding(Button.VisibilityProperty, b);

            // Deleting rebuilds the line array without the selected row, compared by reference,
            // gives the grid a fresh list and recomputes the header totals. A null selection or
            // the new-row placeholder does nothing.
            _btnColDelete.OnClick += (sender, e) =>
                {
                    if (_dtgOrderLine.SelectedItem != null && _dtgOrderLine.SelectedItem != CollectionView.NewItemPlaceholder)
                    {
                        _currModel.OrderLinesItem = _dtgOrderLine.ItemsSource.Cast<OrderLineItemModel>().Where(t => t != _dtgOrderLine.SelectedItem).ToArray();

                        _dtgOrderLine.ItemsSource = _currModel.OrderLinesItem.ToList();
                        
                        updateHeader();
                    }
                };

            _dtgOrderLine.RowEditEnding += dtgOrderLine_RowEditEnding;

            _dtgOrderLine.KeyDown += dtgOrderLine_KeyDown;

            // The read-only binding uses MultiBindConvBoolToBool on the same three flags, so the
            // grid locks and unlocks with the order's status; save rebuilds it for the new model.
            if (_currModel != null)
            {
                _dtgOrderLine.SetItemSource(_currModel.OrderLinesItem.ToList());

                b = new MultiBinding();
                b.Bindings.Add(new Binding("Sent") { Source = _currModel });
                b.Bindings.Add(new Binding("ToSend") { Source = _currModel });
                b.Bindings.Add(new Binding("InError") { Source = _currModel });
                b.Converter = new MultiBindConvBoolToBool(false, false);
                b.Mode = BindingMode.OneWay;
                b.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                _dtgOrderLine.SetBinding(DataGrid.IsReadOnlyProperty, b);
            }


            // LoadingRow colours rows as they are created and CellEditEnding recolours a row after
            // an edit, both with the same promo rule.
            _dtgOrderLine.LoadingRow += dtgOrderLine_LoadingRow;

            _dtgOrderLine.CellEditEnding += dtgOrderLine_CellEditEnding;

            _tabItemsRow.IsSelected = true;
        }

        /// <summary>
        /// Colours a promo row by its SellPromo flag: LineConfirmedAndClose when set,
        /// LineConfirmNotClose otherwise. Rows not in promo keep whatever background they already
        /// have, so a row that leaves promo is not reset here.
        /// </summary>
        private void dtgOrderLine_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            OrderLineItemModel row = e.Row.Item as OrderLineItemModel;

            if (row != null)
            {
                if (row.InPromo)
                {
                    if (row.SellPromo)
                    {
                        e.Row.Background = GlobalProperty.Instance().LineConfirmedAndClose;
                    }
                    else
                    {
                        e.Row.Background = GlobalProperty.Instance().LineConfirmNotClose;
                    }
                }
            }
        }

        /// <summary>
        /// Checks the header in a fixed order (code, order date, supplier, warehouse), shows one
        /// alert for the first failure and returns false. On success it copies the combos' selected
        /// objects, the user and time stamp and the grid rows into the model. Any exception is
        /// logged and returns false; save shows its own validation alert after a false, so a failed
        /// check produces two popups.
        /// </summary>
        public Boolean Validate()
        {
            try
            {
                // The grid filter is cleared first, before any check, so every line is visible
                // again whatever the outcome.
                _dtgOrderLine.ClearFilter();

                if (StringExtender.IsNullOrEmpties(_txtOrderCode.Text))
                {
                    PopUp Popup = new PopUp(TypePopUp.AlertOK, Labels.OrderCodeNotValid, null, TextBlockDictionary.Standard);
                    Popup.ShowEx();

                    return false;
                }

                if (!_dtpDateOrder.SelectedDate.HasValue)
                {
                    PopUp Popup = new PopUp(TypePopUp.AlertOK, Labels.DateOrderNotValid, null, TextBlockDictionary.Standard);
                    Popup.ShowEx();

                    return false;
                }

                // A supplier counts as missing when nothing is selected or the value converts to
                // 0; the warehouse check below uses the same rule.
                if (_cmbSupplier.SelectedValue == null || _cmbSupplier.SelectedValue.ToInt() == 0)
                {
                    PopUp Popup = new PopUp(TypePopUp.AlertOK, Labels.SupplierNotValid, null, TextBlockDictionary.Standard);
                    Popup.ShowEx();

                    return false;
                }

                if (_cmbWarehouse.SelectedValue == null || _cmbWarehouse.SelectedValue.ToInt() == 0)
                {
                    PopUp Popup = new PopUp(TypePopUp.AlertOK, Labels.WarehouseNotValid, null, TextBlockDictionary.Standard);
                    Popup.ShowEx();

                    return false;
                }

                // Direct casts: an item of another type throws here and ends in the catch as a
                // false result.
                _currModel.Supplier = (SupplierModel)_cmbSupplier.SelectedItem;
                _currModel.Warehouse = (WarehouseModel)_cmbWarehouse.SelectedItem;

                _currModel.UpdateBy = GlobalProperty.Instance().User;
                _currModel.UpdateDate = DateTime.Now;

                // The model's lines are taken from the grid, so edits made since the last
                // updateHeader are saved as well.
                _currModel.OrderLinesItem = _dtgOrderLine.ItemsSource.Cast<OrderLineItemModel>().ToArray();

                return true;
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// Builds the filter the supplier provider asks for on each load: an empty society text
        /// until the combo exists, then whatever the user has typed into it.
        /// </summary>
        private SuppliersFilter getFilterSupp()
        {
            SuppliersFilter res = new SuppliersFilter("", null, false, false);

            if (_cmbSupplier != null)
            {
                res.Society = _cmbSupplier.Text;
            }

            return res;
        }

        /// <summary>
        /// Same pattern for warehouses: no text until the combo exists, then the combo's current
        /// text.
        /// </summary>
        private WarehouseFilter getFilterWarehouse()
        {
            WarehouseFilter res = new WarehouseFilter();

            if (_cmbWarehouse != null)
            {
                res.Warehouse = _cmbWarehouse.Text;
            }

            return res;
        }

        /// <summary>
        /// Opens the selected line's item in the item wizard and, after an OK, saves the item and
        /// refreshes the line from it. When the selection is not an order line or its item cannot
        /// be loaded, it opens a blank item instead. A null selection does nothing.
        /// </summary>
        private void btnGoItem_OnClick(object sender, RoutedEventArgs e)
        {
            if (_dtgOrderLine.SelectedItem != null)
            {
                if (_dtgOrderLine.SelectedItem != CollectionView.NewItemPlaceholder)
                {
                    OrderLineItemModel orderLine = _dtgOrderLine.SelectedItem as OrderLineItemModel;

                    if (orderLine != null)
                    {
                        // Only the line's ItemID is used; an empty result falls through to the
                        // new-item wizard below instead of returning.
                        ItemModel tmp = _service.GetItem(orderLine.ItemID, new ItemsFilter(false, false, true)).ItemModel;

                        if (tmp != null)
                        {
                            Wizard_Item wOrder = new Wizard_Item(tmp, tmp.ItemCode + " - " + tmp.ShortDescription, _client, _service);

                            PageWizard Popup = new PageWizard(this, wOrder, Labels.Items, Labels.Items_Img, UtilityModules.CanSave);

                            // After OK the item is posted and read back, so the line copies the
                            // server's stored values rather than the wizard's.
                            if (Popup.ShowDialog().Value)
                            {
                                if (Popup.TryGetModel<ItemModel>(out tmp))
                                {
                                    AddOrUpdateItemResponse response = _service.AddOrUpdateItem(tmp);

                                    if (response.Result)
                                    {
                                        tmp = _service.GetItem(tmp.ID, new ItemsFilter(false, false, true))?.ItemModel;

                                        // The line is refreshed only while the order is neither
                                        // sent nor to send; otherwise the item is still saved, but
                                        // the order line keeps its old description, measures and
                                        // price.
                                        if (tmp != null && !_currModel.Sent && !_currModel.ToSend)
                                        {
                                            orderLine.Description = tmp.Description;
                                            orderLine.Department = tmp.Department;
                                            orderLine.UM = tmp.UM;

                                            orderLine.PxC = tmp.PxC;
                                            orderLine.CxS = tmp.CxS;
                                            orderLine.SxP = tmp.SxP;

                                            // The price is the PriceTable entry for the configured
                                            // DefaultPriceGroup; with no table or no entry for
                                            // that group the line's price becomes 0.
                                            orderLine.DefaultPrice = tmp?.PriceTable?.FirstOrDefault(f => f.PriceGroupID == _serverConfig.DefaultPriceGroup)?.Price ?? 0;

                                            orderLine.DataChanged();
                                        }
                                    }
                                    else
                                    {
                                        PopUp popUp = new PopUp(TypePopUp.Error, Labels.AddOrUpdateError, this, TextBlockDictionary.PopUpMessage);
                                        popUp.ShowEx();
                                    }

                                }
                            }

                            return;
                        }
                    }
                }

                // Reached for the new-row placeholder, a non-line selection or a line whose item
                // could not be loaded. The new item is saved on the server but is not added to the
                // order.
                Wizard_Item wNewItem = new Wizard_Item(new ItemModel(), Labels.NewItem, _client, _service);

                PageWizard popupNewItem = new PageWizard(this, wNewItem, Labels.Items, Labels.Items_Img, UtilityModules.CanSave);

                if (popupNewItem.ShowDialog().Value)
                {
                    if (popupNewItem.TryGetModel<ItemModel>(out ItemModel tmp))
                    {
                        AddOrUpdateItemResponse response = _service.AddOrUpdateItem(tmp);

                        if (!response.Result)
                        {
                            PopUp popUp = new PopUp(TypePopUp.Error, Labels.AddOrUpdateError, this, TextBlockDictionary.PopUpMessage);
                            popUp.ShowEx();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Applies the promo colours as each row is created; the rule is the same as in
        /// dtgOrderLine_CellEditEnding.
        /// </summary>
        private void dtgOrderLine_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            OrderLineItemModel row = e.Row.Item as OrderLineItemModel;

            if (row != null)
            {
                if (row.InPromo)
                {
                    if (row.SellPromo)
                    {
                        e.Row.Background = GlobalProperty.Instance().LineConfirmedAndClose;
                    }
                    else
                    {
                        e.Row.Background = GlobalProperty.Instance().LineConfirmNotClose;
                    }
                }
            }
        }

        /// <summary>
        /// Asks the server for a new order code only for an unsaved order (ID 0); a saved order
        /// keeps its code. Failures are logged with no message to the user.
        /// </summary>
        private void btnTakeCode_Clic(object sender, RoutedEventArgs e)
        {
            try
            {
                if (_currModel.ID == 0)
                {
                    _currModel.OrderCode = _service.GetOrderCode();
                    _currModel.DataChanged();
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// With an order date and a selected supplier, the expected receipt date becomes order date
        /// plus the supplier's LeadTime: an order on the 10th with a three-day lead time expects
        /// receipt on the 13th. A cleared date or no supplier leaves it unchanged.
        /// </summary>
        private void dtpDateOrder_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_dtpDateOrder.SelectedDate != null)
            {
                SupplierModel supp = _cmbSupplier.SelectedItem as SupplierModel;

                if (supp != null)
                {
                    _currModel.DateRecivedExp = _dtpDateOrder.SelectedDate + supp.LeadTime;

                    _currModel.DataChanged();
                }
            }
        }

        /// <summary>
        /// Blocks changing the supplier once the grid has lines: it clears _handleSelection, puts
        /// the removed supplier back and shows an alert. Putting it back raises SelectionChanged
        /// again; that nested call skips the block and sets the flag back to true, and this call
        /// then returns.
        /// </summary>
        private void cmbSupplier_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_handleSelection)
            {
                // RemovedItems is empty on the very first selection, so an order's initial
                // supplier is always accepted here.
                if (_dtgOrderLine != null && _dtgOrderLine.Items.Count > 1 && e.RemovedItems.Count > 0)
                {
                    _handleSelection = false;
                    ((ComboBox)sender).SelectedValue = (e.RemovedItems[0] as SupplierModel).ID;

                    PopUp Popup = new PopUp(TypePopUp.AlertOK, Labels.ImpossibleChangeSupplier, null, TextBlockDictionary.PopUpMessage);
                    Popup.ShowEx();
                    return;
                }
                else
                {
                    // An accepted supplier is copied into the model at once and the expected
                    // receipt date is recomputed from its lead time.
                    SupplierModel supp = _cmbSupplier.SelectedItem as SupplierModel;

                    if (supp != null)
                    {
                        if (_dtpDateOrder.SelectedDate != null)
                        {
                            // The expected receipt date is the order date plus the supplier's
                            // lead time, as in the date-changed handler.
                            _currModel.DateRecivedExp = _dtpDateOrder.SelectedDate + supp.LeadTime;
                        }

                        _currModel.Supplier = supp;
                    }
                }
            }
            // Reached on every path except the blocking one; it re-arms handling after the nested
            // call that a restore causes.
            _handleSelection = true;
        }

        /// <summary>
        /// Same lock as the supplier handler, but the old warehouse is restored silently, with no
        /// alert.
        /// </summary>
        private void cmbWarehouse_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_handleSelection)
            {
                if (_dtgOrderLine != null && _dtgOrderLine.Items.Count > 1 && e.RemovedItems.Count > 0)
                {
                    _handleSelection = false;
                    ((ComboBox)sender).SelectedValue = (e.RemovedItems[0] as WarehouseModel).ID;
                    return;
                }
                else
                {
                    WarehouseModel warehouse = _cmbWarehouse.SelectedItem as WarehouseModel;

                    if (warehouse != null)
                    {
                        _currModel.Warehouse = warehouse;
                    }
                }
            }
            _handleSelection = true;
        }

        /// <summary>
        /// F1 on a selected line opens a helper for the current column: on SuppRef a reference
        /// lookup for the order's supplier and warehouse, seeded with the line's reference; on
        /// Packages the package calculator. Any F1 is marked handled, so the grid does not process
        /// it.
        /// </summary>
        private void dtgOrderLine_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.Key == Key.F1)
                {
                    e.Handled = true;

                    DataGrid dtg = sender as DataGrid;
                    if (dtg != null)
                    {
                        OrderLineItemModel orderLine = dtg.SelectedItem as OrderLineItemModel;

                        if (orderLine != null)
                        {
                            DataGridTextColumnCustom col = dtg.CurrentColumn as DataGridTextColumnCustom;
                            if (col != null)
                            {
                                if (col.Name == "SuppRef")
                                {
                                    // _currModel.Supplier is read without a check, so F1 before a
                                    // supplier is chosen throws and the outer catch only logs it.
                                    DiscoveryItemReference discovery = new DiscoveryItemReference(SelectionMode.Single, _client, _currModel.Supplier.ID, _currModel.Warehouse?.ID, orderLine.SuppRef ?? "");
                                    discovery.ShowEx();
                                    if (discovery != null)
                                    {
                                        if (discovery.DialogResult.GetValueOrDefault())
                                        {
                                            // populateOrderLine zeroes the line totals and this
                                            // path does not recompute them; they are set again
                                            // when the row edit is committed.
                                            populateOrderLine(orderLine, discovery.SelectedItem);
                                        }
                                    }
                                }
                                else if (col.Name == "Packages")
                                {
                                    // A 0 from the calculator (cancelled) leaves the line as it was.
                                    int packages = calculatePackage();
                                    if (packages != 0)
                                    {
                                        // updateRow recomputes quantity and totals for the
                                        // selected line, the same line the calculator took its
                                        // measures from.
                                        orderLine.Packages = packages;
                                        updateRow();
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// Opens the package calculator and returns the package count the user confirmed. It
        /// returns 0 on cancel or if the text is not a whole number, and the caller then keeps the
        /// line as it was.
        /// </summary>
        private int calculatePackage()
        {
            PopUp popUp = new PopUp(TypePopUp.Custom, Labels.CalculatePackage, this, TextBlockDictionary.PopUpMessage);

            // The boxes go into fields because updateCalcQuantity, their TextChanged handler,
            // reads all four through them.
            _txtPallet = CiD.AddTextBox(popUp.ControlWrapPanel, Labels.Pallets, TextBoxDictionary.StandardSingleRow, LabelDictionary.ViewTemplate);
            _txtPallet.TextChanged += updateCalcQuantity;
            // Each box's Name is the key updateCalcQuantity switches on, so the names must match
            // its case labels.
            _txtPallet.Name = "Pallets";

            _txtLayer = CiD.AddTextBox(popUp.ControlWrapPanel, Labels.Layers, TextBoxDictionary.StandardSingleRow, LabelDictionary.ViewTemplate);
            _txtLayer.TextChanged += updateCalcQuantity;
            _txtLayer.Name = "Layers";

            _txtPackage = CiD.AddTextBox(popUp.ControlWrapPanel, Labels.Packages, TextBoxDictionary.StandardSingleRow, LabelDictionary.ViewTemplate);
            _txtPackage.TextChanged += updateCalcQuantity;
            _txtPackage.Name = "Packages";

            _txtQuantity = CiD.AddTextBox(popUp.ControlWrapPanel, Labels.Quantity, TextBoxDictionary.StandardSingleRow, LabelDictionary.ViewTemplate);
            // Quantity is only ever computed, never typed.
            _txtQuantity.IsReadOnly = true;
            _txtQuantity.Name = "Quantity";

            // The calculator starts at one package, set once all four boxes exist, so the other
            // boxes are filled in at once.
            _txtPackage.Text = "1";

            // Focusing and selecting the whole text means the first keystroke replaces the
            // starting 1.
            _txtPackage.Focus();
            _txtPackage.Select(0, _txtPackage.Text.Length);

            popUp.ShowEx();

            if (popUp.DialogResult.GetValueOrDefault())
            {
                if (int.TryParse(_txtPackage.Text, out int res))
                {
                    return res;
                }
            }

            return 0;
        }

        /// <summary>
        /// Recomputes the other calculator boxes from the one just typed in, using the selected
        /// line's measures: quantity = packages × PxC, packages = layers × CxS, layers = pallets ×
        /// SxP. With no selected order line nothing is computed.
        /// </summary>
        private void updateCalcQuantity(object sender, RoutedEventArgs e)
        {
            if (!_buildPackages)
            {
                OrderLineItemModel orderline = _dtgOrderLine.SelectedItem as OrderLineItemModel;

                if (orderline != null)
                {
                    TextBox textBox = sender as TextBox;

                    if (textBox != null)
                    {
                        // The guard is set before writing to the other boxes, whose TextChanged
                        // events would otherwise call back into this method.
                        _buildPackages = true;
                        switch (textBox.Name)
                        {
                            // With SxP 4, CxS 10 and PxC 6, typing 2 pallets gives 8 layers, 80
                            // packages and quantity 480.
                            case "Pallets":
                                if (int.TryParse(_txtPallet.Text, out int pal))
                                {
                                    _txtLayer.Text = (pal * orderline.SxP).ToString();
                                    _txtPackage.Text = (pal * orderline.SxP * orderline.CxS).ToString();
                                    _txtQuantity.Text = (pal * orderline.SxP * orderline.CxS * orderline.PxC).ToString();
                                }
                                else
                                {
                                    // Text that is not a whole number empties all four boxes,
                                    // including the one being typed in; the guard keeps those
                                    // writes from re-entering.
                                    _txtPallet.Text = "";
                                    _txtLayer.Text = "";
                                    _txtPackage.Text = "";
                                    _txtQuantity.Text = "";
                                }

                                break;
                            // From layers, pallets become a fraction shown with up to two
                            // decimals: with SxP 4, CxS 10 and PxC 6, 6 layers give 1.5 pallets,
                            // 60 packages and quantity 360.
                            case "Layers":
                                if (int.TryParse(_txtLayer.Text, out int lay))
                                {
                                    _txtPallet.Text = ((double)lay / (double)orderline.SxP).ToString("0.##");
                                    _txtPackage.Text = (lay * orderline.CxS).ToString();
                                    _txtQuantity.Text = (lay * orderline.CxS * orderline.PxC).ToString();
                                }
                                else
                                {
                                    _txtPallet.Text = "";
                                    _txtLayer.Text = "";
                                    _txtPackage.Text = "";
                                    _txtQuantity.Text = "";
                                }
                                break;
                            // From packages, pallets and layers are fractions: with SxP 4, CxS 10
                            // and PxC 6, 30 packages give 0.75 pallets, 3 layers and quantity 180.
                            case "Packages":
                                if (int.TryParse(_txtPackage.Text, out int pack))
                                {
                                    _txtPallet.Text = ((double)pack / (double)(orderline.SxP * orderline.CxS)).ToString("0.##");
                                    _txtLayer.Text = ((double)pack / (double)orderline.CxS).ToString("0.##");
                                    _txtQuantity.Text = (pack * orderline.PxC).ToString();
                                }
                                else
                                {
                                    _txtPallet.Text = "";
                                    _txtLayer.Text = "";
                                    _txtPackage.Text = "";
                                    _txtQuantity.Text = "";
                                }
                                break;
                        }
                        _buildPackages = false;
                    }
                }
            }
        }

        /// <summary>
        /// Copies a supplier reference view onto a line: measures, item, reference, description,
        /// department, promo flag and promo cost, unit cost, VAT, stock and sell price. Packages
        /// and Quantity keep their values, so callers may set them first, and both totals are set
        /// to 0 for the caller to recompute.
        /// </summary>
        private void populateOrderLine(OrderLineItemModel orderLine, ViewItemReferenceModel itemRef)
        {
            // Unit cost is the list price, or the last price when the list price is 0: list 0 and
            // last 3.20 give 3.20, list 4.00 and last 3.20 give 4.00.
            double? price = itemRef.ListPrice == 0 ? itemRef.LastPrice : itemRef.ListPrice;

            orderLine.PxC = itemRef.PxC;
            orderLine.CxS = itemRef.CxS;
            orderLine.SxP = itemRef.SxP;
            orderLine.ItemID = itemRef.ItemId.GetValueOrDefault();
            orderLine.UM = itemRef.UM;
            orderLine.SuppRef = itemRef.Reference;
            orderLine.Description = itemRef.Description;
            orderLine.Department = itemRef.Department;
            orderLine.InPromo = itemRef.InPromoBuy;
            orderLine.UnitCostPromo = itemRef.PricePromoBuy;
            orderLine.UnitCost = price.GetValueOrDefault();
            orderLine.Vat = itemRef.VatValue.GetValueOrDefault();
            orderLine.Packages = orderLine.Packages;
            orderLine.Quantity = orderLine.Quantity;
            orderLine.TotalCostNoVat = 0;
            orderLine.TotalCostVat = 0;

            orderLine.DefaultStock = itemRef.Quantity;
            orderLine.DefaultPrice = itemRef.Price;
            orderLine.Department = itemRef.Department;

            orderLine.DataChanged();
        }

        /// <summary>
        /// Resolves the typed reference when its cell loses focus. It first looks for a supplier
        /// reference for the order's supplier and warehouse; failing that it looks for an item by
        /// the same text and, with the user's consent, creates a supplier reference for it and
        /// looks that up. A match fills the whole line with one package; no match clears the line's
        /// IDs. Totals are recomputed either way.
        /// </summary>
        private void onLostFocusSuppRef(object sender, RoutedEventArgs e)
        {
            try
            {
                TextBox textBox = sender as TextBox;
                if (textBox != null)
                {
                    // Nothing happens before a supplier is chosen, since every lookup and any new
                    // reference are tied to it.
                    if (_currModel?.Supplier?.ID != null)
                    {
                        OrderLineItemModel orderLine = _dtgOrderLine.SelectedItem as OrderLineItemModel;
                        if (orderLine != null)
                        {
                            // Surrounding spaces are trimmed, and the same text goes into both
                            // text arguments of the lookup.
                            string sup_ref = textBox.Text.Trim();

                            ViewItemReferenceModel suppRef = _service.GetViewItemReference(_currModel.Supplier.ID, _currModel._warehouseId, sup_ref, null, sup_ref);

                            if (suppRef == null)
                            {
                                ViewItemModel item = _service.GetViewItem(null, sup_ref, sup_ref);

                                if (item != null)
                                {
                                    PopUp popUp = new PopUp(TypePopUp.AlertYesNo, Labels.DoYouWantAssociatedItemToSupp, this, TextBlockDictionary.PopUpMessage);
                                    popUp.ShowEx();

                                    // Answering no, cancelling the code prompt or leaving it empty
                                    // returns early, leaving the line and its totals untouched.
                                    if (!popUp.DialogResult.GetValueOrDefault())
                                    {
                                        return;
                                    }

                                    popUp = new PopUp(TypePopUp.Custom, Labels.InsertSuppCode, this, TextBlockDictionary.PopUpMessage);
                                    TextBox text = CiD.AddTextBox(popUp.ControlWrapPanel, Labels.Reference, TextBoxDictionary.StandardSingleRow);
                                    // The prompt is prefilled with the item's own code, so
                                    // accepting it unchanged makes the item code the supplier's
                                    // reference.
                                    text.Text = item.ItemCode;
                                    popUp.ShowEx();

                                    if (!popUp.DialogResult.GetValueOrDefault() || text.Text.IsNullOrEmpties())
                                    {
                                        return;
                                    }

                                    // The new reference is stored for the order's supplier with
                                    // its list, last, average and promo prices at 0 and no promo.
                                    SupplierReferenceModel model = new SupplierReferenceModel()
                                    {
                                        CreatedBy = GlobalProperty.Instance().User,
                                        CreationDate = DateTime.Now,
                                        InPromo = false,
                                        ItemCode = item.ItemCode,
                                        Reference = text.Text,
                                        UpdateBy = GlobalProperty.Instance().User,
                                        UpdateDate = DateTime.Now,
                                        AvgPrice = 0,
                                        SupplierId = _currModel._suppId,
                                        ItemID = item.ID,
                                        LastPrice = 0,
                                        ListPrice = 0,
                                        PricePromo = 0
                                    };

                                    // A null model in the response counts as a failure: the user
                                    // sees an error and the line stays as it was.
                                    model = _service.AddSuppReference(model).SupplierReferenceModel;

                                    if (model == null)
                                    {
                                        popUp = new PopUp(TypePopUp.Error, Labels.AddOrUpdateError, this, TextBlockDictionary.PopUpMessage);
                                        popUp.ShowEx();

                                        return;
                                    }

                                    // The new reference is read back through the same view lookup,
                                    // by reference text only, and then fills the line below like
                                    // any match.
                                    suppRef = _service.GetViewItemReference(_currModel.Supplier.ID, _currModel._warehouseId, model.Reference);
                                }
                            }

                            if (suppRef != null)
                            {
                                orderLine.PxC = suppRef.PxC;
                                orderLine.SxP = suppRef.SxP;
                                orderLine.CxS = suppRef.CxS;
                                orderLine.ItemID = suppRef.ItemId.GetValueOrDefault();
                                orderLine.SuppRefID = suppRef.ID;
                                orderLine.SuppRef = suppRef.Reference;
                                orderLine.Description = suppRef.Description;
                                orderLine.InPromo = suppRef.InPromoBuy;
                                orderLine.SellPromo = suppRef.InPromoSell;
                                orderLine.UM = suppRef.UM;
                                orderLine.UnitCost = suppRef.ListPrice == 0 ? suppRef.LastPrice : suppRef.ListPrice;
                                orderLine.UnitCostPromo = suppRef.PricePromoBuy;
                                // VatValue is read with .Value, so a reference without VAT throws
                                // here; the catch logs it and marks the event handled.
                                orderLine.Vat = suppRef.VatValue.Value;
                                orderLine.Department = suppRef.Department;
                                orderLine.DefaultStock = suppRef.Quantity.GetValueOrDefault();
                                orderLine.DefaultPrice = suppRef.Price;
                                orderLine.SellPromoPrice = suppRef.SellPricePromo;
                                // A match always resets the line to one package with Quantity = 1
                                // × PxC; for PxC 12 that is a quantity of 12.
                                orderLine.Packages = 1;
                                orderLine.Quantity = (double)(orderLine.Packages * orderLine.PxC);

                            }
                            else
                            {
                                // An unknown reference clears the row's reference and item IDs,
                                // so its row commit refuses it until a known reference is typed.
                                orderLine.SuppRefID = 0;
                                orderLine.ItemID = 0;
                            }

                            // Totals follow the promo rule of updateTotalRow; for a cleared line
                            // they are computed from the prices it still holds.
                            updateTotalRow(orderLine);

                            orderLine.DataChanged();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Shared by the packages column's text changes and the unit cost column's lost focus;
        /// either way the selected line is recomputed.
        /// </summary>
        private void onTextPackChanged(object sender, EventArgs e)
        {
            updateRow();
        }

        /// <summary>
        /// Recomputes the selected line: Quantity = Packages × PxC, then both totals. Unlike
        /// onTextQtnChanged it does this for balance-weight units too, so a weighed line's typed
        /// quantity is overwritten.
        /// </summary>
        private void updateRow()
        {
            OrderLineItemModel orderLine = _dtgOrderLine.SelectedItem as OrderLineItemModel;
            if (orderLine != null)
            {
                orderLine.Quantity = (double)(orderLine.Packages * orderLine.PxC);

                updateTotalRow(orderLine);

                orderLine.DataChanged();
            }
        }

        /// <summary>
        /// Uses the promo unit cost when InPromo is set, the normal unit cost otherwise, with Vat
        /// as a fraction: unit cost 2.50, quantity 12 and Vat 0.22 give 30.00 without VAT and 36.60
        /// with VAT.
        /// </summary>
        private void updateTotalRow(OrderLineItemModel row)
        {
            if (row.InPromo)
            {
                row.TotalCostNoVat = row.UnitCostPromo * row.Quantity;
                row.TotalCostVat = row.UnitCostPromo * row.Quantity * (1 + row.Vat);
            }
            else
            {
                row.TotalCostNoVat = row.UnitCost * row.Quantity;
                row.TotalCostVat = row.UnitCost * row.Quantity * (1 + row.Vat);
            }
        }

        /// <summary>
        /// Runs when the quantity cell loses focus. Only balance-weight units keep the typed
        /// quantity; every other unit gets Packages × PxC back. Both totals then follow the same
        /// promo rule as updateTotalRow.
        /// </summary>
        private void onTextQtnChanged(object sender, EventArgs e)
        {
            OrderLineItemModel orderLine = _dtgOrderLine.SelectedItem as OrderLineItemModel;

            if (orderLine != null)
            {
                if (!orderLine.UM.GetUMsAttribute().IsBalanceWeight)
                {
                    orderLine.Quantity = (double)(orderLine.Packages * orderLine.PxC);
                }


                if (orderLine.InPromo)
                {
                    orderLine.TotalCostNoVat = orderLine.UnitCostPromo * orderLine.Quantity;
                    orderLine.TotalCostVat = orderLine.UnitCostPromo * orderLine.Quantity * (1 + orderLine.Vat);
                }
                else
                {
                    orderLine.TotalCostNoVat = orderLine.UnitCost * orderLine.Quantity;
                    orderLine.TotalCostVat = orderLine.UnitCost * orderLine.Quantity * (1 + orderLine.Vat);
                }

                orderLine.DataChanged();
            }
        }

        private void onSelectValueChangedSuppRef(object sender, SelectionChangedEventArgs e)
        {
            ComboBox combo = sender as ComboBox;
            if (combo != null)
            {
                SupplierReferenceModel suppRef = combo.SelectedItem as SupplierReferenceModel;
                if (suppRef != null)
                {
                    OrderLineItemModel orderLineItem = _dtgOrderLine.SelectedItem as OrderLineItemModel;
                    if (orderLineItem != null)
                    {
                        orderLineItem.SuppRef = suppRef.Reference;
                        orderLineItem.ItemID = suppRef.ItemID;
                        orderLineItem.Description = suppRef.Description;
                        orderLineItem.Vat = orderLineItem.Vat;
                        orderLineItem.UnitCost = suppRef.ListPrice;
                        orderLineItem.DataChanged();
                    }
                }
            }
        }

        /// <summary>
        /// On a committed row edit, refuses the commit when the user rejects a repeated item or the
        /// row has no resolved reference, and otherwise recomputes the row's totals. Exceptions are
        /// logged and rethrown to the grid.
        /// </summary>
        private void dtgOrderLine_RowEditEnding(object sender, DataGridRowEditEndingEventArgs e)
        {
            try
            {
                if (e.EditAction == DataGridEditAction.Commit)
                {
                    object row = e.Row.Item;
                    OrderLineItemModel orderLien = row as OrderLineItemModel;

                    if (orderLien != null)
                    {
                        // The count includes the edited row itself, so more than one means another
                        // line already has this ItemID. Answering yes keeps the duplicate; only an
                        // explicit No cancels, so closing the prompt keeps it too.
                        if (_dtgOrderLine.ItemsSource.Cast<OrderLineItemModel>().Count(c => c.ItemID == orderLien.ItemID) > 1)
                        {
                            PopUp popup = new PopUp(TypePopUp.AlertYesNo, Labels.ItemAlreadyInsert, null, TextBlockDictionary.PopUpMessage);
                            popup.ShowEx();

                            if (popup.DialogResult == false)
                            {
                                e.Cancel = true;
                                return;
                            }
                        }

                        // A committed row needs a reference ID, a reference text and an item ID;
                        // onLostFocusSuppRef sets all three on a match and clears both IDs on a
                        // miss, so an unresolved row cannot be committed.
                        if (orderLien.SuppRefID == 0 || StringExtender.IsNullOrEmpties(orderLien.SuppRef) || orderLien.ItemID == 0)
                        {
                            PopUp popup = new PopUp(TypePopUp.AlertOK, Labels.ItemCodeNotValid, null, TextBlockDictionary.PopUpMessage);
                            popup.ShowEx();

                            e.Cancel = true;
                            return;
                        }

                        double price;

                        if (orderLien.InPromo)
                        {
                            price = orderLien.UnitCostPromo;
                        }
                        else
                        {
                            price = orderLien.UnitCost;
                        }

                        orderLien.TotalCostNoVat = orderLien.Quantity * price;
                        orderLien.TotalCostVat = orderLien.Quantity * price * (1 + orderLien.Vat);

                        if (orderLien.InPromo)
                        {
                            orderLien.TotalCostNoVat = orderLien.UnitCostPromo * orderLien.Quantity;
                            orderLien.TotalCostVat = orderLien.UnitCostPromo * orderLien.Quantity * (1 + orderLien.Vat);
                        }
                        else
                        {
                            orderLien.TotalCostNoVat = orderLien.UnitCost * orderLien.Quantity;
                            orderLien.TotalCostVat = orderLien.UnitCost * orderLien.Quantity * (1 + orderLien.Vat);
                        }
                    }
                }

                // Also runs for edit endings that are not commits, such as a cancelled edit; only
                // the two refused commits above return before it.
                updateHeader();
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                throw;
            }
        }

        /// <summary>
        /// Rebuilds the header from the grid rows: totals with and without VAT, an item count and a
        /// weight, and copies the rows into the model. Balance-weight lines add their packages to
        /// the count and their quantity to the weight; other lines add their quantity as an
        /// integer. A weighed line of 3 packages and 1.25 plus a normal line of quantity 12 give 15
        /// items and weight 1.25. Money is rounded to 2 decimals, weight to 3.
        /// </summary>
        private void updateHeader()
        {
            try
            {
                Double? totalCost = 0;
                Double? totalNoVat = 0;
                Double? weight = 0;
                Int32 pieces = 0;

                foreach (object obj in _dtgOrderLine.ItemsSource)
                {
                    OrderLineItemModel item = obj as OrderLineItemModel;

                    // Entries that are not order lines are skipped.
                    if (item == null)
                    {
                        continue;
                    }

                    totalCost += item.TotalCostVat;
                    totalNoVat += item.TotalCostNoVat;

                    if (item.UM.GetUMsAttribute().IsBalanceWeight)
                    {
                        pieces += item.Packages;
                        weight += item.Quantity;
                    }
                    else
                    {
                        pieces += item.Quantity.ToInt();
                    }
                }

                // Copied after the loop, so the model's array always matches the rows that were
                // summed.
                _currModel.OrderLinesItem = _dtgOrderLine.ItemsSource.Cast<OrderLineItemModel>().ToArray();

                _currModel.TotalItems = pieces;
                _currModel.TotalItemsWeight = Math.Round(weight.Value, 3);
                _currModel.TotalNoVat = Math.Round(totalNoVat.Value, 2);
                _currModel.TotalVat = Math.Round(totalCost.Value, 2);

                _currModel.DataChanged();
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// Asks for the export type, with only CSV and Excel on offer, and dispatches to the
        /// matching writer. A cancelled prompt does nothing; any failure is logged and shown with
        /// the exception's message.
        /// </summary>
        private void export_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                PopUp popUp = new PopUp(TypePopUp.Custom, Labels.Export, this, TextBlockDictionary.PopUpMessage);
                ComboBox type = CiD.AddComboBox(popUp.ControlWrapPanel, Labels.ExportType, LabelDictionary.ExportCombo, ComboboxDictionary.StandardSingleRow);
                CiD.AddSourceEnum(type, typeof(ExportType), (int)ExportType.CSV, (int)ExportType.Excel);

                popUp.ShowEx();

                if (popUp.DialogResult == false)
                {
                    return;
                }

                switch (type.SelectedValue.ToInt().ToEnum<ExportType>())
                {
                    case ExportType.CSV:
                        exportCsv();
                        break;
                    case ExportType.Excel:
                        exportExcel();
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                new PopUp(TypePopUp.Error, ex.Message, null, TextBlockDictionary.Standard).ShowEx();
            }
        }

        /// <summary>
        /// Writes a semicolon-separated file with one header row, then one row per model line:
        /// reference, description, packages, quantity, unit cost, promo cost, VAT and total with
        /// VAT, each value followed by a semicolon. It reads _currModel.OrderLinesItem, which
        /// Validate and updateHeader keep in step with the grid.
        /// </summary>
        private void exportCsv()
        {
            List<String> lines = new List<string>();

            String linea = "";
            linea += "Reference;";
            linea += "Description;";
            linea += "Packages;";
            linea += "Quantity;";
            linea += "UnitCost;";
            linea += "UnitCostPromo;";
            linea += "Vat;";
            linea += "TotalCostVat;";

            lines.Add(linea);

            foreach (OrderLineItemModel item in _currModel.OrderLinesItem)
            {
                linea = "";
                linea += item.SuppRef + ";";
                linea += item.Description + ";";
                // Numbers use two decimals in the current culture's format, so 3 packages appear
                // as 3.00, or 3,00 where the culture uses a comma.
                linea += item.Packages.ToString("0.00") + ";";
                linea += item.Quantity.ToString("0.00") + ";";
                linea += item.UnitCost.ToString("0.00") + ";";
                linea += item.UnitCostPromo.ToString("0.00") + ";";
                linea += item.Vat.ToString("0.00") + ";";
                linea += item.TotalCostVat.ToString("0.00") + ";";

                lines.Add(linea);
            }

            using (System.Windows.Forms.SaveFileDialog saveFileDialog = new System.Windows.Forms.SaveFileDialog())
            {
                // The suggested file name is the order code; the filter offers .csv files or any
                // file.
                saveFileDialog.Filter = "csv files (*.csv)|*.csv; " + "|All files (*.*)|*.*";
                saveFileDialog.RestoreDirectory = false;
                saveFileDialog.FileName = _currModel.OrderCode;

                if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // WriteAllLines replaces an existing file; the dialog's standard overwrite
                    // prompt is the only confirmation.
                    File.WriteAllLines(saveFileDialog.FileName, lines);

                    PopUp Popup = new PopUp(TypePopUp.Info, Labels.OperationComplete, null, TextBlockDictionary.Standard);
                    Popup.ShowEx();
                }
            }
        }

        /// <summary>
        /// Lets the user pick which OrderLineItemModel fields to export. source is filled with the
        /// type's field descriptors for CultureSupported.it, choose starts empty, both go to the
        /// DoubleList, and after OK choose is what ExportToExcel receives together with a snapshot
        /// of the model's lines.
        /// </summary>
        private void exportExcel()
        {
            var orderLine = _currModel.OrderLinesItem.ToList();

            List<KeyString> source = new List<KeyString>();

            ExportToExcelHelper.ListDescriptorTrue(source, typeof(OrderLineItemModel), CultureSupported.it);

            List<KeyString> choose = new List<KeyString>();

            // constrLine builds each entry the DoubleList shows on either side.
            DoubleList<KeyString> doubleList = new DoubleList<KeyString>(constrLine, source, choose, Labels.DoubleListLeft, Labels.DoubleListRight);

            PopUp popUp = new PopUp(TypePopUp.Custom, Labels.SelectField, this, TextBlockDictionary.PopUpMessage);
            popUp.ControlWrapPanel.Children.Add(doubleList);
            popUp.ShowEx();

            if (popUp.DialogResult == false)
            {
                return;
            }

            ExportToExcelHelper.ExportToExcel(choose, Labels.AddOrder, orderLine);
        }

        /// <summary>
        /// Makes one field-picker entry that carries the KeyString and shows its Value as a label.
        /// </summary>
        private ListViewItemExtended<KeyString> constrLine(KeyString keyString)
        {
            ListViewItemExtended<KeyString> elit = new ListViewItemExtended<KeyString>(null, keyString)
            {
                Content = CiD.AddLabel(null, keyString.Value, LabelDictionary.DoubleListKeyStringValue)
            };

            return elit;
        }

        /// <summary>
        /// A sent order cannot be deleted. A saved one is deleted on the server after confirmation,
        /// and the page closes only if that succeeds; an unsaved one exists only here and just
        /// closes.
        /// </summary>
        private void delete_Click(object sender, RoutedEventArgs e)
        {
            if (_currModel.Sent)
            {
                new PopUp(TypePopUp.AlertOK, Labels.OrderSentYet, null, TextBlockDictionary.Standard).ShowEx();
                return;
            }

            if (_currModel.ID != 0)
            {
                PopUp Popup = new PopUp(TypePopUp.AlertYesNo, Labels.ConfirmDeleteDoc, this, TextBlockDictionary.Standard);
                Popup.ShowEx();

                if (Popup.DialogResult == false)
                {
                    return;
                }

                if (!_service.DeleteOrders(new OrderModel[] { _currModel }).Result)
                {
                    Popup = new PopUp(TypePopUp.Error, Labels.DeleteError, null, TextBlockDictionary.Standard);
                    Popup.ShowEx();
                    return;
                }
            }

            Close();
        }

        /// <summary>
        /// Saving an order that is sent and not waiting to be sent asks for confirmation first;
        /// every other order saves at once.
        /// </summary>
        private void save_Click(object sender, RoutedEventArgs e)
        {
            if (_currModel.Sent && !_currModel.ToSend)
            {
                PopUp popUp = new PopUp(TypePopUp.AlertYesNo, Labels.YouWantSaveOrderYetSended, null, TextBlockDictionary.PopUpMessage);
                popUp.ShowEx();

                if (popUp.DialogResult == false)
                {
                    return;
                }
            }

            save();
        }

        /// <summary>
        /// Validates, posts the order and, on success, makes the returned OrderModel the page's
        /// model: every header control, the flag-driven buttons and the grid are re-bound to it,
        /// change flags are cleared and the autosave is dropped. Returns false with a popup on a
        /// failed validation or a server error, and false after logging on any exception.
        /// </summary>
        private bool save()
        {
            try
            {
                if (Validate())
                {
                    // The wait cursor covers only the server call; the catch restores the arrow
                    // too, in case the call throws.
                    GlobalStaticMethods.MouseStateWait();

                    AddOrUpdateOrderResponse response = _service.AddOrUpdateOrders(_currModel);

                    GlobalStaticMethods.MouseStateArrow();

                    // A null response counts as a failure, the same as a false Result.
                    if (response?.Result != true)
                    {
                        PopUp popUp = new PopUp(TypePopUp.Error, Labels.AddOrUpdateError, null, TextBlockDictionary.Standard);
                        popUp.ShowEx();

                        return false;
                    }

                    // Any reference held elsewhere to the old model instance no longer receives
                    // changes made in this page, so the header controls are bound to the new one.
                    _currModel = response.OrderModel;
                    CiD.AddBinding(_txtOrderCode, "OrderCode", TextBox.TextProperty, _currModel, BindingMode.TwoWay);
                    CiD.AddBinding(_dtpDateOrder, "DateOrder", DatePicker.SelectedDateProperty, _currModel, BindingMode.TwoWay);
                    CiD.AddBinding(_cmbSupplier, "_suppId", ComboBox.SelectedValueProperty, _currModel, BindingMode.TwoWay, null, null, UpdateSourceTrigger.LostFocus);
                    CiD.AddBinding(_cmbWarehouse, "_warehouseId", ComboBox.SelectedValueProperty, _currModel, BindingMode.TwoWay, null, null, UpdateSourceTrigger.LostFocus);
                    CiD.AddBinding(_chkSent, "Sent", ToggleButton.IsCheckedProperty, _currModel, BindingMode.TwoWay);
                    CiD.AddBinding(_chkToSend, "ToSend", ToggleButton.IsCheckedProperty, _currModel, BindingMode.TwoWay);
                    CiD.AddBinding(_chkInError, "InError", ToggleButton.IsCheckedProperty, _currModel, BindingMode.TwoWay);
                    CiD.AddBinding(_txtDateSent, "_DateSent", TextBox.TextProperty, _currModel, BindingMode.TwoWay);
                    CiD.AddBinding(_txtDateRecived, "_DateRecived", TextBox.TextProperty, _currModel, BindingMode.TwoWay);
                    CiD.AddBinding(_dtpDateRecivedExp, "DateRecivedExp", DatePicker.SelectedDateProperty, _currModel, BindingMode.TwoWay);
                    CiD.AddBinding(_txtTotalItem, "TotalItems", TextBox.TextProperty, _currModel, BindingMode.TwoWay);
                    CiD.AddBinding(_txtTotalNoVat, "TotalNoVat", TextBox.TextProperty, _currModel, BindingMode.TwoWay, null, LR_StringFormat.Currency.ToString());
                    CiD.AddBinding(_txtTotalVat, "TotalVat", TextBox.TextProperty, _currModel, BindingMode.TwoWay, null, LR_StringFormat.Currency.ToString());

                    // The send, undo, abort, load and line-delete buttons and the grid's read-only
                    // state follow the new model's Sent, ToSend and InError flags as well.
                    Func<IMultiValueConverter, MultiBinding> flags = converter =>
                    {
                        MultiBinding b = new MultiBinding { Converter = converter, Mode = BindingMode.OneWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged };
                        b.Bindings.Add(new Binding("Sent") { Source = _currModel });
                        b.Bindings.Add(new Binding("ToSend") { Source = _currModel });
                        b.Bindings.Add(new Binding("InError") { Source = _currModel });
                        return b;
                    };
                    // Only elements that already carry a Visibility binding are re-bound, so the
                    // Device type's Send button, which was created without one, stays unbound.
                    foreach (FrameworkElement flagged in new FrameworkElement[] { _btnSend, _btnLoadPreorder, _btnLoadFromDevice, _btnLoadBuffer, _btnColDelete.ButtonElement })
                    {
                        if (flagged != null && BindingOperations.IsDataBound(flagged, Button.VisibilityProperty))
                        {
                            flagged.SetBinding(Button.VisibilityProperty, flags(new MultiBindConvBoolToVisibility(true, false)));
                        }
                    }
                    _btnUndoSend?.SetBinding(Button.VisibilityProperty, new Binding("Sent") { Source = _currModel, Converter = new BindConvBoolToVisibility(false), UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
                    _btnAbortSend?.SetBinding(Button.VisibilityProperty, new Binding("InError") { Source = _currModel, Converter = new BindConvBoolToVisibility(false), UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
                    _dtgOrderLine.SetBinding(DataGrid.IsReadOnlyProperty, flags(new MultiBindConvBoolToBool(false, false)));

                    // The grid is reloaded from the lines the server returned, not from the rows
                    // it held before.
                    _dtgOrderLine.ItemsSource = response.OrderModel.OrderLinesItem.ToList();

                    _currModel.DataChanged();
                    _currModel.IsChanged = false;
                    // ToList copies only the array, so the IsChanged flags are cleared on the line
                    // objects themselves.
                    _currModel.OrderLinesItem.ToList().ForEach(f => f.IsChanged = false);

                    // Autosave data is dropped only after a successful save; every failure path
                    // above leaves it in place.
                    ClearAutosave();
                }
                else
                {
                    PopUp popUp = new PopUp(TypePopUp.AlertOK, Labels.ErrorValidation, null, TextBlockDictionary.PopUpMessage);
                    popUp.ShowEx();

                    return false;
                }

                PopUp Popup = new PopUp(TypePopUp.Info, Labels.SaveDone, null, TextBlockDictionary.PopUpMessage);
                Popup.ShowEx();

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
        /// After a confirmation whose text depends on whether the order was already sent, sends it
        /// according to CeDiType. None and any type without its own case only mark the order ToSend
        /// and save, undoing the mark if the save fails. The four file-based types write an order
        /// file and run the send command, which only a server client may do; on success they set
        /// Sent, clear ToSend and InError, stamp DateSent and save.
        /// </summary>
        private void btnSend_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                PopUp popUp;

                if (_currModel.Sent)
                {
                    popUp = new PopUp(TypePopUp.AlertYesNo, Labels.YouWantReSentOrder, null, TextBlockDictionary.PopUpMessage);
                    popUp.ShowEx();

                    // Only an explicit No stops; a prompt closed without an answer goes on to
                    // send.
                    if (popUp.DialogResult == false)
                    {
                        return;
                    }
                }
                else
                {
                    popUp = new PopUp(TypePopUp.AlertYesNo, Labels.YouWantSentOrder, null, TextBlockDictionary.PopUpMessage);
                    popUp.ShowEx();

                    if (popUp.DialogResult == false)
                    {
                        return;
                    }
                }

                switch (_serverConfig.CeDiType)
                {
                    case CeDiType.None:
                        _currModel.ToSend = true;
                        _currModel.DataChanged();
                        if (!save())
                        {
                            _currModel.ToSend = false;
                            _currModel.DataChanged();
                            return;
                        }
                        break;
                    // Device checks the token's IsServerClient, not the GlobalProperty flag
                    // CreateButton used, and writes its file with the first writer below, the one
                    // with a six-character store code, a 38-character description and comma
                    // decimals.
                    case CeDiType.Device:
                        if (!GlobalProperty.Instance().Token.IsServerClient)
                        {
                            PopUp Popup = new PopUp(TypePopUp.AlertOK, Labels.ImpossibleSendOrderFromThisMachine, null, TextBlockDictionary.PopUpMessage);
                            Popup.ShowEx();
                            return;
                        }

                        if (costrOrderToSentCrai(_currModel, _serverConfig))
                        {
                            _currModel.ToSend = false;
                            _currModel.InError = false;
                            _currModel.Sent = true;
                            _currModel.DateSent = DateTime.Now;

                            _currModel.DataChanged();

                            // If the file went out but the save fails, the new flags stay on the
                            // in-memory model and only an error is shown; unlike the None branch
                            // they are not rolled back.
                            if (!save())
                            {
                                popUp = new PopUp(TypePopUp.Error, Labels.AddOrUpdateError, null, TextBlockDictionary.PopUpMessage);
                                popUp.ShowEx();
                            }
                        }
                        else
                        {
                            popUp = new PopUp(TypePopUp.Error, Labels.SendOrderOnError, null, TextBlockDictionary.PopUpMessage);
                            popUp.ShowEx();
                        }
                        break;
                    case CeDiType.Ergon:

                        if (!GlobalProperty.Instance().Token.IsServerClient)
                        {
                            PopUp Popup = new PopUp(TypePopUp.AlertOK, Labels.ImpossibleSendOrderFromThisMachine, null, TextBlockDictionary.PopUpMessage);
                            Popup.ShowEx();
                            return;
                        }

                        if (costrOrderToSentErgon(_currModel, _serverConfig))
                        {
                            _currModel.ToSend = false;
                            _currModel.InError = false;
                            _currModel.Sent = true;
                            _currModel.DateSent = DateTime.Now;

                            _currModel.DataChanged();

                            if (!save())
                            {
                                popUp = new PopUp(TypePopUp.Error, Labels.AddOrUpdateError, null, TextBlockDictionary.PopUpMessage);
                                popUp.ShowEx();
                            }
                        }
                        else
                        {
                            popUp = new PopUp(TypePopUp.Error, Labels.SendOrderOnError, null, TextBlockDictionary.PopUpMessage);
                            popUp.ShowEx();
                        }
                        break;
                    case CeDiType.CDS:
                        if (!GlobalProperty.Instance().Token.IsServerClient)
                        {
                            PopUp Popup = new PopUp(TypePopUp.AlertOK, Labels.ImpossibleSendOrderFromThisMachine, null, TextBlockDictionary.PopUpMessage);
                            Popup.ShowEx();
                            return;
                        }

                        if (costrOrderToSentCds(_currModel, _serverConfig))
                        {
                            _currModel.ToSend = false;
                            _currModel.InError = false;
                            _currModel.Sent = true;
                            _currModel.DateSent = DateTime.Now;

                            _currModel.DataChanged();

                            if (!save())
                            {
                                popUp = new PopUp(TypePopUp.Error, Labels.AddOrUpdateError, null, TextBlockDictionary.PopUpMessage);
                                popUp.ShowEx();
                            }
                        }
                        else
                        {
                            popUp = new PopUp(TypePopUp.Error, Labels.SendOrderOnError, null, TextBlockDictionary.PopUpMessage);
                            popUp.ShowEx();
                        }
                        break;
                    case CeDiType.SISA_Winasit:
                        if (!GlobalProperty.Instance().Token.IsServerClient)
                        {
                            PopUp Popup = new PopUp(TypePopUp.AlertOK, Labels.ImpossibleSendOrderFromThisMachine, null, TextBlockDictionary.PopUpMessage);
                            Popup.ShowEx();
                            return;
                        }

                        if (costrOrderToSentSisa(_currModel, _serverConfig))
                        {
                            _currModel.ToSend = false;
                            _currModel.InError = false;
                            _currModel.Sent = true;
                            _currModel.DateSent = DateTime.Now;

                            _currModel.DataChanged();

                            if (!save())
                            {
                                popUp = new PopUp(TypePopUp.Error, Labels.AddOrUpdateError, null, TextBlockDictionary.PopUpMessage);
                                popUp.ShowEx();
                            }
                        }
                        else
                        {
                            popUp = new PopUp(TypePopUp.Error, Labels.SendOrderOnError, null, TextBlockDictionary.PopUpMessage);
                            popUp.ShowEx();
                        }
                        break;
                    default:
                        _currModel.ToSend = true;
                        _currModel.DataChanged();
                        if (!save())
                        {
                            _currModel.ToSend = false;
                            _currModel.DataChanged();
                            return;
                        }
                        break;
                }

                // The page's own DataChanged, raised after every branch that did not return early.
                DataChanged();
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// Clears all three flags and both dates and saves. If the save fails, Sent and the two
        /// dates are restored, while ToSend and InError stay cleared.
        /// </summary>
        private void btnUndoSend_Click(object sender, RoutedEventArgs e)
        {
            DateTime? tmp2 = _currModel.DateRecived;
            DateTime? tmp = _currModel.DateSent;

            _currModel.Sent = false;
            _currModel.ToSend = false;
            _currModel.InError = false;
            _currModel.DateSent = null;
            _currModel.DateRecived = null;

            _currModel.DataChanged();

            if (!save())
            {
                _currModel.Sent = true;
                _currModel.DateSent = tmp;
                _currModel.DateRecived = tmp2;

                _currModel.DataChanged();
            }

            DataChanged();
        }

        /// <summary>
        /// Like undo send, but all five values are kept and every one is restored when the save
        /// fails, so a failed abort leaves the order's status as it was.
        /// </summary>
        private void btnAbortSend_Click(object sender, RoutedEventArgs e)
        {
            DateTime? tmp2 = _currModel.DateRecived;
            DateTime? tmp = _currModel.DateSent;
            bool tmp3 = _currModel.Sent;
            bool tmp4 = _currModel.ToSend;
            bool tmp5 = _currModel.InError;

            _currModel.DateSent = null;
            _currModel.Sent = false;
            _currModel.ToSend = false;
            _currModel.InError = false;
            _currModel.DateRecived = null;

            _currModel.DataChanged();

            if (!save())
            {
                _currModel.Sent = tmp3;
                _currModel.ToSend = tmp4;
                _currModel.InError = tmp5;
                _currModel.DateSent = tmp;
                _currModel.DateRecived = tmp2;

                _currModel.DataChanged();
            }

            DataChanged();
        }

        /// <summary>
        /// Asks for pre-order options (promo, LoadMrp, department), loads the pre-order on a
        /// background task and merges its lines into the order, skipping items already present. A
        /// wait popup shows while it runs and a result popup follows.
        /// </summary>
        private void btnLoadPReorder_Click(object sender, RoutedEventArgs e)
        {
            // _popUp doubles as the busy flag: a click while a load runs does nothing.
            if (_popUp != null)
            {
                return;
            }

            PopUp popUp = new PopUp(TypePopUp.Custom, Labels.LoadPreorder, this, TextBlockDictionary.PopUpMessage);
            CheckBox loadPromo = CiD.AddCheckBox(popUp.ControlWrapPanel, Labels.LoadPromo, LabelDictionary.ExportCombo, CheckBoxDictionary.StandardSingleRow);
            loadPromo.IsChecked = true;
            CheckBox loadMrp = CiD.AddCheckBox(popUp.ControlWrapPanel, Labels.LoadMrp, LabelDictionary.ExportCombo, CheckBoxDictionary.StandardSingleRow);
            loadMrp.IsChecked = true;
            ComboBox combo = CiD.AddComboBox(popUp.ControlWrapPanel, Labels.Department, LabelDictionary.ExportCombo, ComboboxDictionary.StandardSingleRow);
            CiD.AddSource(combo, _service.GetDepartments(new DepartmentFilter() { All = true }), "ID", "Department");

            popUp.ShowEx();

            if (popUp.DialogResult == false)
            {
                return;
            }

            _popUp = new PopUp(TypePopUp.Wait, Labels.WaitPreOrderLoded, null, TextBlockDictionary.PopUpMessage);

            // null means no result yet; the closing block treats a value still null at the end as
            // a failure.
            bool? doneWithError = null;

            Boolean loadpromo = loadPromo.IsChecked.GetValueOrDefault();
            Boolean loadmrp = loadMrp.IsChecked.GetValueOrDefault();
            // The options are read on the UI thread before the task starts, because WPF controls
            // may only be touched from the thread that created them.
            long? dep = combo.SelectedValue.ToLongOrNull();

            Task.Run(delegate ()
            {
                try
                {
                    // Supplier and Warehouse are dereferenced here, so an order missing either one
                    // throws and ends with the failure popup.
                    GetPreOrderResponse response = _service.GetPreOrder(_currModel.Supplier.ID, _currModel.Warehouse.ID, loadpromo, loadmrp, dep);

                    if (response.Result)
                    {
                        // The merge runs through the dispatcher because it updates the model and
                        // the grid.
                        base.Dispatcher?.Invoke(delegate ()
                        {
                            try
                            {
                                // Only pre-order lines whose ItemID is not already on the order
                                // are appended: with items 5 and 7 on the order, a pre-order of 7
                                // and 9 adds only 9.
                                _currModel.OrderLinesItem =
                                    _currModel.OrderLinesItem.Concat(response.PreOrderLineModels.Where(w => _currModel.OrderLinesItem.All(a => a.ItemID != w.ItemID))).ToArray();

                                _dtgOrderLine.ItemsSource = _currModel.OrderLinesItem.ToList();

                                _currModel.DataChanged();

                                updateHeader();

                                doneWithError = false;
                            }
                            catch (Exception ex)
                            {
                                doneWithError = true;
                                Logger.Error(ex);
                            }
                        });
                    }
                }
                catch (Exception ex)
                {
                    doneWithError = true;
                    Logger.Error(ex);
                }
                finally
                {
                    // The finally closes the wait popup, clears the busy flag and shows the
                    // outcome on the UI thread whatever happened.
                    Dispatcher?.Invoke(delegate ()
                    {
                        _popUp?.Close();
                        _popUp = null;

                        // A flag still null here means the server answered with a false Result,
                        // which is reported as a failure as well.
                        if (doneWithError ?? true)
                        {
                            PopUp popUpResult = new PopUp(TypePopUp.Error, Labels.OperationFailed, this, TextBlockDictionary.PopUpMessage);
                            popUpResult.ShowEx();
                        }
                        else
                        {
                            PopUp popUpResult = new PopUp(TypePopUp.Info, Labels.OperationDone, this, TextBlockDictionary.PopUpMessage);
                            popUpResult.ShowEx();
                        }
                    });
                }
            });

            // Both writes of false happen inside Dispatcher.Invoke, which cannot run on this UI
            // thread before this handler returns, so here the flag is either null or true from the
            // task's outer catch; the wait popup is shown only while it is null.
            if (!doneWithError.HasValue)
            {
                _popUp.ShowEx();
            }
        }

        /// <summary>
        /// With unsaved changes on the order or any line, an order that is neither sent nor to send
        /// offers to save before closing. Sent or to-send orders close at once, changes or not.
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            if (_currModel.IsChanged || _currModel.OrderLinesItem.Any(w => w.IsChanged))
            {
                if (!_currModel.Sent && !_currModel.ToSend)
                {
                    PopUp popUp = new PopUp(TypePopUp.AlertYesNo, Labels.SavingBeforeClose, null, TextBlockDictionary.PopUpMessage);
                    popUp.ShowEx();

                    // A prompt closed without an answer counts as yes, and a failed save keeps the
                    // page open.
                    if (popUp.DialogResult.GetValueOrDefault(true))
                    {
                        if (save() == false)
                        {
                            return;
                        }
                    }
                }
            }

            Close();
        }

        /// <summary>
        /// Needs a supplier, optionally runs the configured device import command, then parses the
        /// device file in a progress popup with progressBarDoWork.
        /// </summary>
        private void btnLoadFromDevice_Click(object sender, RoutedEventArgs e)
        {
            if (_currModel._suppId <= 0)
            {
                new PopUp(TypePopUp.Error, Labels.SupplierNotValid, null, TextBlockDictionary.PopUpMessage).ShowEx();
                return;
            }

            string commandPath = ConfigurationSetup.Instance().DeviceImportCommandPath;

            // An empty command path skips the command and reads whatever import file is already
            // there; a set path must exist and its batch must succeed before the file is read.
            if (!commandPath.IsNullOrEmpties())
            {
                if (!File.Exists(commandPath))
                {
                    PopUp popUp = new PopUp(TypePopUp.AlertOK, Labels.DeviceImportCommandNotFound, this, TextBlockDictionary.PopUpMessage);
                    popUp.ShowEx();

                    return;
                }

                if (!ProcessHelper.ExecuteBatch(commandPath))
                {
                    PopUp popUp = new PopUp(TypePopUp.AlertOK, Labels.LoadFromDeviceFailed, null, TextBlockDictionary.PopUpMessage);
                    popUp.ShowEx();

                    return;
                }
            }

            _progressBarRole = new PopUpProgressBar(Labels.LoadFromDevice, Labels.LoadFromDevice_Img.ToBitmap(), true, true);

            _progressBarRole.DoWork += progressBarDoWork;
            _progressBarRole.StartWorker(null);
        }

        /// <summary>
        /// Turns each line of the device import file into a new order line: DeviceHelper extracts
        /// barcode and quantity according to DeviceImportType, the barcode is resolved to a
        /// supplier reference, and matched items not yet on the order are collected while unmatched
        /// lines go to _errors. The collected lines are appended on the UI thread at the end.
        /// </summary>
        private void progressBarDoWork(object sender, DoWorkEventArgs e)
        {
            _errors = new List<string>();
            string filePath = ConfigurationSetup.Instance().DeviceImportFilePath;
            DeviceImportType type = ConfigurationSetup.Instance().DeviceImportType;

            if (filePath.IsNullOrEmpties() || !File.Exists(filePath))
            {
                PopUp popUp = new PopUp(TypePopUp.AlertOK, Labels.DeviceImportFileNotFound, this, TextBlockDictionary.PopUpMessage);
                popUp.ShowEx();

                return;
            }

            string[] lines = File.ReadAllLines(filePath);

            List<OrderLineItemModel> orderLines = new List<OrderLineItemModel>();

            if (lines.Length == 0)
            {
                return;
            }

            // Each line advances the bar by an equal share: with 4 lines, 25 each.
            Double perc = lines.Length <= 0 ? 100 : 100.0 / lines.Length;

            foreach (string line in lines)
            {
                string barcode = "";
                string qta = "";

                // After a cancellation the loop keeps going, marking the work cancelled and
                // advancing the bar for each remaining line without reading it; the lines gathered
                // so far are still appended at the end.
                if (!_progressBarRole.CancellationPending)
                {
                    if (!line.IsNullOrEmpties())
                    {
                        barcode = DeviceHelper.GetBarcode(line, type);
                        qta = DeviceHelper.GetQuantity(line, type).ToString();

                        ItemListLineModel price = new ItemListLineModel(_serverConfig.PriceGroupBO);

                        ViewItemReferenceModel suppRef;

                        // One import type passes the barcode as the lookup's fourth argument,
                        // every other type as its fifth.
                        if (type == DeviceImportType.RTSoft_Barcode)
                        {
                            suppRef = _service.GetViewItemReference(_currModel.Supplier.ID, _currModel._warehouseId, null, barcode);
                        }
                        else
                        {
                            suppRef = _service.GetViewItemReference(_currModel.Supplier.ID, _currModel._warehouseId, null, null, barcode);
                        }


                        if (suppRef != null && !suppRef.Reference.IsNullOrEmpties())
                        {
                            // Only the order's existing lines are checked, not lines collected
                            // earlier from this file, so an item read twice from the file is added
                            // twice.
                            if (!_currModel.OrderLinesItem.Any(a => a.ItemID == suppRef.ItemId))
                            {
                                OrderLineItemModel orderLine = new OrderLineItemModel();
                                orderLine.SuppRef = suppRef.Reference;
                                orderLine.SuppRefID = suppRef.ID;

                                populateOrderLine(orderLine, suppRef);
                                updateTotalRow(orderLine);

                                orderLines.Add(orderLine);
                            }
                        }
                        else
                        {
                            _errors.Add(line);
                        }
                    }
                    else
                    {
                        // Blank lines only advance the bar.
                        _progressBarRole.Inc(perc);

                        continue;
                    }
                }
                else
                {
                    e.Cancel = true;
                }

                _progressBarRole.Inc(perc, barcode + " " + qta);
            }

            // Appended through the dispatcher because the model and the grid belong to the UI
            // thread.
            Dispatcher.Invoke(delegate ()
            {
                _currModel.OrderLinesItem = _currModel.OrderLinesItem.Concat(orderLines).ToArray();

                _dtgOrderLine.ItemsSource = _currModel.OrderLinesItem.ToList();

                _currModel.DataChanged();

                updateHeader();
            });
        }

        /// <summary>
        /// Needs a supplier, then lets the user pick one imported order document and loads its
        /// buffered rows in a progress popup whose completion handler reports unmatched rows and
        /// offers to delete the buffer.
        /// </summary>
        private void btnLoadFromBuffer_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (_currModel._suppId <= 0)
                {
                    new PopUp(TypePopUp.Error, Labels.SupplierNotValid, null, TextBlockDictionary.PopUpMessage).ShowEx();
                    return;
                }

                DiscoveryImportMobile discovery = new DiscoveryImportMobile(SelectionMode.Single, _client, ImportType.ImportOrder);
                discovery.ShowEx();

                // Only the selection is checked, not how the dialog closed, so cancelling with
                // nothing selected also shows OperationFailed.
                if (discovery.SelectedItem != null)
                {
                    _importDocumentModel = discovery.SelectedItem;

                    _progressBarRole = new PopUpProgressBar(Labels.LoadFromImported, Labels.LoadDocLine_Img.ToBitmap(), false, true);

                    _progressBarRole.DoWork += progressBarDoWorkFromBuffer;
                    _progressBarRole.RunWorkerCompleted += progressBarRole_RunWorkerCompleted;
                    _progressBarRole.StartWorker(null);
                }
                else
                {
                    new PopUp(TypePopUp.Error, Labels.OperationFailed, null, TextBlockDictionary.PopUpMessage).ShowEx();
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// Reads the chosen document's buffered rows and turns each into an order line like the
        /// device load, but with the package count taken from the imported quantity. Items already
        /// on the order are skipped, unmatched rows go to _errors, and any exception sets
        /// _bufferLoadFailed for the completion handler.
        /// </summary>
        private void progressBarDoWorkFromBuffer(object sender, DoWorkEventArgs e)
        {
            try
            {
                _bufferLoadFailed = false;
                _errors = new List<string>();

                ImportModel[] lines = _service.GetImportedBuffers(new ImportModelFilter(ImportType.ImportOrder, false, true)
                { DocumentCode = _importDocumentModel.DocumentNumber });

                // An empty buffer shows a popup but is not a failure: the loop does nothing and
                // nothing is appended.
                if (lines.Length == 0)
                {
                    new PopUp(TypePopUp.AlertOK, Labels.OperationFailed, this, TextBlockDictionary.PopUpMessage).ShowEx();
                }

                Double perc = lines.Length <= 0 ? 100 : 100.0 / lines.Length;

                List<OrderLineItemModel> linesItem = new List<OrderLineItemModel>();

                foreach (ImportModel item in lines)
                {
                    if (!_progressBarRole.CancellationPending)
                    {
                        ImportDocumentModel tmp = item as ImportDocumentModel;

                        if (tmp != null)
                        {
                            ItemListLineModel price = new ItemListLineModel(_serverConfig.PriceGroupBO);

                            ViewItemReferenceModel suppRef = _service.GetViewItemReference(_currModel.Supplier.ID, _currModel._warehouseId, null, null, tmp.Barcode);

                            String entry = string.Format("{0} - {1} - {2}", tmp.Barcode, tmp.Description, tmp.Quantity);

                            if (suppRef != null && !suppRef.Reference.IsNullOrEmpties())
                            {
                                if (!_currModel.OrderLinesItem.Any(a => a.ItemID == suppRef.ItemId))
                                {
                                    // Imported quantities become whole packages, rounded half away
                                    // from zero and never below 1: 2.5 gives 3 and 0.3 gives 1.
                                    // Quantity is then packages × PxC, for example 3 × 6 = 18.
                                    int packages = (int)Math.Round(tmp.Quantity, MidpointRounding.AwayFromZero);

                                    if (packages < 1)
                                    {
                                        packages = 1;
                                    }

                                    OrderLineItemModel orderLine = new OrderLineItemModel();

                                    orderLine.SuppRef = suppRef.Reference;
                                    orderLine.SuppRefID = suppRef.ID;

                                    // Packages and Quantity are set before populateOrderLine,
                                    // which leaves both unchanged.
                                    orderLine.Packages = packages;
                                    orderLine.Quantity = (double)(packages * suppRef.PxC);

                                    // Apply price and vat to orderLine
                                    populateOrderLine(orderLine, suppRef);

                                    updateTotalRow(orderLine);

                                    linesItem.Add(orderLine);
                                }
                            }
                            else
                            {
                                _errors.Add(entry);
                            }

                            _progressBarRole.Inc(perc, entry);
                        }
                        else
                        {
                            // Rows of another type only advance the bar.
                            _progressBarRole.Inc(perc, "");
                        }
                    }
                    else
                    {
                        e.Cancel = true;
                    }
                }

                Dispatcher.Invoke(delegate ()
                {
                    _currModel.OrderLinesItem = _currModel.OrderLinesItem.Concat(linesItem).ToArray();

                    _dtgOrderLine.ItemsSource = _currModel.OrderLinesItem.ToList();

                    _currModel.DataChanged();

                    updateHeader();
                });
            }
            catch (Exception ex)
            {
                // An exception before the final merge leaves the order unchanged; the completion
                // handler sees the flag and shows only a failure.
                Logger.Error(ex);
                _bufferLoadFailed = true;
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Written by the buffer worker and read by its completion handler; true makes that handler
        /// show an error and skip the report and the buffer deletion.
        /// </summary>
        private bool _bufferLoadFailed;

        /// <summary>
        /// Runs when the buffer load ends. A failure shows an error and stops. Otherwise it reports
        /// unmatched rows, offering to save them as a text file, or plain success, and then asks
        /// whether to delete the document's imported rows.
        /// </summary>
        private void progressBarRole_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                if (_bufferLoadFailed)
                {
                    new PopUp(TypePopUp.Error, Labels.OperationFailed, this, TextBlockDictionary.Standard).ShowEx();
                    return;
                }

                if (_errors.Any())
                {
                    PopUp popUpError = new PopUp(TypePopUp.AlertOK, Labels.OperationCompletedWithErrors, this, TextBlockDictionary.Standard);
                    popUpError.ShowEx();

                    PopUp popUpErrorConfirm = new PopUp(TypePopUp.AlertYesNo, Labels.DoYouWantSaveErrors, this, TextBlockDictionary.Standard);
                    popUpErrorConfirm.ShowEx();

                    if (popUpErrorConfirm.DialogResult.GetValueOrDefault())
                    {
                        using (System.Windows.Forms.SaveFileDialog saveFileDialog = new System.Windows.Forms.SaveFileDialog())
                        {
                            saveFileDialog.Filter = "Text (*.txt)|*.txt; " + "|All files (*.*)|*.*";
                            saveFileDialog.RestoreDirectory = false;
                            saveFileDialog.FileName = "Errors";

                            if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                            {
                                // One line per unmatched row, in the barcode, description and
                                // quantity form the worker built.
                                File.WriteAllLines(saveFileDialog.FileName, _errors);
                            }
                        }

                        PopUp popUp2 = new PopUp(TypePopUp.Info, Labels.OperationDone, this, TextBlockDictionary.Standard);
                        popUp2.ShowEx();
                    }
                }
                else
                {
                    PopUp popUp = new PopUp(TypePopUp.Info, Labels.OperationDone, this, TextBlockDictionary.Standard);
                    popUp.ShowEx();
                }

                // The deletion covers every buffered row with this document number, not only the
                // rows that were matched.
                if (_importDocumentModel != null)
                {
                    PopUp popUpConfirm = new PopUp(TypePopUp.AlertYesNo, Labels.DoYouWantDeleteImport, this, TextBlockDictionary.Standard);
                    popUpConfirm.ShowEx();

                    if (popUpConfirm.DialogResult.GetValueOrDefault())
                    {
                        if (_service.DeleteImportedBuffersFromFilter(new ImportModelFilter(ImportType.ImportOrder, false, false)
                        { DocumentCode = _importDocumentModel.DocumentNumber }))
                        {
                            PopUp popUp2 = new PopUp(TypePopUp.Info, Labels.OperationDone, this, TextBlockDictionary.Standard);
                            popUp2.ShowEx();
                        }
                        else
                        {
                            PopUp popUp2 = new PopUp(TypePopUp.Error, Labels.OperationFailed, this, TextBlockDictionary.Standard);
                            popUp2.ShowEx();
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                PopUp popUp2 = new PopUp(TypePopUp.Error, Labels.OperationFailed, this, TextBlockDictionary.Standard);
                popUp2.ShowEx();
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// Writes the order as a fixed-width file and runs the configured send command. Each record
        /// holds the store code, description, supplier reference, a fixed prefix with the date,
        /// quantity and packages. Lines with quantity 0 or less, or a reference longer than 15
        /// characters, are left out without notice. Returns false for a missing command file, a
        /// failed batch or any exception.
        /// </summary>
        private bool costrOrderToSentCrai(OrderModel order, ServerConfigModel serverConfig)
        {
            try
            {
                string storeCode = "";
                string dateTime = "";
                string suppRef = "";
                string qta;
                string package = "";
                string line;
                String description;

                // A CeDiCode longer than 6 is cut to its first 6 characters, a shorter one is
                // left-padded with zeros: 123 becomes 000123.
                if (serverConfig.CeDiCode.Length > 6)
                {
                    storeCode = serverConfig.CeDiCode.Substring(0, 6);
                }
                else
                {
                    storeCode = serverConfig.CeDiCode.PadLeft(6, '0');
                }

                dateTime = "282" + DateTime.Now.ToString("dd-MM-yy");

                List<string> lines = new List<string>();

                foreach (OrderLineItemModel item in order.OrderLinesItem)
                {
                    if (item.Quantity <= 0)
                    {
                        continue;
                    }
                    line = "";

                    line += storeCode;

                    // The description is cut or space-padded to exactly 38 characters.
                    if (item.Description.Length > 38)
                    {
                        description = item.Description.Substring(0, 38);
                    }
                    else
                    {
                        description = item.Description.PadRight(38, ' ');
                    }

                    line += description;

                    if (item.SuppRef.Length <= 15)
                    {
                        suppRef = item.SuppRef.PadRight(15, ' ');
                        line += suppRef;
                        line += dateTime;

                        // Quantity gets two decimals, any point becomes a comma, and the text is
                        // right-aligned in 9 characters: 12.5 gives four spaces followed by 12,50.
                        qta = item.Quantity.ToString("0.00").Replace('.', ',').PadLeft(9, ' ');
                        line += qta;

                        package = item.Packages.ToString().PadLeft(3, ' ');
                        // Packages are right-aligned in 3 characters, so 7 gives two spaces and 7.
                        line += package;

                        // With packages fitting in three characters a record is 82 characters: 6 +
                        // 38 + 15 + 11 for the date field + 9 + 3.
                        lines.Add(line);
                    }
                }

                // Files go into Integrations\Order under the token's ServerDirectory;
                // CreateDirectory does nothing when the folder already exists.
                string directoryName = $"{GlobalProperty.Instance().Token.ServerDirectory}\\Integrations\\Order\\";
                Directory.CreateDirectory(directoryName);

                string filePath = directoryName + "C" + serverConfig.CeDiCode + ".dat";

                // A file left from an earlier run is copied aside with the day and .old appended,
                // replacing an older copy from the same day, before the new content overwrites it.
                if (File.Exists(filePath))
                {
                    File.Copy(filePath, filePath + "." + DateTime.Now.ToString("ddMMyyyy") + ".old", true);
                }

                File.WriteAllLines(filePath, lines);

                // A missing command file returns false after the order file has already been
                // written, and that file stays in place.
                FileInfo file = new FileInfo(serverConfig.CeDiSendOrderCommandPath);
                if (!file.Exists)
                {
                    return false;
                }

                if (!ProcessHelper.ExecuteBatch(file.FullName, file.DirectoryName))
                {
                    Logger.Error($"Batch on error: {file}");

                    return false;
                }

                // After a successful batch the file is copied to a name with date and time and
                // then removed, freeing the fixed name for the next send; the hour uses hh, the
                // 12-hour clock.
                File.Copy(filePath, filePath + "_" + DateTime.Now.ToString("ddMMyyyy_hhmmss"));
                File.Delete(filePath);

                return true;
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// Same flow as the writer above with a shorter record: O, the store code twice, the date
        /// as ddMMyy, a fixed four-digit field, a 13-character reference, a six-digit whole
        /// quantity and a fixed five-digit field, 47 characters in all. Lines with no positive
        /// quantity or with a reference longer than 13 characters are skipped.
        /// </summary>
        private bool costrOrderToSentCds(OrderModel order, ServerConfigModel serverConfig)
        {
            try
            {
                string storeCode = "";
                string dateTime;
                string suppRef = "";
                string qty = "";
                string line;

                if (serverConfig.CeDiCode.Length > 6)
                {
                    storeCode = serverConfig.CeDiCode.Substring(0, 6);
                }
                else
                {
                    storeCode = serverConfig.CeDiCode.PadLeft(6, '0');
                }

                dateTime = DateTime.Now.ToString("ddMMyy");

                List<string> lines = new List<string>();

                foreach (OrderLineItemModel item in order.OrderLinesItem)
                {
                    if (item.Quantity <= 0)
                    {
                        continue;
                    }

                    line = "O";
                    line += storeCode;
                    line += storeCode;
                    line += dateTime;
                    line += "0000";//Hora

                    if (item.SuppRef.Length <= 13)
                    {
                        suppRef = item.SuppRef.PadRight(13, ' ');
                        line += suppRef;

                        // The quantity is floored to a whole number and zero-padded to six digits:
                        // 12.7 gives 000012.
                        qty = Math.Floor(item.Quantity).ToInt().ToString().PadLeft(6, '0');
                        line += qty;

                        line += "00000";

                        lines.Add(line);
                    }
                }

                string directoryName = $"{GlobalProperty.Instance().Token.ServerDirectory}\\Integrations\\Order\\";
                Directory.CreateDirectory(directoryName);

                string filePath = directoryName + "C" + serverConfig.CeDiCode + ".dat";

                if (File.Exists(filePath))
                {
                    File.Copy(filePath, filePath + "." + DateTime.Now.ToString("ddMMyyyy") + ".old", true);
                }

                File.WriteAllLines(filePath, lines);

                FileInfo file = new FileInfo(serverConfig.CeDiSendOrderCommandPath);
                if (!file.Exists)
                {
                    return false;
                }

                if (!ProcessHelper.ExecuteBatch(file.FullName, file.DirectoryName))
                {
                    Logger.Error($"Batch on error: {file}");

                    return false;
                }

                File.Copy(filePath, filePath + "_" + DateTime.Now.ToString("ddMMyyyy_hhmmss"));
                File.Delete(filePath);

                return true;
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// Same flow with a five-character store code, a yyyyMMdd date, a nine-digit zero-padded
        /// reference, seven spaces and packages zero-padded to 10 characters. The file name carries
        /// the day, so an earlier file from the same day is copied aside with the time added. When
        /// the send command file does not exist the method returns true and leaves the written file
        /// where it is.
        /// </summary>
        private bool costrOrderToSentSisa(OrderModel order, ServerConfigModel serverConfig)
        {
            try
            {
                string storeCode = "";
                string dateTime = "";
                string suppRef = "";
                string line;
                string package = "";

                // The store code is cut or zero-padded to five characters, the same way as the
                // six-character writers.
                if (serverConfig.CeDiCode.Length > 5)
                {
                    storeCode = serverConfig.CeDiCode.Substring(0, 5);
                }
                else
                {
                    storeCode = serverConfig.CeDiCode.PadLeft(5, '0');
                }

                dateTime = DateTime.Now.ToString("yyyyMMdd");

                List<string> lines = new List<string>();

                foreach (OrderLineItemModel item in order.OrderLinesItem)
                {
                    if (item.Quantity <= 0)
                    {
                        continue;
                    }
                    line = "";

                    line += storeCode;
                    line += dateTime;

                    if (item.SuppRef.Length <= 9)
                    {
                        suppRef = item.SuppRef.PadLeft(9, '0');
                        line += suppRef;
                        line += "".PadLeft(7, ' ');

                        package = item.Packages.ToString("0.000");
                        // Packages get three decimals in the current culture's format and are
                        // zero-padded to 10: 3 gives 000003.000, or 000003,000 where the culture
                        // uses a comma.
                        line += package.PadLeft(10, '0');

                        lines.Add(line);
                    }
                }

                string directoryName = $"{GlobalProperty.Instance().Token.ServerDirectory}\\Integrations\\Order\\";
                Directory.CreateDirectory(directoryName);

                string filePath = directoryName + "C" + serverConfig.CeDiCode + "__" + DateTime.Now.ToString("dd_MM_yyyy") + ".dat";

                if (File.Exists(filePath))
                {
                    File.Copy(filePath, filePath + "." + DateTime.Now.ToString("ddMMyyyy_HHmm") + ".old", true);
                }

                File.WriteAllLines(filePath, lines);

                // With no send command present, writing the file counts as success and the file is
                // not moved.
                if (!File.Exists(serverConfig.CeDiSendOrderCommandPath))
                {
                    return true;
                }

                FileInfo file = new FileInfo(serverConfig.CeDiSendOrderCommandPath);
                if (!file.Exists)
                {
                    return false;
                }

                if (!ProcessHelper.ExecuteBatch(file.FullName, file.DirectoryName))
                {
                    Logger.Error($"Batch on error: {file}");

                    return false;
                }

                File.Copy(filePath, filePath + "_" + DateTime.Now.ToString("ddMMyyyy_hhmmss"));
                File.Delete(filePath);

                return true;
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// Writes one header record and one record per line with the item's barcode, then runs the
        /// send command the same way as the writer above. Each line record is the item's
        /// lowest-Multiplier barcode right-aligned in 13 characters, followed by its packages
        /// zero-padded to five digits.
        /// </summary>
        private bool costrOrderToSentErgon(OrderModel order, ServerConfigModel serverConfig)
        {
            try
            {
                string storeCode = "";
                string package = "";

                if (serverConfig.CeDiCode.Length > 5)
                {
                    storeCode = serverConfig.CeDiCode.Substring(0, 5);
                }
                else
                {
                    storeCode = serverConfig.CeDiCode.PadLeft(5, '0');
                }

                List<string> lines = new List<string>();
                // The single header record is O, the five-character store code and a fixed marker.
                lines.Add("O" + storeCode + " +++++++++++");

                foreach (OrderLineItemModel item in order.OrderLinesItem)
                {
                    // The item and its barcodes are fetched for every line, even one skipped just
                    // below for its quantity. If the item, its barcode list or the chosen barcode
                    // is missing, the access below throws and the whole send returns false.
                    ItemModel itemModel = _service.GetItem(item.ItemID, new ItemsFilter(false, true, false) { WithBarcode = true })?.ItemModel;
                    string line = "";

                    if (item.Quantity <= 0)
                    {
                        continue;
                    }

                    // The barcode with the smallest Multiplier is used; a barcode 12345 with 4
                    // packages gives eight spaces, 12345 and then 00004.
                    string barcode = itemModel.Barcodes.OrderBy(o => o.Multiplier).FirstOrDefault().Barcode.PadLeft(13, ' ');
                    line += barcode;

                    package = item.Packages.ToString();
                    line += package.PadLeft(5, '0');

                    lines.Add(line);
                }

                string directoryName = $"{GlobalProperty.Instance().Token.ServerDirectory}\\Integrations\\Order\\";
                Directory.CreateDirectory(directoryName);

                // The file name is fixed, with no store code or date, so each send replaces the
                // previous file after copying it aside with date and time.
                string filePath = directoryName + "ORDINE.OUT";

                if (File.Exists(filePath))
                {
                    File.Copy(filePath, filePath + "." + DateTime.Now.ToString("ddMMyyyy_HHmm") + ".old", true);
                }

                File.WriteAllLines(filePath, lines);

                if (!File.Exists(serverConfig.CeDiSendOrderCommandPath))
                {
                    return true;
                }

                FileInfo file = new FileInfo(serverConfig.CeDiSendOrderCommandPath);
                if (!file.Exists)
                {
                    return false;
                }

                if (!ProcessHelper.ExecuteBatch(file.FullName, file.DirectoryName))
                {
                    Logger.Error($"Batch on error: {file}");

                    return false;
                }

                File.Copy(filePath, filePath + "_" + DateTime.Now.ToString("ddMMyyyy_hhmmss"));
                File.Delete(filePath);

                return true;
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                return false;
            }
        }

        protected override void OnDispose()
        {
        }

        protected override void OnFinalize()
        {
        }
    }
}
