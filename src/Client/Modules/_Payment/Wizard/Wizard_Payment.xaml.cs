/*
 * Edits a single customer or supplier payment: a header holding code, date, counterparty, payment
 * method, confirmed and closed flags and a total, plus a grid of lines that each point at an
 * unpaid, confirmed invoice. After load, DrawingHeader and DrawingDetail bind the controls to the
 * shared PaymentsModel in _currModel, and a worker task fetches a default code when none is set.
 * Lines are filled by typing a document code or by picking invoices from the F1 discovery dialog.
 * Each committed row is checked in dtgLine_RowEditEnding, and updateHeader then recomputes the
 * total and copies the grid rows back into the model. _cycleType decides which counterparty combo
 * exists and which numeration and document types are used; save swaps in the server's copy of the
 * model and rebinds the header.
 */
using VisualApplicationFramework;
using VisualApplicationFramework.Controls.CustomControl;
using VisualApplicationFramework.Controls.CustomControl.CustomDateColums;
using VisualApplicationFramework.Controls.Virtualization;
using CR_ClientManagerService;
using Client.ObjectProviders;
using Common;
using Common.BindingConverter;
using Common.Enum;
using Common.GlobalProperties;
using Common.Helper;
using Common.Helper.Extention;
using Common.Model;
using Common.Model.Filter;
using Common.Service;
using Common.Service.ServiceHelper;
using Common.Service.ServiceModel.Documents;
using Common.Service.ServiceModel.Numerations.Response;
using Common.Service.ServiceModel.PaymentMethod;
using Common.Service.ServiceModel.Payments;
using Common.StringFormat;
using Microsoft.Reporting.WinForms;
using ReportManager;
using ReportManager.Enum;
using ReportManager.ReportModel.ReportModel;
using Client.Services;
using ClientModule.CS_ObjectProviders.Discovery;
using ClientModule.CS_ObjectProviders;
using _Labels = NerpLabels._Labels.Labels;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Threading.Tasks;
using Xceed.Wpf.Toolkit;

namespace Client.Modules._Payment.Wizard
{
    /// <summary>
    /// Lógica de interacción para Wizard_Payment.xaml
    /// </summary>
    public partial class Wizard_Payment : PageAncestralHeaderDetail
    {
        #region variables
        /// <summary>
        /// Service used for numerations, payment methods, document lookups and for saving,
        /// confirming and deleting the payment.
        /// </summary>
        private Service _service;

        #region Header

        private TextBox _txtPaymentCode;
        private TextBox _txtInfo;
        private DatePicker _dtpDatePayment;
        private CheckBox _chkConfirmed;
        private CheckBox _chkClose;
        private ComboBox _cmbSupplier;
        private ComboBox _cmbCustomer;
        private ComboBox _cmbPaymentMethod;
        private TextBox _txtTotal;
        /// <summary>
        /// The payment being edited. Every header binding points at this instance, so when save
        /// replaces it with the server's copy, rebindHeader must bind the controls again.
        /// </summary>
        private PaymentsModel _currModel;
        private TabItem _tabGeneral;

        #endregion

        #region

        private TabItem _tabPaymentLine;
        private DataGrid _dtgPaymentLines;

        #endregion
        #region buttons
        private Button _btnTakeCode;
        private Button _btnConfirm;
        #endregion
        /// <summary>
        /// Passed on to the discovery dialog and to the invoice wizards opened from the zoom
        /// column.
        /// </summary>
        private ClientManagerService _client;
        /// <summary>
        /// Set once in the constructor. Selects customer or supplier behaviour: which combo is
        /// built, which numeration type is used, which invoice type is searched and which report
        /// layout is used.
        /// </summary>
        private CycleType _cycleType;
        private DataGridColumnButtonCustom _btnGoItem;
        private DataGridColumnButtonCustom _deleteBtn;
        #endregion
        /// <summary>
        /// Hands the edited payment to the base page, which works on it through this property.
        /// </summary>
        protected override Common.Model.Models CurrentModel => _currModel;

        #region Constructor

        /// <summary>
        /// Re-entrancy guard for the counterparty combo handlers. Setting SelectedValue back to the
        /// old item raises SelectionChanged again. Because the flag is false at that moment, the
        /// nested call skips the body and only sets the flag back to true.
        /// </summary>
        private bool _handleSelection = true;

        public Wizard_Payment(string name, CycleType cycleType, PaymentsModel currModel, string title, Bitmap logo, ClientManagerService client, Service service)
            : base(title, logo, name)
        {
            this.InitializeComponent();
            _currModel = currModel;
            _client = client;
            _service = service;
            _cycleType = cycleType;
            // The model itself records whether it is a customer or a supplier payment, so the
            // value goes with it to the service.
            _currModel.CycleType = _cycleType;
            Topmost = false;
            // Autosave runs only for payments that are not yet confirmed. Its return value
            // replaces the model that was passed in, so the rest of the page works on whatever
            // instance it hands back.
            if (!_currModel.Confirmed)
            {
                _currModel = StartAutosaveAndCheckPending<PaymentsModel>(()=> _currModel);
            }
        }
        #endregion
        /// <summary>
        /// Builds both parts of the page, focuses the code box and clears the change flag. It then
        /// fills in an empty payment code from the default numeration without blocking the window.
        /// </summary>
        protected override void AfterLoad(object sender, EventArgs e)
        {
            base.AfterLoad(sender, e);
            DrawingHeader();
            DrawingDetail();
            _txtPaymentCode?.Focus();
            // This comes after both Drawing methods because DrawingHeader itself calls
            // DataChanged. Without it, an untouched page would count as changed, and
            // _btnClose_Click would offer to save it.
            _currModel.IsChanged = false;//le quito el isChanged cuando termina de cargar
            // The service call runs on a worker thread. It writes only to the model and never
            // touches controls directly.
            Task.Run(() =>
            {
                var dataChanged = false;
                // Only an empty code is replaced. A payment loaded with a code keeps it.
                if (_currModel.PaymentCode.IsNullOrEmpties())
                {
                    // The customer cycle uses the customer payment numeration; any other cycle
                    // uses the supplier one.
                    var response = _service.GetDefaultNumerationDefault(_cycleType == CycleType.CUSTOMER ? NumerationType.Customer_Payment : Common.Enum.NumerationType.Supplier_Payment);
                    if (response.Result)
                    {
                        if (response.NumerationsModel != null)
                        {
                            _currModel.PaymentCode = response.NumerationsModel.GetNumerationCode();
                            dataChanged = true;
                        }
                    }
                }

                // DataChanged is raised only when a code was actually assigned, so that the bound
                // code box refreshes.
                if (dataChanged)
                {
                    _currModel.DataChanged();
                }
            });
        }

        /// <summary>
        /// Builds the General tab. Code, date and payment method go in the left column; the
        /// counterparty combo goes in the wrap panel; the flags, total and info go in the right
        /// column. Each control is bound to a property of _currModel.
        /// </summary>
        protected override void DrawingHeader()
        {
            _tabGeneral = this._tabHeader.AddTabItem(_Labels.General);
            _tabGeneral.IsSelected = true;
            var tabGeneralWrapPanel = _tabGeneral.AddDockPanel().AddScrollView().AddStackPanel().AddWrapPanel();
            var innerLeftColumnStack = tabGeneralWrapPanel.AddStackPanel(StackPanelDictionary.MarginLeft10_5_10_0);
            _txtPaymentCode = innerLeftColumnStack.AddTextBox(_Labels.PaymentCode);
            _txtPaymentCode.AddBinding("PaymentCode", TextBox.TextProperty, _currModel);
            // A text-less button with the prefix image. It opens the numeration chooser in
            // btnTakeCodeClick.
            _btnTakeCode = innerLeftColumnStack.AddButton("", _Labels.Prefix_Img, ButtonDictionary.Width75Height30_Left);
            _btnTakeCode.Click +=btnTakeCodeClick;
            _dtpDatePayment = innerLeftColumnStack.AddDatePicker(_Labels.Date);
            _dtpDatePayment.AddBinding("PaymentDate", DatePicker.SelectedDateProperty, _currModel);

            // Only one counterparty combo is created; the other field stays null.
            // getFilterCustomers, getFilterSuppliers, cOnLostFocus and rebindHeader all test for
            // that null.
            if (_cycleType == CycleType.CUSTOMER)
            {
                // The virtual combo gets customers from a provider that asks getFilterCustomers
                // for its filter, so a search uses whatever text is typed in the combo. Customer
                // is displayed and ID is the value.
                _cmbCustomer = tabGeneralWrapPanel.AddVirtualComboBox(_Labels.Customer, new CustomersProvider(_service, getFilterCustomers), 20, "Customer", "ID");
                // Through this binding, CustomerId is written back only when the combo loses
                // focus. The handler below copies the choice into the model as soon as the
                // selection changes.
                _cmbCustomer.AddBinding("CustomerId", Selector.SelectedValueProperty, _currModel, BindingMode.TwoWay, null, null, UpdateSourceTrigger.LostFocus);
                _cmbCustomer.SelectionChanged += (sender, e) =>
                {
                    if (this._handleSelection)
                    {
                        this._handleSelection = false;

                        // Once the grid holds more than one item and an earlier customer was
                        // selected, the change is undone. Example: two invoice lines exist for
                        // customer 5 and the user picks customer 9. SelectedValue is reset to 5,
                        // the message is shown, and the model keeps 5.
                        if (this._dtgPaymentLines != null && this._dtgPaymentLines.Items.Count > 1 && e.RemovedItems.Count > 0)
                        {

                            (sender as System.Windows.Controls.ComboBox).SelectedValue = (e.RemovedItems[0] as CustomerModel).ID;
                            new PopUp(TypePopUp.INFORMATION, _Labels.ImpossibleChangeCustomer).ShowEx();
                            this._handleSelection = true;
                            return;
                        }
                        else
                        {
                            // When the change is allowed, both the display name and the id are
                            // copied into the model straight away.
                            var customer = (_cmbCustomer.SelectedItem as CustomerModel);
                            if (customer != null)
                            {
                                _currModel.Customer = customer.Customer;
                                _currModel.CustomerId = customer.ID;
                            }
                        }
                    }

                    // Re-arms the guard after a normal pass and after a nested call that skipped
                    // the body.
                    this._handleSelection = true;
                };

            }
            else if (_cycleType == CycleType.SUPPLIER)
            {
                // Same pattern as the customer combo, using suppliers with Society as the
                // displayed text and ID as the value.
                _cmbSupplier = tabGeneralWrapPanel.AddVirtualComboBox(_Labels.Supplier, new SuppliersProvider(_service, getFilterSuppliers), 20, "Society", "ID");
                _cmbSupplier.AddBinding("SupplierId", Selector.SelectedValueProperty, _currModel, BindingMode.TwoWay, null, null, UpdateSourceTrigger.LostFocus);

                _cmbSupplier.SelectionChanged += (sender, e) =>
                {
                    if (this._handleSelection)
                    {
                        this._handleSelection = false;

                        // Reverts the supplier change on the same condition as for customers: the
                        // grid has more than one item and a previous supplier exists.
                        if (this._dtgPaymentLines != null && this._dtgPaymentLines.Items.Count > 1 && e.RemovedItems.Count > 0)
                        {
                            (sender as System.Windows.Controls.ComboBox).SelectedValue = (e.RemovedItems[0] as SupplierModel).ID;
                            new PopUp(TypePopUp.INFORMATION, _Labels.ImpossibleChangeSupplier).ShowEx();
                            this._handleSelection = true;
                            return;
                        }
                        else
                        {
                            // Copies the supplier name and id into the model when the change is
                            // allowed.
                            var supplier = (_cmbSupplier.SelectedItem as SupplierModel);
                            if (supplier != null)
                            {
                                _currModel.Supplier = supplier.Society;
                                _currModel.SupplierId = supplier.ID;
                            }
                        }
                    }
                    this._handleSelection = true;
                };
            }
            _cmbPaymentMethod = innerLeftColumnStack.AddComboBox(_Labels.PaymentMethod);
            // Payment methods are loaded once when the header is drawn, with ID as the value and
            // PaymentMethods as the displayed text.
            _cmbPaymentMethod.AddSource(_service.GetPaymentMethods(new PaymentMethodsFilter(false, true)), "ID", "PaymentMethods");
            _cmbPaymentMethod.AddBinding("PaymentMethodId", Selector.SelectedValueProperty, _currModel);
            var innerRightColumnStack = tabGeneralWrapPanel.AddStackPanel(StackPanelDictionary.MarginLeft10_5_10_0);
            _chkConfirmed = innerRightColumnStack.AddCheckBox(_Labels.Confirmed, LabelDictionary.NoYesMedium_Top15);
            // Both flags are display-only. Confirmation happens through the Confirm button and the
            // service.
            _chkConfirmed.IsEnabled = false;
            _chkConfirmed.AddBinding("Confirmed", ToggleButton.IsCheckedProperty, _currModel);
            _chkClose = innerRightColumnStack.AddCheckBox(_Labels.Close, LabelDictionary.SiNoMedium_Top15);
            _chkClose.IsEnabled = false;
            _chkClose.AddBinding("Closed", ToggleButton.IsCheckedProperty, _currModel);
            _txtTotal = innerRightColumnStack.AddTextBox(_Labels.Total);
            // The total is read-only because updateHeader computes it from the line values.
            _txtTotal.IsReadOnly = true;
            _txtTotal.AddBinding("Total", TextBox.TextProperty, _currModel, BindingMode.TwoWay, null, LR_StringFormat.Currency);
            _txtInfo = innerRightColumnStack.AddTextBox(_Labels.Info);
            _txtInfo.AddBinding("Info", TextBox.TextProperty, _currModel);

            // Locking applies only to a payment that already has an ID and is confirmed or closed.
            // A new model with ID 0 stays editable.
            if(_currModel != null && _currModel.ID != 0)
            {
                if (_currModel.Confirmed|| _currModel.Closed)
                {
                    _txtPaymentCode.IsReadOnly = true;
                    if (_cmbCustomer != null)
                    {
                        _cmbCustomer.IsEnabled = false;
                    }
                    if (_cmbSupplier != null)
                    {
                        _cmbSupplier.IsEnabled = false;
                    }
                    _cmbPaymentMethod.IsEnabled = false;
                    _dtpDatePayment.IsEnabled = false;
                    _txtInfo.IsReadOnly = true;
                    _chkConfirmed.IsEnabled = false;
                    _chkClose.IsEnabled = false;
                    _txtTotal.IsReadOnly = true;
                }
            }

            // Raised after all bindings exist, so the controls show the model's current values.
            this._currModel.DataChanged();
        }
        /// <summary>
        /// Save, Delete and Confirm take their visibility from the model's Confirmed flag through
        /// BindConvBoolToVisibility. Export and Close have no binding and are always shown.
        /// </summary>
        protected override void CreateButton(WrapPanel wrapPanel)
        {
            this._btnSave = wrapPanel.AddButton(_Labels.Save, _Labels.Save_Img, ButtonDictionary.Width60Height60);
            this._btnSave.Click += save_Click;
            this._btnSave.AddBinding("Confirmed", VisibilityProperty, _currModel, BindingMode.OneWay, new BindConvBoolToVisibility(true));
            this._btnDelete = wrapPanel.AddButton(_Labels.Delete, _Labels.Delete_Img, ButtonDictionary.Width60Height60);
            this._btnDelete.Click += delete_Click;
            this._btnDelete.AddBinding("Confirmed", VisibilityProperty, _currModel, BindingMode.OneWay, new BindConvBoolToVisibility(true));

            this._btnReport = wrapPanel.AddButton(_Labels.Export, _Labels.Export_Img, ButtonDictionary.Width60Height60);
            this._btnReport.Click += export_Click;

            _btnConfirm = wrapPanel.AddButton(_Labels.Confirm, _Labels.Confirm_Img, ButtonDictionary.Width60Height60);
            _btnConfirm.Click += btnConferm_Click;
            _btnConfirm.AddBinding("Confirmed", VisibilityProperty, _currModel, BindingMode.OneWay, new BindConvBoolToVisibility(true));

            this._btnClose = wrapPanel.AddButton(_Labels.Close, _Labels.Close_Img, ButtonDictionary.Width60Height60);
            this._btnClose.Click += _btnClose_Click;
        }
        /// <summary>
        /// Builds the Line tab. Only the document code and value columns are editable; date, totals
        /// and flags come from the looked-up invoice. Zoom and delete button columns follow, and
        /// the grid's editing and key events are wired up.
        /// </summary>
        protected override void DrawingDetail()
        {
            _tabPaymentLine = this._tabDetail.AddTabItem(_Labels.Line);
            _tabPaymentLine.IsSelected = true;

            #region tabLine

            this._dtgPaymentLines = _tabPaymentLine.AddDataGrid();
            // Leaving this cell runs cOnLostFocus, which looks up the invoice by its exact code
            // and fills in the row.
            var dc = new DataGridTextColumnCustom("DocumentCode", _Labels.DocumentCode, new DataGridLength(2, DataGridLengthUnitType.Star));            
            dc.OnLostFocus += cOnLostFocus;
            _dtgPaymentLines.Columns.Add(dc);
            // The amount paid on the line. It is written to the row on lost focus and checked
            // against the remaining amount when the row is committed.
            var value = new DataGridTextColumnCustom("ValueLine", _Labels.Value, new DataGridLength(1, DataGridLengthUnitType.Star), stringFormat: LR_StringFormat.CurrencyDateGridColumn, updateSourceTrigger: UpdateSourceTrigger.LostFocus);           
            _dtgPaymentLines.Columns.Add(value);

            var documentDate = new DataGridTextColumnCustom("DocumentDate", _Labels.DateDoc, new DataGridLength(2, DataGridLengthUnitType.Star), stringFormat: LR_StringFormat.Year2MonthDay); 
            _dtgPaymentLines.Columns.Add(documentDate);
            documentDate.IsReadOnly = true;
            var documentTotal = new DataGridTextColumnCustom("DocumentTotal", _Labels.TotalDoc, new DataGridLength(2, DataGridLengthUnitType.Star), stringFormat: LR_StringFormat.CurrencyDateGridColumn);
            _dtgPaymentLines.Columns.Add(documentTotal);
            documentTotal.IsReadOnly = true;
            var documentTotalToPaid = new DataGridTextColumnCustom("DocumentTotalToPaid", _Labels.TotalDocToPaid, new DataGridLength(2, DataGridLengthUnitType.Star), stringFormat:LR_StringFormat.CurrencyDateGridColumn);
            _dtgPaymentLines.Columns.Add(documentTotalToPaid);
            documentTotalToPaid.IsReadOnly = true;
            var colConfirmed = new DataGridCheckBoxColumnCustom("Confirmed", _Labels.Confirmed, new DataGridLength(1, DataGridLengthUnitType.Star), true, false, _dtgPaymentLines);
            _dtgPaymentLines.Columns.Add(colConfirmed);
            colConfirmed.IsReadOnly = true;
            var colClosed = new DataGridCheckBoxColumnCustom("Closed", _Labels.Closed, new DataGridLength(1, DataGridLengthUnitType.Star), true, false, _dtgPaymentLines);
            _dtgPaymentLines.Columns.Add(colClosed);
            colClosed.IsReadOnly = true;
            // The zoom column opens the invoice behind the selected line in its own wizard.
            _btnGoItem = new DataGridColumnButtonCustom(_Labels.Zoom_Img, new DataGridLength(50, DataGridLengthUnitType.Pixel));
            _dtgPaymentLines.Columns.Add(_btnGoItem);

            _btnGoItem.OnClick += _btnGoToDoc_OnClick;
            _deleteBtn = new DataGridColumnButtonCustom(_Labels.Delete_Img, new DataGridLength(50, DataGridLengthUnitType.Pixel));
            _dtgPaymentLines.Columns.Add(_deleteBtn);
            // A confirmed payment hides the delete column, and the handler below also refuses
            // deletion once Confirmed is set.
            if (_currModel.Confirmed)
            {
                _deleteBtn.Visibility = Visibility.Hidden;
            }
            else
            {
                _deleteBtn.Visibility = Visibility.Visible;
            }

            // Deletes by building a new list without the selected row and assigning it as
            // ItemsSource. The new-item placeholder row is never removed. updateHeader then copies
            // the list into the model and recomputes the total: with lines of 100 and 50, deleting
            // the 50 line leaves a total of 100.
            _deleteBtn.OnClick += (sender, e) =>
            {
                if (_dtgPaymentLines.SelectedItem != null)
                {
                    if (!_currModel.Confirmed)
                    {
                        if (_dtgPaymentLines.SelectedItem != CollectionView.NewItemPlaceholder)
                        {
                            _dtgPaymentLines.ItemsSource = _dtgPaymentLines.ItemsSource.Cast<PaymentLineModel>().Where(t => t != _dtgPaymentLines.SelectedItem).ToList();
                            updateHeader();
                        }
                    }
                }
            };

            // Re-evaluates whether the grid may be edited every time the cell selection moves.
            this._dtgPaymentLines.SelectedCellsChanged += (sender, e) => { 
                columnsEnabledChange();
            };

            _dtgPaymentLines.RowEditEnding += dtgLine_RowEditEnding;
            _dtgPaymentLines.KeyDown += dtgLine_KeyDown;


            if (_currModel != null)
            {
                // The grid receives a new list holding the same line objects. Field edits
                // therefore show in the model at once, but added or removed rows reach
                // PaymentLines only when updateHeader, Validate or the cancel branch of
                // RowEditEnding copy the list back.
                _dtgPaymentLines.ItemsSource = _currModel.PaymentLines.ToList();
                if (_currModel.Confirmed || _currModel.Closed)
                {
                    _dtgPaymentLines.IsReadOnly = true;
                }
            }
            // Colours each row by its own flags. A row that is not closed gets one colour, and a
            // row that is closed and confirmed gets the other. A row that is closed but not
            // confirmed keeps the default background.
            _dtgPaymentLines.LoadingRow += (sender, e) =>
            {

                PaymentLineModel docLine = e.Row.Item as PaymentLineModel;

                if (docLine != null)
                {

                    if (!docLine.Closed)
                    {
                        e.Row.Background = GlobalProperty.Instance().LineConfirmNotClose;                  
                    }
                    else if (docLine.Closed && docLine.Confirmed)
                    {
                        e.Row.Background = GlobalProperty.Instance().LineConfirmedAndClose;                  
                    }
                }
            };
            #endregion
        }

        //recorrre todas las cajas de texto que necesitan un validate
        //devuelve false si alguna no es valida y entonces no guarda
        public bool Validate()
        {
            // Checks run in order and stop at the first failure, showing its own message: code,
            // then date, then supplier (only in the supplier cycle), then each line's document.
            // Any exception is logged and counts as invalid.
            try
            {

                if (_txtPaymentCode.Text.IsNullOrEmpties())
                {
                    new PopUp(TypePopUp.INFORMATION, _Labels.PaymentCodeNotValid).ShowEx();
                    return false;
                }
                if (_dtpDatePayment.SelectedDate == null)
                {
                    new PopUp(TypePopUp.INFORMATION, _Labels.PaymentDateNotValid).ShowEx();
                    return false;
                }
                if (_cycleType == CycleType.SUPPLIER)
                {
                    if (_cmbSupplier.SelectedValue == null || _cmbSupplier.SelectedValue.ToInt() == 0)
                    {
                        new PopUp(TypePopUp.INFORMATION, _Labels.SupplierNotValid).ShowEx();
                        return false;
                    }
                }

                // Before the line check, Validate stamps the user and time and copies the grid
                // rows into the model. A call that then fails on a line has still changed these
                // fields.
                _currModel.UpdateBy = GlobalProperty.Instance().User;
                _currModel.UpdateDate = DateTime.Now;
                _currModel.PaymentLines = _dtgPaymentLines.ItemsSource.Cast<PaymentLineModel>().ToList();
                foreach (var line in _currModel.PaymentLines)
                {
                    // A line whose document lookup failed has DocumentId 0, so it blocks the save.
                    if(line.DocumentId <= 0)
                    {
                        new PopUp(TypePopUp.INFORMATION, _Labels.DocumentCodeNotValid).ShowEx();
                        return false;
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                Logger.Error(e);
                return false;
            }
        }

        /// <summary>
        /// Called by the supplier provider each time it queries. It returns a filter on the typed
        /// society text, or an empty filter if the combo does not exist yet.
        /// </summary>
        private SuppliersFilter getFilterSuppliers()
        {
            var filter = new SuppliersFilter("");
            if (_cmbSupplier != null)
            {
                filter.Society = _cmbSupplier.Text;
            }
            return filter;
        }

        /// <summary>
        /// Customer counterpart of getFilterSuppliers, filtering on the text typed in the customer
        /// combo.
        /// </summary>
        private CustomersFilter getFilterCustomers()
        {
            var filter = new CustomersFilter("");
            if (_cmbCustomer != null)
            {
                filter.Customer = _cmbCustomer.Text;
            }
            return filter;
        }

        /// <summary>
        /// Runs only when a real line is selected. It makes the grid read-only for a closed or
        /// confirmed payment and editable otherwise.
        /// </summary>
        private void columnsEnabledChange()
        {
            if (_dtgPaymentLines.SelectedItem is PaymentLineModel model)
            {
                if (_currModel.Closed || _currModel.Confirmed)
                {
                    _dtgPaymentLines.IsReadOnly = true;
                }
                else if(!_currModel.Confirmed)
                {          
                    _dtgPaymentLines.IsReadOnly = false;
                }
            }
        }
        /// <summary>
        /// Fetches the full document by the line's DocumentId and opens the customer or supplier
        /// invoice wizard for it as a dialog, titled with the line's document code.
        /// </summary>
        private void _btnGoToDoc_OnClick(object sender, RoutedEventArgs e)
        {
            if (this._dtgPaymentLines.SelectedItem != null)
            {
                var line = this._dtgPaymentLines.SelectedItem as PaymentLineModel;

                if (line != null)
                {
                    if (_cycleType == CycleType.CUSTOMER)
                    {
                        ShowWindowsAsDialog(typeof(Client.Modules._Documents.Wizard.Wizard_CustInvoice), "Wizard_CustInvoice_Dialog", WindowsDictionary.MaxWidth1140Height800Max, _service.GetDocument(line.DocumentId, true).DocumentModel, line.DocumentCode, _Labels.CustInvoice_Img.ToBitmap(), _client, _service);

                    }
                    else if (_cycleType == CycleType.SUPPLIER)
                    {
                        ShowWindowsAsDialog(typeof(Client.Modules._Documents.Wizard.Wizard_SuppInvoice), "Wizard_SuppInvoice_Dialog", WindowsDictionary.MaxWidth1140Height800Max, _service.GetDocument(line.DocumentId, true).DocumentModel, line.DocumentCode, _Labels.SuppInvoice_Img.ToBitmap(), _client, _service);
                    }
                }
            }
        }
        //funcion que se dispara al perder el foco del nerptextbox codigo del documento
        private void cOnLostFocus(object sender, RoutedEventArgs e)
        {
            // Looks up one confirmed, unpaid invoice of the cycle's type whose code equals the
            // trimmed text, limited to the selected counterparty. An empty box does nothing.
            TextBox box = sender as TextBox;
            if (box != null)
            {
                if (!box.Text.IsNullOrEmpties())
                {
                    var code = box.Text.Trim();
                    // CurrentItem is the row being edited, which is the row whose code cell just
                    // lost focus.
                    var line = _dtgPaymentLines.CurrentItem as PaymentLineModel;
                    if (line != null)
                    {
                        DocumentType dt = _cycleType == CycleType.CUSTOMER ? DocumentType.CustomerInvoice : DocumentType.SupplierInvoice;
                        var documentFilter = new DocumentsFilter(false, dt)
                        {
                            ExactCode = true,
                            DocumentCode = code,
                            Confirmed = true,
                            Paid = false,
                        };
                        if (_cmbCustomer != null)
                        {
                            // When nothing is selected, ToLongOrNull gives null and the filter
                            // gets 0 as the id.
                            documentFilter.CustomerId = _cmbCustomer.SelectedValue.ToLongOrNull().GetValueOrDefault();
                        }
                        if (_cmbSupplier != null)
                        {
                            documentFilter.SupplierId = _cmbSupplier.SelectedValue.ToLongOrNull().GetValueOrDefault();
                        }
                        var response = _service.GetDocuments(documentFilter);


                        // A null response, or no matches, leaves doc null; updateLineFromDocument
                        // then clears the line and warns the user.
                        var doc = response?.DocumentsModels?.FirstOrDefault();
                        updateLineFromDocument(line, doc);
                    }
                }
            }
        }
        //añade los datos del documento a la linea
        private void updateLineFromDocument(PaymentLineModel line, DocumentsModel doc)
        {
            // On a miss, the id and all amounts are set to 0 while the typed code and the date
            // stay as they are. The commit check in dtgLine_RowEditEnding then rejects the row
            // because DocumentId is 0.
            if (doc == null)
            {
                line.DocumentId = 0;
                line.DocumentTotal = 0;
                line.DocumentTotalToPaid = 0;
                line.ValueLine = 0;
                new PopUp(TypePopUp.INFORMATION, _Labels.DocumentCodeNotValid, this).ShowEx();
            }
            else
            {
                line.DocumentId = doc.ID;
                line.DocumentCode = doc.DocumentCode;
                line.DocumentDate = doc.Date;
                line.DocumentTotal = doc.Total;
                // The proposed payment is the remaining amount. Example: an invoice with Total 120
                // and TotalToPaid 80 gives DocumentTotal 120, DocumentTotalToPaid 80 and ValueLine
                // 80. A missing TotalToPaid becomes 0.
                line.DocumentTotalToPaid = doc.TotalToPaid.GetValueOrDefault();
                line.ValueLine = doc.TotalToPaid.GetValueOrDefault();
            }
            // Raised so the row's cells show the new values.
            line.DataChanged();
        }
        //evento que salta cuando se pulsa en el datagrid una tecla, esta filtra la tecla f1
        private void dtgLine_KeyDown(object sender, KeyEventArgs e)
        {
            // F1 on a selected line opens a multi-select list of confirmed, unpaid invoices of the
            // selected counterparty. The documents already in the model's lines are excluded.
            // Errors are logged.
            try
            {
                if (e.Key == Key.F1)
                {
                    // Marked handled so the key goes no further than this grid.
                    e.Handled = true;
                    var dtg = sender as DataGrid;
                    if (dtg != null)
                    {
                        var paymentLine = dtg.SelectedItem as PaymentLineModel;
                        if (paymentLine != null)
                        {
                            DocumentsFilter filter = null;
                            if (_cycleType == CycleType.CUSTOMER)
                            {
                                filter = new DocumentsFilter(false, DocumentType.CustomerInvoice)
                                {
                                    CustomerId = _cmbCustomer.SelectedValue.ToLongOrNull().GetValueOrDefault(),
                                    Paid = false,
                                    Confirmed = true,
                                    ExcludeIDs = _currModel.PaymentLines.Select(s=> s.DocumentId).ToArray()
                                };
                            }
                            else if (_cycleType == CycleType.SUPPLIER)
                            {
                                // The supplier search also sets ForPayments, which the customer
                                // search does not.
                                filter = new DocumentsFilter(false, DocumentType.SupplierInvoice)
                                {
                                    SupplierId = _cmbSupplier.SelectedValue.ToLongOrNull().GetValueOrDefault(),
                                    Paid = false,
                                    Confirmed = true,
                                    ExcludeIDs = _currModel.PaymentLines.Select(s=> s.DocumentId).ToArray(),
                                    ForPayments = true
                                };
                            }
                            if (filter != null)
                            {
                                var discovery = new DiscoveryDocuments(SelectionMode.Multiple, _client, filter);
                                discovery.ShowEx();

                                if (discovery != null)
                                {
                                    if (discovery.DialogResult.GetValueOrDefault())
                                    {
                                        // When several invoices are chosen, the row F1 was pressed
                                        // on is dropped and one new line is added per invoice.
                                        // Example: pressing F1 on an empty row and picking three
                                        // invoices leaves three new lines.
                                        if (discovery.SelectedItems?.Any() == true)
                                        {

                                            _currModel.PaymentLines.Remove(paymentLine);
                                            for (int i = 0; i < discovery.SelectedItems.Length; i++)
                                            {
                                                var line = new PaymentLineModel();
                                                updateLineFromDocument(line, discovery.SelectedItems[i]);
                                                _currModel.PaymentLines.Add(line);
                                            }

                                            // Clearing ItemsSource first makes the grid rebind,
                                            // because assigning the same list instance again would
                                            // not change the property.
                                            _dtgPaymentLines.ItemsSource = null;
                                            _dtgPaymentLines.ItemsSource = _currModel.PaymentLines;
                                            updateHeader();
                                          
                                        }
                                        else if (discovery.SelectedItem != null)
                                        {
                                            updateLineFromDocument(paymentLine, discovery.SelectedItem);
                                        }
                                       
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
        /// Sums ValueLine over the grid rows and skips the placeholder, which is not a
        /// PaymentLineModel. Lines of 80 and 45.5 give a Total of 125.5. The rows are then copied
        /// into the model and the change is raised.
        /// </summary>
        private void updateHeader()
        {
            double total = 0;
            foreach (var line in _dtgPaymentLines.ItemsSource)
            {
                var paymentLine = line as PaymentLineModel;
                if(paymentLine != null)
                {
                    total += paymentLine.ValueLine;
                }
            }
            _currModel.Total = total;
            _currModel.PaymentLines = _dtgPaymentLines.ItemsSource.Cast<PaymentLineModel>().ToList();
            _currModel.DataChanged();
        }
        private void dtgLine_RowEditEnding(object sender, DataGridRowEditEndingEventArgs e)
        {
            // On commit, a row is rejected if it has no document or a value of zero or less. It is
            // also rejected if its document code appears more than once in the grid (the row
            // counts itself, so one other copy is enough) or if its value exceeds the remaining
            // amount, for example 90 against 80. Rejected rows stay in edit mode and skip
            // updateHeader.
            if (e.EditAction == DataGridEditAction.Commit)
            {
                var line = e.Row.Item as PaymentLineModel;
                if(line != null)
                {
                    if (line.DocumentId == 0 || line.ValueLine <= 0)
                    {
                        e.Cancel = true;
                        new PopUp(TypePopUp.INFORMATION, _Labels.PaymentRowNotValid).ShowEx();
                        return;
                    }
                    else if (_dtgPaymentLines.ItemsSource.Cast<PaymentLineModel>().Count(w => w.DocumentCode == line.DocumentCode) > 1)
                    {
                        e.Cancel = true;
                        new PopUp(TypePopUp.INFORMATION, _Labels.DocumentInsertYet).ShowEx();
                        return;
                    }
                    else if (line.ValueLine > line.DocumentTotalToPaid)
                    {
                        e.Cancel = true;
                        new PopUp(TypePopUp.INFORMATION, _Labels.ValuePaymentTooHigh).ShowEx();
                        return;
                    }
                }
            }

            else if(e.EditAction == DataGridEditAction.Cancel)
            {
                // A cancelled edit removes the row entirely: the grid rows are copied into the
                // model, the row is taken out, and the model's own list becomes the ItemsSource.
                var line = e.Row.Item as PaymentLineModel;
                if (line != null)
                {
                    _currModel.PaymentLines = _dtgPaymentLines.ItemsSource.Cast<PaymentLineModel>().ToList();
                    _currModel.PaymentLines.Remove(line);
                    _dtgPaymentLines.ItemsSource = _currModel.PaymentLines;
                }
            }

            // Reached after a valid commit, a cancel, or any other edit action, so the total
            // always follows the rows.
            updateHeader();
        }

        private void btnTakeCodeClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // A code can be taken only for a payment that has not been saved yet. The user
                // picks one of the open numerations of the cycle's type, and that numeration
                // issues a new code into the model.
                if (_currModel.ID == 0)
                {
                    NumerationType typePrefix = _cycleType == CycleType.CUSTOMER ? NumerationType.Customer_Payment : NumerationType.Supplier_Payment;
                    var response = _service.GetItemPrefix(new NumerationsFilter(typePrefix) { Closed = false });
                    if (response.Result)
                    {
                        VisualApplicationFramework.PopUp popUp = new VisualApplicationFramework.PopUp(VisualApplicationFramework.TypePopUp.COMBO, _Labels.ChooseNumeration);
                        var combo = popUp.ControlWrapPanel.AddStackPanel(StackPanelDictionary.Margin0_10_0_0).AddComboBox(_Labels.Numerations);
                        combo.AddSource(response.NumerationsModels, "ID", "PrefixSuffix");
                        popUp.ShowEx();
                        // If the user answers No, closes the numeration chooser or picks none,
                        // nothing is taken.
                        if (popUp.DialogResult != true || combo.SelectedValue == null || combo.SelectedItem == null)
                        {
                            return;
                        }
                        // Only after a choice does the service take a new code from the selected
                        // numeration, so closing the chooser uses up no number.
                        var resTake = _service.TakeNewItemCode(combo.SelectedItem as NumerationsModel);
                        if (resTake.Result)
                        {
                            _currModel.PaymentCode = resTake.NumerationsModel.GetNumerationCode();
                            _currModel.DataChanged();
                        }
                        else
                        {
                            new PopUp(TypePopUp.ERROR, _Labels.GetInfoError).ShowEx();
                        }
                    }
                    else
                    {
                        new PopUp(TypePopUp.ERROR, _Labels.GetInfoError).ShowEx();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }
        private bool save()
        {
            try
            {
                // A payment that is both confirmed and closed skips validation and the service
                // call, yet still clears the autosave and returns true.
                if (!_currModel.Confirmed || !_currModel.Closed)
                {
                    if (Validate())
                    {
                        GlobalStaticMethods.MouseStateWait();
                        var response = _service.AddOrUpdatePayment(_currModel);
                        GlobalStaticMethods.MouseStateArrow();
                        // The service returns the saved payment. It replaces _currModel, so the
                        // header is rebound and the grid gets a copy of the saved lines. The
                        // change flags on the payment and on every line are then cleared, which
                        // stops the close prompt.
                        if (response?.Result == true)
                        {
                            _currModel = response.PaymentsModel;
                            rebindHeader();
                            _dtgPaymentLines.ItemsSource = _currModel.PaymentLines.ToList();
                            _currModel.DataChanged();
                            _currModel.IsChanged = false;
                            _currModel.PaymentLines.ToList().ForEach(f => f.IsChanged = false);
                        }
                        else
                        {
                            new PopUp(TypePopUp.ERROR, _Labels.AddOrUpdateError).ShowEx();
                            return false;
                        }
                    }
                    else
                    {
                        new PopUp(TypePopUp.INFORMATION, _Labels.ErrorValidation).ShowEx();
                        return false;
                    }

                    new PopUp(TypePopUp.CHECK, _Labels.SaveDone).ShowEx();
                }
                // After a successful save there is nothing pending, so the autosave copy is
                // discarded.
                this.ClearAutosave();
                return true;
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                // The exception may come after the wait cursor was set, so the arrow cursor is
                // restored here.
                GlobalStaticMethods.MouseStateArrow();
                return false;
            }
        }
        /// <summary>
        /// Binds every header control again to the current _currModel. save needs this because it
        /// swaps in a new model instance.
        /// </summary>
        private void rebindHeader()
        {
            _txtPaymentCode.AddBinding("PaymentCode", TextBox.TextProperty, _currModel);
            _dtpDatePayment.AddBinding("PaymentDate", DatePicker.SelectedDateProperty, _currModel);
            _cmbCustomer?.AddBinding("CustomerId", Selector.SelectedValueProperty, _currModel, BindingMode.TwoWay, null, null, UpdateSourceTrigger.LostFocus);
            _cmbSupplier?.AddBinding("SupplierId", Selector.SelectedValueProperty, _currModel, BindingMode.TwoWay, null, null, UpdateSourceTrigger.LostFocus);
            _cmbPaymentMethod.AddBinding("PaymentMethodId", Selector.SelectedValueProperty, _currModel);
            _chkConfirmed.AddBinding("Confirmed", ToggleButton.IsCheckedProperty, _currModel);
            _chkClose.AddBinding("Closed", ToggleButton.IsCheckedProperty, _currModel);
            _txtTotal.AddBinding("Total", TextBox.TextProperty, _currModel, BindingMode.TwoWay, null, LR_StringFormat.Currency);
            _txtInfo.AddBinding("Info", TextBox.TextProperty, _currModel);
        }

        /// <summary>
        /// Opens a receivable or payable report without waiting for it to close. One header record
        /// comes from _currModel, and one line record comes from each entry in
        /// _currModel.PaymentLines. A Header parameter carries the customer or supplier title.
        /// Errors are logged.
        /// </summary>
        private void export_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ReportsLayout reportLayout = this._cycleType == CycleType.CUSTOMER? ReportsLayout.Receivable:ReportsLayout.Payable;
                List<ReportParameter> REP = null;
                List<PaymentReportModel> DOM = new List<PaymentReportModel>();
                List<PaymentLineReportModel> DOLM = new List<PaymentLineReportModel>();

                List<ReportDataSource> RDS = new List<ReportDataSource>();
                DOM.Add(new PaymentReportModel(this._currModel));
                if (DOM != null && DOM.Count > 0)
                {

                    //hace falta la cabecera y las líneas del documento
                    foreach (var line in this._currModel.PaymentLines)
                    {
                        DOLM.Add(new PaymentLineReportModel(line));

                    }

                    REP = new List<ReportParameter>();
                    REP.Add(new ReportParameter("Header",_cycleType == CycleType.CUSTOMER? _Labels.PaymentsCust : _Labels.PaymentsSupp));

                    // Dataset names come from the Datasets enum names, which the report layout
                    // looks up.
                    RDS.Add(new ReportDataSource(Datasets.ReportPaymentModel.ToString(), DOM));
                    RDS.Add(new ReportDataSource(Datasets.ReportPaymentLineModel.ToString(), DOLM));

                    //abre directamente el informe 
                    var reportFrom = new ReportForm(reportLayout, REP, RDS.ToArray());
                    reportFrom.Show();
                }

            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        private void delete_Click(object sender, RoutedEventArgs e)
        {
            // Confirmed or closed payments cannot be deleted. Otherwise the user confirms, the
            // service deletes the payment if it was ever saved, and the window closes.
            if (_currModel.Confirmed || _currModel.Closed)
            {
                new PopUp(TypePopUp.INFORMATION, _Labels.PaymentConfirmedOrCloseYet).ShowEx();
            }
            else
            {
                var popUpOrder = new PopUp(TypePopUp.YESNO, _Labels.ConfirmDeleteDoc, this);
                popUpOrder.ShowEx();
                if (popUpOrder.DialogResult == false)
                {
                    return;
                }
                //si el modelo no tiene id provoca un error al borrarlo porque no esta en la bbdd
                if (_currModel.ID != 0)
                {
                    if (!_service.DeletePayments(new PaymentsModel[] { _currModel }))
                    {
                        new PopUp(TypePopUp.ERROR, _Labels.DeleteError).ShowEx();
                        return;
                    }
                }
                // Closing also happens for a payment that was never saved, since there is nothing
                // to delete on the server.
                Close();

            }
        }

        private void save_Click(object sender, RoutedEventArgs e)
        {
            save();
        }

        /// <summary>
        /// Asks for confirmation, validates, and sends the model to ConfirmPayment, then closes the
        /// window. Because Validate runs first, the model already holds the grid rows and the
        /// update stamp when it is sent. A failed confirmation or validation leaves the window
        /// open.
        /// </summary>
        private void btnConferm_Click(object sender, RoutedEventArgs e)
        {
            PopUp popUpOrder = new PopUp(TypePopUp.YESNO, _Labels.WantConfirmPayment);
            popUpOrder.ShowEx();
            if (popUpOrder.DialogResult == false)
            {
                return;
            }
            if (!_currModel.Confirmed || !_currModel.Closed)
            {
                if (Validate())
                {
                    var response = _service.ConfirmPayment(_currModel);
                    if (!response.Result)
                    {
                        new PopUp(TypePopUp.ERROR, _Labels.ConfirmError).ShowEx();
                        return;
                    }
                    new PopUp(TypePopUp.CHECK, _Labels.ConfirmDone).ShowEx();
                }
                else
                {
                    new PopUp(TypePopUp.INFORMATION, _Labels.ErrorValidation).ShowEx();
                    return;
                }
            }
            this.Close();
        }

        /// <summary>
        /// The save prompt appears only when the payment or any of its lines has changed and the
        /// payment is not confirmed. Dismissing the prompt without an answer counts as yes through
        /// GetValueOrDefault(true). A failed save keeps the window open.
        /// </summary>
        private void _btnClose_Click(object sender, RoutedEventArgs e)
        {
            if (_currModel.IsChanged || _currModel.PaymentLines.Any(w => w.IsChanged))
            {
                if (!_currModel.Confirmed)
                {
                    var popUp = new PopUp(TypePopUp.YESNO, _Labels.SavingBeforeClose);
                    popUp.ShowEx();
                    if (popUp.DialogResult.GetValueOrDefault(true))
                    {
                        if (!save())
                        {
                            return;
                        }
                    }
                }
            }
            this.Close();
        }
        #region Dispose

        protected override void OnDispose()
        {

        }
        #endregion
        #region finalizer

        protected override void OnFinalize()
        {
        }
        #endregion
    }
}
