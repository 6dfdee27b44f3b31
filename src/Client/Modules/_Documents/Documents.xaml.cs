/*
 * Lists and manages documents of one DocumentType, fixed at construction, inside a navigator page
 * with a button bar, a filter panel, a paged grid and a summary box. Nearly every override and
 * click handler switches on that type and hands off to a type-specific method, such as
 * btnAddClickInventory or loadSummaryCustInvoice. The grid pages its rows through
 * DocumentsProvider, which calls back into GetFilter, so the filter controls are read each time
 * rows are fetched. Search refreshes the grid, then loads the summary for the type. Packing slips
 * can also be converted into invoices by posting the selected IDs straight to the client.
 */
using Client.ObjectProviders;
using Client.Services;
using Common.Enum;
using Common.Helper;
using Common.Helper.Extention;
using Common.Model;
using Common.Model.Filter;
using Common.Service.ServiceHelper;
using Common.Service.ServiceModel;
using Common.Service.ServiceModel.Documents;
using CR_ClientManagerService;
using SolteRel.Utility;
using CynerenLabels._Labels;
using ServiceStack;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using VisualApplicationFramework;
using VisualApplicationFramework.Controls.CustomControl;
using VisualApplicationFramework.Controls.CustomControl.CustomDateColums;
using VisualApplicationFramework.Controls.Virtualization;

namespace Client.Modules._Documents
{
    public partial class Documents : PageAncestralNavigator
    {
        #region DataGridButtons
        /// <summary>
        /// Grid column button field used with the revert action; btnRevertRow only acts for
        /// SellCashBarrier.
        /// </summary>
        private DataGridColumnButtonCustom _revertedBtn;
        #endregion

        #region Buttons

        /// <summary>
        /// Extra bar buttons created by AddCustomButton for some document types; they stay null for
        /// every other type.
        /// </summary>
        private System.Windows.Controls.Button _btnExportStatistic;
        private System.Windows.Controls.Button _btnDashboard;
        private System.Windows.Controls.Button _btnGenInvoice;
        private System.Windows.Controls.Button _btnGenPackingSlip;
        #endregion

        #region Filter Fields
        /// <summary>
        /// Filter controls shared by all document types; the helpers below read _cmbWarehouse,
        /// _cmbSupplier, _cmbCustomer and _cmbNumeration to build sub-filters.
        /// </summary>
        private System.Windows.Controls.TextBox _txtDocumentCode;
        private System.Windows.Controls.ComboBox _cmbWarehouse;
        private System.Windows.Controls.ComboBox _cmbSupplier;
        private System.Windows.Controls.ComboBox _cmbCustomer;
        private System.Windows.Controls.ComboBox _cmbNumeration;
        private System.Windows.Controls.CheckBox _chkConfirmed;
        private System.Windows.Controls.CheckBox _chkClose;
        private System.Windows.Controls.CheckBox _chkAssociated;
        private System.Windows.Controls.CheckBox _chkPaid;
        private System.Windows.Controls.CheckBox _chkReverted;
        private System.Windows.Controls.DatePicker _dtpDateFrom;
        private System.Windows.Controls.DatePicker _dtpDateTo;
        private System.Windows.Controls.CheckBox _chkPartialInventory;
        #endregion

        /// <summary>
        /// Wraps _client for document reads such as GetDocument and GetDocumentMainDocumentOf;
        /// built in the constructor from the same client.
        /// </summary>
        private Service _service;
        private DocumentsProvider _provider;

        #region General Fields
        /// <summary>
        /// Client connection passed in by the caller; besides feeding _service it is used directly
        /// in btnConvertIntoInvoiceClick to post the conversion request.
        /// </summary>
        private ClientManagerService _client = null;
        /// <summary>
        /// Chooses which type-specific branch every switch in this class takes; set once in the
        /// constructor and never changed here.
        /// </summary>
        private DocumentType _documentType;
        private DataGridColumnButtonCustom _goToInvoiceBtn;

        #endregion

        #region VirtualNavigator

        /// <summary>
        /// Paged grid of DocumentsModel rows; created in CreateVirtualNavigator, returned by
        /// GetVirtualNavigator and disposed in OnDispose.
        /// </summary>
        private VirtualRepeater<DocumentsModel> _virtualNavigator;

        #endregion

        private long? _numerationID = null;
        /// <summary>
        /// Takes the page name, client, document type, title and logo; the base constructor
        /// receives the add and delete permissions from UtilityModules.
        /// </summary>
        public Documents(string namePage, ClientManagerService client, DocumentType documentType, string title, Bitmap logo)
            : base(title, logo, namePage, SolteRel.Utility.UtilityModules.CanAdd, SolteRel.Utility.UtilityModules.CanDelete, true)
        {
            this.InitializeComponent();
            this._client = client;
            // The type is stored before AddCustomButton runs, because that method branches on it
            // to decide which extra buttons to add.
            this._documentType = documentType;
            this._service = new Service(this._client);
            // GetFilter is passed as a method, not as its result, so the provider gets a fresh
            // filter built from the current controls on each call instead of a snapshot.
            this._provider = new DocumentsProvider(this._service, this.GetFilter);

            this.AddCustomButton();
        }

        /// <summary>
        /// Adds the five standard buttons, the ones ButtonEnable toggles, so each of these fields
        /// must be set here before any search runs.
        /// </summary>
        protected override void CreateButton(WrapPanel wrapPanel)
        {
            this._btnSearch = CiD.AddButton(wrapPanel, Labels.Search, Labels.Search_Img, ButtonDictionary.Blank_52_Round_Img, ImageDictionary.Default_32_Img, LabelDictionary.Label_TextBlockDefaultButton);
            this._btnSearch.Click += this.btnSearchClick;
            // As the default button, Search is triggered when the user presses Enter in the page.
            this._btnSearch.IsDefault = true;

            this._btnClear = CiD.AddButton(wrapPanel, Labels.Clear, Labels.Clear_Img, ButtonDictionary.Blank_52_Round_Img, ImageDictionary.Default_32_Img, LabelDictionary.Label_TextBlockDefaultButton);
            this._btnClear.Click += this.btnClearClick;

            this._btnAdd = CiD.AddButton(wrapPanel, Labels.Add, Labels.Add_Img, ButtonDictionary.Blank_52_Round_Img, ImageDictionary.Default_32_Img, LabelDictionary.Label_TextBlockDefaultButton);
            this._btnAdd.Click += this.btnAddClick;

            this._btnDeleteTop = CiD.AddButton(wrapPanel, Labels.Delete, Labels.Delete_Img, ButtonDictionary.Blank_52_Round_Img, ImageDictionary.Default_32_Img, LabelDictionary.Label_TextBlockDefaultButton);
            this._btnDeleteTop.Click += this.btnDeleteTopClick;

            this._btnExport = CiD.AddButton(wrapPanel, Labels.Export, Labels.Export_Img, ButtonDictionary.Blank_52_Round_Img, ImageDictionary.Default_32_Img, LabelDictionary.Label_TextBlockDefaultButton);
            this._btnExport.Click += this.btnExportClick;
        }

        /// <summary>
        /// Builds the filter panel for the current type; a type with no case adds no filter
        /// controls.
        /// </summary>
        protected override void CreateFastTabFilter(WrapPanel wrapPanel)
        {
            switch (this._documentType)
            {
                case DocumentType.Inventory: this.createFastTabFilterInventary(wrapPanel); break;
                case DocumentType.SuppPackingSlip: this.createFastTabFilterSuppPackingSlip(wrapPanel); break;
                case DocumentType.SuppInvoice: this.createFastTabFilterSuppInvoice(wrapPanel); break;
                case DocumentType.CustPackingSlip: this.createFastTabFilterCustPackingSlip(wrapPanel); break;
                case DocumentType.CustInvoice: this.createFastTabFilterCustInvoice(wrapPanel); break;
                case DocumentType.WarehouseAdj: this.createFastTabFilterWarehouseAdj(wrapPanel); break;
                case DocumentType.SellCashBarrier: this.createFastTabFilterSellCashBarrier(wrapPanel); break;
            }
        }

        protected override void CreateVirtualNavigator()
        {
            // Rows load 100 at a time; multiSelect lets GetSelectedRow return several rows, which
            // btnConvertIntoInvoiceClick relies on; Search is handed over as a callback.
            this._virtualNavigator = new VirtualRepeater<DocumentsModel>(this._provider,
                this.InitColumnsBinding,
                pageSize: 100,
                multiSelect: true,
                this.Search);
            this.DetailBlock.Children.Add(this._virtualNavigator);
        }

        /// <summary>
        /// Keeps the base summary panel in _wrapSummary so the type-specific summary loaders can
        /// fill it.
        /// </summary>
        protected override WrapPanel CreateSummary()
        {
            this._wrapSummary= base.CreateSummary();

            return this._wrapSummary;
        }

        /// <summary>
        /// Fills the summary for the current type; Inventory and WarehouseAdj have no summary, so
        /// the group box is collapsed instead.
        /// </summary>
        private void loadSummary()
        {
            switch(this._documentType)
            {
                case DocumentType.Inventory:
                    // Dispatcher.Invoke runs the change on the UI thread and waits for it, so this
                    // works whichever thread calls loadSummary.
                    this.Dispatcher?.Invoke(delegate
                    {
                        this._summaryGroupBox.Visibility = Visibility.Collapsed;
                    });
                    break;
                case DocumentType.SuppPackingSlip:
                    this.loadSummarySuppPackingSlip();
                    break;
                case DocumentType.SuppInvoice:
                    this.loadSummarySuppInvoice();
                    break;
                case DocumentType.CustPackingSlip:
                    this.loadSummaryCustPackingSlip();
                    break;
                case DocumentType.CustInvoice:
                    this.loadSummaryCustInvoice();
                    break;
                case DocumentType.WarehouseAdj:
                    this.Dispatcher?.Invoke(delegate
                    {
                        this._summaryGroupBox.Visibility = Visibility.Collapsed;
                    });
                    break;
                case DocumentType.SellCashBarrier:
                    this.loadSummarySellCashBarrier();
                    break;
            }
        }

        /// <summary>
        /// Picks the grid column layout for the current type; the repeater calls this through the
        /// delegate given in CreateVirtualNavigator.
        /// </summary>
        protected override void InitColumnsBinding(DataGridCustom gridView)
        {
            switch(this._documentType)
            {
                case DocumentType.Inventory:
                    this.InitColumnsBindingInventary(gridView);
                    break;
                case DocumentType.SuppPackingSlip:
                    this.InitColumnsBindingSuppPackingSlip(gridView);
                    break;
                case DocumentType.SuppInvoice:
                    InitColumnsBindingSuppInvoice(gridView);
                    break;
                case DocumentType.CustPackingSlip:
                    this.InitColumnsBindingCustPackingSlip(gridView);
                    break;
                case DocumentType.CustInvoice:
                    this.InitColumnsBindingCustInvoice(gridView);
                    break;
                case DocumentType.WarehouseAdj:
                    this.InitColumnsBindingWarehouseAdj(gridView);
                    break;
                case DocumentType.SellCashBarrier:
                    this.InitColumnsBindingSellCashBarrier(gridView);
                    break;
            }
        }

        /// <summary>
        /// Buttons are disabled for the refresh and summary load. If either throws, the error is
        /// logged and reported, and the buttons are enabled again in any case.
        /// </summary>
        protected override void Search()
        {
            try
            {
                // ButtonEnable queues its work with BeginInvoke, so on the UI thread the disable
                // and the later enable both take effect only after this method returns, in that
                // order.
                this.ButtonEnable(false);

                //****REFRESH DATGRID****
                this._virtualNavigator.Refresh();

                this.loadSummary();
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                // The error popup is posted to the dispatcher so it can be shown from any thread.
                this.Dispatcher?.BeginInvoke(new Action(() =>
                {
                    new PopUp(TypePopUp.Exclamation, Labels.OperationFailed, this, VisualApplicationFramework.TextBlockDictionary.Label_TextBlock_Main, windowsDictionary: VisualApplicationFramework.WindowsDictionary.PopUp_Img_Green).ShowEx();
                }));
            }
            finally
            {
                this.ButtonEnable(true);
            }

        }

        /// <summary>
        /// Only the five standard buttons are toggled; the extra buttons from AddCustomButton stay
        /// enabled during a search.
        /// </summary>
        protected override void ButtonEnable(bool enable)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                this._btnSearch.IsEnabled = enable;
                this._btnClear.IsEnabled = enable;
                this._btnAdd.IsEnabled = enable;
                this._btnDeleteTop.IsEnabled = enable;
                this._btnExport.IsEnabled = enable;
            }));
        }

        /// <summary>
        /// Resets the filter controls of the current type; the grid is not refreshed here.
        /// </summary>
        protected override void ClearFieldFilter()
        {
            switch (this._documentType)
            {
                case DocumentType.Inventory:
                    this.clearFieldFilterInventary();
                    break;
                case DocumentType.SuppPackingSlip:
                    this.clearFieldFilterSuppPackingSlip();
                    break;
                case DocumentType.SuppInvoice:
                    this.clearFieldFilterSuppInvoice();
                    break;
                case DocumentType.CustPackingSlip:
                    this.clearFieldFilterCustPackingSlip();
                    break;
                case DocumentType.CustInvoice:
                    this.clearFieldFilterCustInvoice();
                    break;
                case DocumentType.WarehouseAdj:
                    this.clearFieldFilterWarehouseAdj();
                    break;
                case DocumentType.SellCashBarrier:
                    this.clearFieldFilterSellCashBarrier();
                    break;
            }
        }

        /// <summary>
        /// Builds the filter the provider uses for every page request; for a type with no case it
        /// returns null.
        /// </summary>
        protected override Common.Model.Filter.GenericFilter GetFilter()
        {
            switch (this._documentType)
            {
                case DocumentType.Inventory: return this.GetFilterInventory();
                case DocumentType.SuppPackingSlip: return this.GetFilterSuppPackingSlip();
                case DocumentType.SuppInvoice: return this.GetFilterSuppInvoice();
                case DocumentType.CustPackingSlip: return this.GetFilterCustPackingSlip();
                case DocumentType.CustInvoice: return this.GetFilterCustInvoice();
                case DocumentType.WarehouseAdj: return this.GetFilterWarehouseAdj();
                case DocumentType.SellCashBarrier: return this.GetFilterSellCashBarrier();
            }

            return null;
        }

        protected override Object GetVirtualNavigator()
        {
            return this._virtualNavigator;
        }

        #region Delete Functions
        /// <summary>
        /// Only SellCashBarrier documents can be reverted; for any other type this handler does
        /// nothing.
        /// </summary>
        private void btnRevertRow(Object sender, RoutedEventArgs e)
        {
            switch (this._documentType)
            {
                case DocumentType.SellCashBarrier:
                    this.btnRevertSellCashBarrier();
                    break;
            }
        }
        /// <summary>
        /// Row delete button handler: sends the delete to the type-specific method, which works on
        /// the grid's current row.
        /// </summary>
        private void btnDeleteRow(Object sender, RoutedEventArgs e)
        {
            switch (this._documentType)
            {
                case DocumentType.Inventory:
                    this.btnDeleteInventary();
                    break;
                case DocumentType.SuppPackingSlip:
                    this.btnDeleteSuppPackingSlip();
                    break;
                case DocumentType.SuppInvoice:
                    this.btnDeleteSuppInvoice();
                    break;
                case DocumentType.CustPackingSlip:
                    this.btnDeleteCustPackingSlip();
                    break;
                case DocumentType.CustInvoice:
                    this.btnDeleteCustInvoice();
                    break;
                case DocumentType.WarehouseAdj:
                    this.btnDeleteWarehouseAdj();
                    break;
                case DocumentType.SellCashBarrier:
                    this.btnDeleteSellCashBarrier();
                    break;
            }
        }
        #endregion

        #region Edit Functions
        /// <summary>
        /// The ID is read from the current row on the UI thread before the task starts, so later
        /// selection changes do not affect which document is opened.
        /// </summary>
        private void btnEditRow(Object sender, RoutedEventArgs e)
        {
            long ID = ((Models)this._virtualNavigator.CurrentItem).ID;
            Task.Run(() =>
            {
                // The full document is fetched on a worker thread so the page stays responsive;
                // the editor for the type is then opened on the UI thread.
                var response = this._service.GetDocument(ID, true);
                DocumentsModel document = response.DocumentModel;
                this.Dispatcher?.BeginInvoke(new Action(() =>
                {
                    switch (this._documentType)
                    {
                        case DocumentType.Inventory:
                            this.btnEditClickInventory(document);
                            break;
                        case DocumentType.SuppPackingSlip:
                            this.btnEditClickSuppPackingSlip(document);
                            break;
                        case DocumentType.SuppInvoice:
                            this.btnEditClickSuppInvoice(document);
                            break;
                        case DocumentType.CustPackingSlip:
                            this.btnEditClickCustPackingSlip(document);
                            break;
                        case DocumentType.CustInvoice:
                            this.btnEditClickCustInvoice(document);
                            break;
                        case DocumentType.WarehouseAdj:
                            this.btnEditClickWarehouseAdj(document);
                            break;
                        case DocumentType.SellCashBarrier:
                            this.btnEditClickSellCashBarrier(document);
                            break;
                    }
                }));
            });
        }
        #endregion

        #region Zoom Functions
        /// <summary>
        /// Opens the main document that the current packing slip belongs to; only SuppPackingSlip
        /// and CustPackingSlip react.
        /// </summary>
        private void btnZoomRow(Object sender, RoutedEventArgs e)
        {
            // This lookup runs on the calling thread before Task.Run; the task only posts the
            // navigation back to the dispatcher.
            DocumentsModel mainDocument = this._service.GetDocumentMainDocumentOf(((Models)this._virtualNavigator.CurrentItem).ID, true);
            Task.Run(() =>
            {
                this.Dispatcher?.BeginInvoke(new Action(() =>
                {
                    switch (this._documentType)
                    {
                        case DocumentType.SuppPackingSlip:
                            this.btnGoToInvoiceSuppPackingSlip(mainDocument);
                            break;

                        case DocumentType.CustPackingSlip:
                            this.btnGoToInvoiceCustPackingSlip(mainDocument);
                            break;
                    }
                }));
            });
        }
        #endregion

        #region Export
        private void btnExportClick(Object sender, RoutedEventArgs e)
        {
            this.Export<DocumentsModel>(this._virtualNavigator);
        }
        #endregion

        #region DeleteTop
        /// <summary>
        /// Bar-level delete, as opposed to the per-row btnDeleteRow; each type's method decides
        /// which rows it removes.
        /// </summary>
        private void btnDeleteTopClick(Object sender, RoutedEventArgs e)
        {
            switch (this._documentType)
            {
                case DocumentType.Inventory:
                    this.btnDeleteTopClickInventory();
                    break;
                case DocumentType.SuppPackingSlip:
                    this.btnDeleteTopClickSuppPackingSlip();
                    break;
                case DocumentType.SuppInvoice:
                    this.btnDeleteTopClickSuppInvoice();
                    break;
                case DocumentType.CustPackingSlip:
                    this.btnDeleteTopClickCustPackingSlip();
                    break;
                case DocumentType.CustInvoice:
                    this.btnDeleteTopClickCustInvoice();
                    break;
                case DocumentType.WarehouseAdj:
                    this.btnDeleteTopClickWarehouseAdj();
                    break;
                case DocumentType.SellCashBarrier:
                    this.btnDeleteTopClickSellCashBarrier();
                    break;
            }
        }
        #endregion

        #region AddClick
        /// <summary>
        /// SellCashBarrier has no case here, so Add does nothing for that type.
        /// </summary>
        private void btnAddClick(Object sender, RoutedEventArgs e)
        {
            switch (this._documentType)
            {
                case DocumentType.Inventory:
                    this.btnAddClickInventory();
                    break;
                case DocumentType.SuppPackingSlip:
                    this.btnAddClickSuppPackingSlip();
                    break;
                case DocumentType.SuppInvoice:
                    this.btnAddClickSuppInvoice();
                    break;
                case DocumentType.CustPackingSlip:
                    this.btnAddClickCustPackingSlip();
                    break;
                case DocumentType.CustInvoice:
                    this.btnAddClickCustInvoice();
                    break;
                case DocumentType.WarehouseAdj:
                    this.btnAddClickWarehouseAdj();
                    break;
            }
        }
        #endregion

        #region ClearClick
        /// <summary>
        /// Clears the filter controls without searching again; the grid keeps its rows until the
        /// next Search.
        /// </summary>
        private void btnClearClick(Object sender, System.Windows.RoutedEventArgs e)
        {
            this.ButtonEnable(false);


            this.ClearFieldFilter();

            this.ButtonEnable(true);
        }
        #endregion

        #region SearchClick
        private void btnSearchClick(Object sender, System.Windows.RoutedEventArgs e)
        {
            this.Search();
        }
        #endregion

        /// <summary>
        /// Warehouse sub-filter: ID comes from the combo's SelectedValue through ToIntOrNull, and
        /// the typed text is set as the name only when it is not empty, so both may be set at once.
        /// </summary>
        private Common.Model.Filter.WarehouseFilter getFilterWarehouse()
        {
            Common.Model.Filter.WarehouseFilter warehouseFilter = new Common.Model.Filter.WarehouseFilter(false, false);
            if (this._cmbWarehouse != null) warehouseFilter.ID = this._cmbWarehouse.SelectedValue.ToIntOrNull();
            if (!this._cmbWarehouse.Text.IsNullOrEmpties()) warehouseFilter.Warehouse = this._cmbWarehouse.Text;
            return warehouseFilter;

        }
        /// <summary>
        /// Same pattern as getFilterWarehouse: selected ID plus the typed text as Society.
        /// </summary>
        private Common.Model.Filter.SuppliersFilter getFilterSuppliers()
        {
            Common.Model.Filter.SuppliersFilter suppliersFilter = new Common.Model.Filter.SuppliersFilter("", null, false, false);
            if (this._cmbSupplier != null) suppliersFilter.ID = this._cmbSupplier.SelectedValue.ToIntOrNull();
            if (!this._cmbSupplier.Text.IsNullOrEmpties()) suppliersFilter.Society = this._cmbSupplier.Text;
            return suppliersFilter;
        }
        /// <summary>
        /// Same pattern as getFilterWarehouse: selected ID plus the typed text as Customer.
        /// </summary>
        private Common.Model.Filter.CustomersFilter getFilterCustomers()
        {
            Common.Model.Filter.CustomersFilter customersFilter = new Common.Model.Filter.CustomersFilter("", null, false, false);
            if (this._cmbCustomer != null) customersFilter.ID = this._cmbCustomer.SelectedValue.ToIntOrNull();
            if (!this._cmbCustomer.Text.IsNullOrEmpties()) customersFilter.Customer = this._cmbCustomer.Text;
            return customersFilter;
        }
        /// <summary>
        /// Maps the document type to the numeration series its documents use, for example
        /// CustInvoice to NumerationType.CustInvoice and WarehouseAdj to Adjustment; an unmatched
        /// type gives null.
        /// </summary>
        private Common.Model.Filter.NumerationsFilter getFilterNumerations()
        {
            NumerationType? numerationType;
            switch (this._documentType)
            {
                case DocumentType.Inventory:
                    numerationType = NumerationType.Number;
                    break;
                case DocumentType.SuppPackingSlip:
                    numerationType = NumerationType.SuppPackingSlip;
                    break;
                case DocumentType.SuppInvoice:
                    numerationType = NumerationType.SuppInvoice;
                    break;
                case DocumentType.CustPackingSlip:
                    numerationType = NumerationType.CustPackingSlip;
                    break;
                case DocumentType.CustInvoice:
                    numerationType = NumerationType.CustInvoice;
                    break;
                case DocumentType.WarehouseAdj:
                    numerationType = NumerationType.Adjustment;
                    break;
                case DocumentType.SellCashBarrier:
                    numerationType = NumerationType.SellCash;
                    break;
                default:
                    numerationType = null;
                    break;
            }

            // isDocument is set to true; the combo text is then applied as the Suffix filter when
            // not empty.
            Common.Model.Filter.NumerationsFilter numerationFilter = new Common.Model.Filter.NumerationsFilter(numerationType, "", "", null, isDocument: true);
            if (this._cmbNumeration != null) numerationFilter.ID = this._cmbNumeration.SelectedValue.ToIntOrNull();
            if (!this._cmbNumeration.Text.IsNullOrEmpties()) numerationFilter.Suffix = this._cmbNumeration.Text;
            return numerationFilter;
        }

        #region CONVERT INTO
        /// <summary>
        /// Converts the selected packing slips into invoices of the matching kind on the server,
        /// then refreshes the grid through Search.
        /// </summary>
        private void btnConvertIntoInvoiceClick(object sender, RoutedEventArgs e)
        {
            try
            {
                List<DocumentsModel> documents = this._virtualNavigator.GetSelectedRow(false);
                // If even one selected row is confirmed, nothing is converted and a warning is
                // shown; the whole selection is rejected, not just that row.
                if (documents.Where(w => w.Confirmed).Any())
                {
                    new PopUp(TypePopUp.Exclamation, Labels.CannotChangedConfirmedDocument, this, VisualApplicationFramework.TextBlockDictionary.Label_TextBlock_Main, windowsDictionary: VisualApplicationFramework.WindowsDictionary.PopUp_Img_Green).ShowEx();
                    return;
                }

                // After the check above every selected row is unconfirmed, so this gives all
                // selected IDs; with 3 rows selected, 3 IDs are sent.
                long[] IDs = documents.Where(w => w.Confirmed == false).Select(s => s.ID).ToArray();
                DocumentType target;
                // CustPackingSlip becomes CustInvoice and SuppPackingSlip becomes SuppInvoice; any
                // other type throws, and the catch below reports it as a failed operation.
                if (this._documentType == DocumentType.CustPackingSlip)
                {
                    target = DocumentType.CustInvoice;
                } else if (this._documentType == DocumentType.SuppPackingSlip)
                {
                    target = DocumentType.SuppInvoice;
                } else
                {
                    throw new Exception("Document type not managed");
                }
                // Posted straight through the client's encrypted channel, not through _service; a
                // false Result rethrows the server's exception into the same catch.
                var response = _client.EncryptedClient.Post(new ConvertIntoInvoiceRequest(IDs, target));
                if (!response.Result)
                {
                    throw response.Ex;
                }

                new PopUp(TypePopUp.PopUp_Image, Labels.OperationDone, this, VisualApplicationFramework.TextBlockDictionary.Label_TextBlock_Main, windowsDictionary: VisualApplicationFramework.WindowsDictionary.PopUp_Img_Green).ShowEx();

                //invoke refresh
                this.Search();
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                new PopUp(TypePopUp.Exclamation, Labels.OperationFailed, this, VisualApplicationFramework.TextBlockDictionary.Label_TextBlock_Main, windowsDictionary: VisualApplicationFramework.WindowsDictionary.PopUp_Img_Green).ShowEx();

            }

        }
        #endregion
        #region ADD BUTTON CUSTOM
        /// <summary>
        /// Adds type-specific buttons to the base bar: statistic export and dashboard for
        /// SellCashBarrier, invoice conversion for both packing slip types.
        /// </summary>
        private void AddCustomButton()
        {
            if (this._documentType == DocumentType.SellCashBarrier)
            {
                this._btnExportStatistic = CiD.AddButton(this._wrapPanelButton, Labels.ExportStatistic, Labels.ExportStatistic_Img, ButtonDictionary.Blank_52_Round_Img, ImageDictionary.Default_32_Img, LabelDictionary.Label_TextBlockDefaultButton);
                this._btnExportStatistic.Click += this.btnExportStatisticClick;

                this._btnDashboard = CiD.AddButton(this._wrapPanelButton, Labels.Dashboard, Labels.Dashboard_Img, ButtonDictionary.Blank_52_Round_Img, ImageDictionary.Default_32_Img, LabelDictionary.Label_TextBlockDefaultButton);
                this._btnDashboard.Click += this.btnDashboardClick;
            }

            if (this._documentType == DocumentType.CustPackingSlip || this._documentType == DocumentType.SuppPackingSlip)
            {
                this._btnGenInvoice = CiD.AddButton(this._wrapPanelButton, Labels.ConvertIntoInvoice, Labels.ConvertIntoInvoice_Img, ButtonDictionary.Blank_52_Round_Img, ImageDictionary.Default_32_Img, LabelDictionary.Label_TextBlockDefaultButton);
                this._btnGenInvoice.Click += this.btnConvertIntoInvoiceClick;
            }

        }
        #endregion
        /// <summary>
        /// Releases the repeater and drops the provider; after this GetVirtualNavigator returns
        /// null.
        /// </summary>
        protected override void OnDispose()
        {
            this._virtualNavigator.Dispose();
            this._virtualNavigator = null;
            this._provider = null;
        }
        protected override void OnFinalize()
        {
        }
    }
}
