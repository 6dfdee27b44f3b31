/*
 * Provides the editing page for a supplier invoice document: a header of controls bound to a
 * DocumentsModel, plus a lines grid and meat-control grid built by DrawingDetail. The constructor
 * takes the model and the two service clients, starts autosave for unconfirmed documents, then
 * builds the header and the detail. AfterLoad fills defaults for new documents on a background
 * task, then calls riprendiLetturaIa. The warehouse, supplier and payment-type selection handlers
 * share the _handleSelection flag. It lets a handler restore the previous value without its own
 * handler body running again on the event that restore raises.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using VisualApplicationFramework;
using VisualApplicationFramework.Controls.CustomControl;
using VisualApplicationFramework.Controls.CustomControl.CustomDateColums;
using VisualApplicationFramework.Controls.Virtualization;
using VisualApplicationFramework.Progress_Bar;
using NerpLabels._Labels;
using Common.Helper;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using Common.Service;
using CR_ClientManagerService;
using Common.Service.ServiceHelper;
using Common.Helper.Extention;
using System.Threading.Tasks;
using Common.Enum;
using Microsoft.Win32;
using Common.Model.Imports;
using Common.Model;
using Common.StringFormat;
using Common.Model.Filter;
using ReportManager.ReportModel.ReportModel;
using System.Xml.Serialization;
using VirtualKeyboard.Wpf;
using Common.Service.ServiceModel.Documents;
using Common.Service.ServiceModel.LettureIa;
using System.Runtime.InteropServices;

namespace Client.Modules._Documents.Wizard
{
    public partial class Wizard_SuppInvoice : PageAncestralHeaderDetail, IDestinazioneLetturaIa
    {
        #region Properties

        /// <summary>
        /// Exposes the document being edited to the base page. It returns whatever _currModel holds
        /// at the time, including the model returned by autosave in the constructor.
        /// </summary>
        protected override Common.Model.Models CurrentModel
        {
            get { return _currModel; }
        }

        private List<CheckDifferencesReportModel> _checkNotFound = new List<CheckDifferencesReportModel>();
        private Dictionary<string, double> _checkQuantityDocument = new Dictionary<string, double>();
        private Dictionary<string, double> _checkQuantityRead = new Dictionary<string, double>();

        #region Model

        private Common.Model.DocumentsModel _currModel;

        #endregion Model

        #region WS
        private CR_ClientManagerService.ClientManagerService _client;
        private Client.Services.Service _service;

        #endregion WS

        #region DataGrid

        private DataGridTextColumnCustom _colReference;
        private DataGridTextColumnCustom _colItemCode;
        private DataGridTextColumnCustom _colDescription;
        private DataGridTextColumnCustom _colQuantity;
        private DataGridTextColumnCustom _colUnitPrice;
        private DataGridTextColumnCustom _colLastCost;
        private DataGridTextColumnCustom _colSellPrice;
        private DataGridTextColumnCustom _colExp;
        private DataGridTextColumnCustom _colLot;
        private DataGridTextColumnCustom _colVat;
        private DataGridTextColumnCustom _colTotNoVat;
        private DataGridTextColumnCustom _colTotTax;
        private DataGridTextColumnCustom _colTotVat;
        private DataGridTextColumnCustom _colMargin;
        private DataGridTextColumnCustom _colMarginPerc;
        private DataGridTextColumnCustom _colDiscountApplied;
        private DataGridTextColumnCustom _colFinalPrice;
        private DataGridTextColumnCustom _colTotDiscount;
        private DataGridCustom? _dtgLine;
        private DataGridCustom? _dtgMeatControls;

        #endregion DataGrid

        #region Controls

        private CheckBox _chkPaid;
        private CheckBox _chkConfirmed;
        private CheckBox _chkClose;

        private TextBox _txtSuppInvoiceCode;
        private DatePicker _dtpDate;
        private ComboBox _cmbWarehouse;
        private ComboBox _cmbSupplier;
        private ComboBox _cmbPaimentType;
        private ComboBox _cmbOtherLocation;
        private TextBox _txtTotalItem;
        private TextBox _txtTotalRow;
        private TextBox _txtTotalNoVat;
        private TextBox _txtTotalTax;
        private TextBox _txtTotal;
        private TextBox _txtInfo;
        private TextBox _txtTotalToPay;
        private Button _btnConfirm;
        private Button _btnLoadChoice;
        private Button _btnGenItemList;
        private Button _btnTakeCode;
        private Button _btnCheckAdditionalCost;
        private Button _btnSetDiscount;

        private TabItem _tabGeneral;

        private TabItem _tabRows;
        private TabItem _tabMeatControls;

        private DataGridCheckBoxColumnCustom _colConfirmed;
        private DataGridCheckBoxColumnCustom _colClosed;

        private DataGridColumnButtonCustom _zoomBtn;
        private DataGridColumnButtonCustom _btnMeatControl;
        private DataGridColumnButtonCustom _deleteBtn;

        /// <summary>
        /// Re-entrancy guard shared by the warehouse, supplier and payment-type SelectionChanged
        /// handlers. While it is false, a nested SelectionChanged raised by a handler's own revert
        /// skips the handler body and only sets the flag back to true.
        /// </summary>
        private bool _handleSelection;
        private TextBox _unitPrice;
        private TextBox _quantity;
        private TextBox _discountPerc1;
        private TextBox _discountPerc2;
        private TextBox _discountPerc3;
        private TextBox _discountVal;
        private TextBox _finalPrice;

        private DocumentLineType _lastDocLineType = DocumentLineType.Rows;

        private ServerConfigModel _serverConfigModel;
        private string _defaultDiscount;

        #endregion Controls

        #region Events Handler

        private List<string> _errors;
        private ImportDocumentModel _importDocumentModel;
        private PopUpProgressBar? _progressBarRole;
        private bool _checkPackingSlip;
        private List<DocumentLinesModel> _newDocLineModels;

        #endregion Events Handler
        #region XML Import Legacy

        #endregion
        #region Avanzamenti Lotti

        private XmlImportState? _xmlImport;
        #endregion
        #endregion Properties

        private DataGridTextColumnCustom? _colIaMotivo;

        private DataGridCheckBoxColumnCustom? _colIaVerificata;

        private LeggiDocumentoIaResponse? _letturaIaInAttesa;

        private DocumentType _letturaIaDa = DocumentType.SuppInvoice;
        /// <summary>
        /// Order matters here: the model is stored and possibly replaced by autosave before
        /// DrawingHeader runs, so every binding created there targets the final model instance.
        /// </summary>
        public Wizard_SuppInvoice(string name, Common.Model.DocumentsModel suppInvoiceModel, string title, System.Drawing.Bitmap logo, CR_ClientManagerService.ClientManagerService client, Client.Services.Service service)
        : base(title, logo, name)
        {
            InitializeComponent();
            // Closing asks for confirmation only when the document is not yet confirmed; a
            // confirmed document sets ClosedConfirm to false.
            base.ClosedConfirm = !(suppInvoiceModel.Confirmed);
            _currModel = suppInvoiceModel;
            _client = client;
            _service = service;
            this.Topmost = false;
            _handleSelection = true;
            if (!_currModel.Confirmed)
            {
                // Autosave runs only for unconfirmed documents. The lambda reads the field when
                // called, so it always sees the current model rather than a snapshot. The returned
                // model replaces the one passed in.
                _currModel = this.StartAutosaveAndCheckPending(() => _currModel);
            }

            DrawingHeader();
            DrawingDetail();
        }

        /// <summary>
        /// Runs after the page is loaded. Focus goes to the code box and the change flag is
        /// cleared, so the load itself does not count as an edit. Server defaults are then fetched
        /// off the UI thread.
        /// </summary>
        protected override void AfterLoad(object sender, EventArgs e)
        {

            base.AfterLoad(sender, e);
            _txtSuppInvoiceCode.Focus();
            _currModel.IsChanged = false;

            Task.Run(() =>
            {
                _serverConfigModel = _service.GetServerConfig(new ServerConfigFilter(false, false));

                // A default warehouse is applied only to a document that is new (ID 0) and has no
                // warehouse yet; an existing document or an explicit choice is kept. If the server
                // config has no default warehouse, the value stays 0.
                if (_currModel.ID == 0 && _currModel._warehouseId == 0)
                {
                    if (_serverConfigModel.DefaultWarehouse != null)
                    {
                        _currModel._warehouseId = _serverConfigModel.DefaultWarehouse.Value;
                    }
                }
                // A code is generated only when the document has none. The numeration is requested
                // with type DDT. The code and NumerationID are set together, and only when the
                // call reports success and returns a numeration. Otherwise the code stays empty.
                if (_currModel.DocumentCode.IsNullOrEmpties())
                {
                    var result = _service.GetDefaultNumerationDefault(NumerationType.DDT);
                    if (result.Result && result.NumerationsModel != null)
                    {
                        _currModel.DocumentCode = result.NumerationsModel.GetNumerationCode();
                        _currModel.NumerationID = result.NumerationsModel.ID;
                    }
                }

                _currModel.DataChanged(false, []);
            }).ContinueWith(_ =>
            {
                riprendiLetturaIa();
            });

        }
        /// <summary>
        /// Builds the General tab. Each control is bound directly to a DocumentsModel property, and
        /// the three selection handlers are wired here. Read-only totals show values computed by
        /// the model. Saved documents that are confirmed or closed get their identifying fields
        /// locked at the end.
        /// </summary>
        protected override void DrawingHeader()
        {
            _tabGeneral = CiD.AddTabItem(_tabHeader, Labels.General);

            StackPanel contentPanel = CiD.AddStackPanel(
                CiD.AddScrollView(
                    CiD.AddDockPanel(_tabGeneral)));

            WrapPanel panel = CiD.AddWrapPanel(contentPanel);
            StackPanel pnlCode = CiD.AddStackPanel(panel);

            _txtSuppInvoiceCode = CiD.AddTextBox(pnlCode, Labels.DocumentCode, TextBoxDictionary.AcceptsReturn);
            CiD.AddBinding(_txtSuppInvoiceCode, nameof(Common.Model.DocumentsModel.DocumentCode), TextBox.TextProperty, _currModel);
            // While the document is tied to a numeration, any key press in the code box first asks
            // whether to drop the numeration. Accepting clears NumerationID and lets the key
            // through. Declining marks the key handled so the box does not process it and the
            // generated code stays intact.
            _txtSuppInvoiceCode.PreviewKeyDown += (sender, e) =>
            {
                if (_currModel.NumerationID != null)
                {
                    var popUp = new PopUp(TypePopUp.ConfirmationAlert, Labels.DoYouWantRemoveNumeration, this);
                    popUp.ShowEx();
                    if (popUp.DialogResult == true)
                    {
                        _currModel.NumerationID = null;
                    }
                    else
                    {
                        e.Handled = true;
                    }
                }
            };

            _btnTakeCode = CiD.AddButton(pnlCode, "", Labels.Prefix_Img);
            _btnTakeCode.Click += btnTakeCodeClick;

            _dtpDate = CiD.AddDatePicker(panel, Labels.Date);
            CiD.AddBinding(_dtpDate, nameof(Common.Model.DocumentsModel.Date), DatePicker.SelectedDateProperty, _currModel);

            _cmbWarehouse = CiD.AddVirtualComboBox<Common.Model.WarehouseModel>(panel, Labels.Warehouse, new Client.ObjectProviders.WarehousesProvider(_service, getFilterWarehouse), 20, "Warehouse", "ID");
            // The warehouse id is written to the model only when the combo loses focus, not on
            // every selection change.
            CiD.AddBinding(_cmbWarehouse, nameof(Common.Model.DocumentsModel._warehouseId), Selector.SelectedValueProperty, _currModel, updateSourceTrigger: UpdateSourceTrigger.LostFocus);

            _cmbWarehouse.SelectionChanged += (sender, e) =>
            {
                if (_handleSelection)
                {
                    _handleSelection = false;
                    // Once the lines grid holds more than one item, the warehouse cannot change.
                    // For example, switching from warehouse A to B raises the event with A in
                    // RemovedItems, and A's ID is written back. The early return skips the final
                    // flag reset, which relies on the nested event from that revert.
                    if (_dtgLine != null
                    && _dtgLine.Items.Count > 1
                    && e.RemovedItems.Count > 0)
                    {
                        ((ComboBox)sender).SelectedValue = (e.RemovedItems[0] as Common.Model.WarehouseModel).ID;
                        return;
                    }
                    if (_cmbWarehouse.SelectedItem is Common.Model.WarehouseModel wh)
                    {
                        _currModel.Warehouse = wh;
                    }

                }
                _handleSelection = true;
            };

            // The supplier combo shows the Society property and binds ID to _suppId. Like the
            // warehouse, the model is updated on lost focus.
            _cmbSupplier = CiD.AddVirtualComboBox<Common.Model.SupplierModel>(panel, Labels.Supplier, new Client.ObjectProviders.SuppliersProvider(_service, getFilterSuppliers), 20, "Society", "ID");
            CiD.AddBinding(_cmbSupplier, nameof(Common.Model.DocumentsModel._suppId), Selector.SelectedValueProperty, _currModel, updateSourceTrigger: UpdateSourceTrigger.LostFocus);

            _cmbSupplier.SelectionChanged += (sender, e) =>
            {
                if (_handleSelection)
                {
                    _handleSelection = false;
                    // Same lock as the warehouse: with more than one item in the lines grid, the
                    // previous supplier is restored and an information popup explains that the
                    // change is not allowed.
                    if (_dtgLine != null
                    && _dtgLine.Items.Count > 1
                    && e.RemovedItems.Count > 0)
                    {
                        ((ComboBox)sender).SelectedValue = (e.RemovedItems[0] as Common.Model.SupplierModel).ID;
                        new PopUp(TypePopUp.Information, Labels.ImpossibleChangeSupplier).ShowEx();
                        return;
                    }
                    if (_cmbSupplier.SelectedItem is Common.Model.SupplierModel wh)
                    {
                        _currModel.Supplier = wh;
                        // The supplier's default payment is applied only to a new document (ID 0),
                        // so a saved document keeps its stored payment type.
                        if (_currModel.ID == 0)
                        {
                            _cmbPaimentType.SelectedValue = wh.DefaultPayment;
                        }
                        // The other-destination list is reloaded from the chosen supplier's
                        // locations. The model's OtherLocationID is then reselected so a saved
                        // destination survives the reload. These combos are created later in this
                        // method, but the handler runs only on later selection events.
                        CiD.AddSource(_cmbOtherLocation, wh.OtherLocations, "ID", "Location");
                        _cmbOtherLocation.SelectedValue = _currModel.OtherLocationID;
                    }
                }

                _handleSelection = true;
            };

            _cmbPaimentType = CiD.AddComboBox(panel, Labels.PaymentType);
            CiD.AddSource(_cmbPaimentType, _service.GetPaymentTypes(new PaymentTypeFilter(false, false)), "ID", "PaymentType");
            // The payment handler is attached only after the source and binding are set up, below,
            // so it reacts to later user changes rather than to the initial setup.
            CiD.AddBinding(_cmbPaimentType, nameof(Common.Model.DocumentsModel.PaymentTypeId), Selector.SelectedValueProperty, _currModel);

            panel = CiD.AddWrapPanel(contentPanel);
            _cmbPaimentType.SelectionChanged += cmbPaimentType_SelectionChanged;

            _cmbOtherLocation = CiD.AddComboBox(panel, Labels.OtherDestination);
            CiD.AddBinding(_cmbOtherLocation, nameof(Common.Model.DocumentsModel.OtherLocationID), Selector.SelectedValueProperty, _currModel);

            panel = CiD.AddWrapPanel(contentPanel);
            _txtInfo = CiD.AddTextBox(panel, Labels.Info);
            CiD.AddBinding(_txtInfo, nameof(Common.Model.DocumentsModel.Info), TextBox.TextProperty, _currModel);

            _chkPaid = CiD.AddCheckBox(panel, Labels.Paid);
            // The Paid, Confirmed and Closed boxes only display model state; they are disabled so
            // the user cannot toggle them here.
            _chkPaid.IsEnabled = false;
            CiD.AddBinding(_chkPaid, nameof(Common.Model.DocumentsModel.Paid), ToggleButton.IsCheckedProperty, _currModel);

            _chkConfirmed = CiD.AddCheckBox(panel, Labels.Confirmed);
            _chkConfirmed.IsEnabled = false;
            CiD.AddBinding(_chkConfirmed, nameof(Common.Model.DocumentsModel.Confirmed), ToggleButton.IsCheckedProperty, _currModel);

            _chkClose = CiD.AddCheckBox(panel, Labels.Close);
            _chkClose.IsEnabled = false;
            CiD.AddBinding(_chkClose, nameof(Common.Model.DocumentsModel.Closed), ToggleButton.IsCheckedProperty, _currModel);

            _txtTotalToPay = CiD.AddTextBox(panel, Labels.TotalDocToPaid);
            _txtTotalToPay.IsReadOnly = true;
            CiD.AddBinding(_txtTotalToPay, nameof(Common.Model.DocumentsModel.TotalToPaid), TextBox.TextProperty, _currModel, LR_StringFormat.Currency);

            panel = CiD.AddWrapPanel(contentPanel);
            _txtTotalItem = CiD.AddTextBox(panel, Labels.TotalItem);
            _txtTotalItem.IsReadOnly = true;
            CiD.AddBinding(_txtTotalItem, nameof(Common.Model.DocumentsModel.TotalItems), TextBox.TextProperty, _currModel);

            _txtTotalRow = CiD.AddTextBox(panel, Labels.TotalRow);
            _txtTotalRow.IsReadOnly = true;
            CiD.AddBinding(_txtTotalRow, nameof(Common.Model.DocumentsModel.TotalRow), TextBox.TextProperty, _currModel);

            _txtTotalNoVat = CiD.AddTextBox(panel, Labels.TotalNoVat);
            _txtTotalNoVat.IsReadOnly = true;
            CiD.AddBinding(_txtTotalNoVat, nameof(Common.Model.DocumentsModel.TotalNoVat), TextBox.TextProperty, _currModel, LR_StringFormat.Currency);

            _txtTotalTax = CiD.AddTextBox(panel, Labels.TotalTax);
            _txtTotalTax.IsReadOnly = true;
            CiD.AddBinding(_txtTotalTax, nameof(Common.Model.DocumentsModel._totalTax), TextBox.TextProperty, _currModel, LR_StringFormat.Currency);

            _txtTotal = CiD.AddTextBox(panel, Labels.Total);
            _txtTotal.IsReadOnly = true;
            CiD.AddBinding(_txtTotal, nameof(Common.Model.DocumentsModel.Total), TextBox.TextProperty, _currModel, LR_StringFormat.Currency);

            // Only saved documents (ID not 0) that are confirmed or closed lock code, date,
            // warehouse and supplier. The payment type stays editable and is handled by
            // cmbPaimentType_SelectionChanged.
            if (_currModel != null && _currModel.ID != 0)
            {
                if (_currModel.Confirmed || _currModel.Closed)
                {
                    _txtSuppInvoiceCode.IsReadOnly = true;
                    _dtpDate.IsEnabled = false;
                    _cmbWarehouse.IsReadOnly = true;
                    _cmbSupplier.IsReadOnly = true;
                }
            }

            _currModel.DataChanged(false, []);
        }

        /// <summary>
        /// On an unconfirmed document this handler does nothing beyond the binding. On a confirmed
        /// one, choosing a non-null payment type asks for confirmation. Yes saves the whole
        /// document through AddOrUpdateDocument and closes the page on success. A failed save or a
        /// No restores the previous payment id taken from RemovedItems[0]. The finally block
        /// re-arms _handleSelection even when an exception is logged.
        /// </summary>
        private void cmbPaimentType_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            try
            {
                if (_handleSelection)
                {
                    _handleSelection = false;
                    if (_currModel.Confirmed)
                    {
                        // A null selection, such as the one raised when the value is cleared, is
                        // ignored and triggers neither the prompt nor the save.
                        if (_cmbPaimentType.SelectedValue.ToLongOrNull() != null)
                        {
                            var popUp = new PopUp(TypePopUp.ConfirmationAlert, Labels.WantChangePayment, this);
                            popUp.ShowEx();
                            if (popUp.DialogResult == true)
                            {
                                var result = _service.AddOrUpdateDocument(_currModel);
                                if (result.Result)
                                {
                                    new PopUp(TypePopUp.Success, Labels.OperationComplete).ShowEx();
                                    this.Close();
                                }
                                else { new PopUp(TypePopUp.Error, Labels.OperationFailed).ShowEx(); _cmbPaimentType.SelectedValue = (e.RemovedItems[0] as PaymentTypesModel).ID; }
                            }
                            else
                            {
                                // Restoring the old id raises SelectionChanged again. Because
                                // _handleSelection is still false at this point, that nested call
                                // skips the prompt.
                                _cmbPaimentType.SelectedValue = (e.RemovedItems[0] as PaymentTypesModel).ID;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
            finally
            {
                _handleSelection = true;
            }
        }


    }
}
