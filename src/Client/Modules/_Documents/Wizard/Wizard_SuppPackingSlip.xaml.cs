/*
 * Provides the editing window for a supplier packing slip. The header tab binds code, date,
 * warehouse, supplier, other location, status flags and totals to one DocumentsModel, and the
 * detail tabs hold the document lines grid and a meat-control grid. Line edits run through
 * updateRow, which recomputes a line's totals, and updateHeader, which sums the grid back into the
 * model. Validate copies both grids into the model before save, confirm or the item-list command
 * send it to the service. Lines can also be filled from a supplier import, from an imported buffer
 * processed on a progress-bar worker, or through the LetturaIaDocumento flow that calls back
 * through IDestinazioneLetturaIa.
 */
using System;
using System.Collections;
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
using System.Windows.Threading;
using Client.Modules._Documents.Wizard;
using Client.Modules._Items.Wizard;
using Client.Modules._ItemList.Wizard;
using Client.ObjectProviders;
using SolteRel.Utility;
using ClientModule.CS_ObjectProviders.Discovery;
using Common.BindingConverter;
using Common.Enum;
using Common.GlobalProperties;
using Common.Helper;
using Common.Helper.Extention;
using Common.MessageDictionary;
using Common.Model;
using Common.Model.Filter;
using Common.Model.Imports;
using Common.Model.Internal;
using Common.Model.View;
using Common.Service.ServiceHelper;
using Common.Service.ServiceModel.Documents;
using Common.Service.ServiceModel.LettureIa;
using Common.Service.ServiceModel.Numerations.Response;
using Common.StringFormat;
using CynerenLabels._Labels;
using ReportManager;
using ReportManager.Enum;
using ReportManager.ReportModel.ReportModel;
using VisualApplicationFramework;
using VisualApplicationFramework.Controls;
using VisualApplicationFramework.Controls.CustomControl;
using VisualApplicationFramework.Controls.CustomControl.CustomDateColums;
using VisualApplicationFramework.Controls.SmartPopUps;
using VisualApplicationFramework.Controls.Virtualization;
using VisualApplicationFramework.Progress_Bar;
using VapControl = VisualApplicationFramework.Controls;
using _Labels = CynerenLabels._Labels.Labels;


namespace Client.Modules._Documents.Wizard
{
    /// <summary>
    /// Interaction logic for Wizard_SuppPackingSlip.xaml
    /// </summary>
    public partial class Wizard_SuppPackingSlip : PageAncestralHeaderDetail, IDestinazioneLetturaIa
    {
        /// <summary>
        /// Extra line columns made by LetturaIaGriglia.CreaColonne inside DrawingDetail;
        /// aggiornaColonneIa passes them back with the current lines and the Confirmed flag to set
        /// their visibility.
        /// </summary>
        private DataGridTextColumnCustom _colIaMotivo = null;
        private DataGridCheckBoxColumnCustom _colIaVerificata = null;
        /// <summary>
        /// A reading handed over by CaricaLetturaFatta before the window is ready, kept together
        /// with the document type it came from in _letturaIaDa; riprendiLetturaIa consumes it once
        /// AfterLoad's background work has finished.
        /// </summary>
        private LeggiDocumentoIaResponse _letturaIaInAttesa = null;
        private DocumentType _letturaIaDa;

        /// <summary>
        /// The flow gets this window as its destination, and every change it makes to the header or
        /// the grid comes back through the explicit IDestinazioneLetturaIa members below.
        /// </summary>
        private void btnLeggiIa_Click(object sender, RoutedEventArgs e) { new LetturaIaDocumento(this).Avvia(); }

        private void riprendiLetturaIa()
        {
            // The field is cleared before dispatching, so a second call finds null and a stored
            // reading is resumed at most once. BeginInvoke is needed because the caller is the
            // continuation of a Task.Run, which does not run on the UI thread.
            var lettura = _letturaIaInAttesa; _letturaIaInAttesa = null;
            if (lettura != null) Dispatcher.BeginInvoke(new Action(() => new LetturaIaDocumento(this).Riprendi(lettura, _letturaIaDa)));
        }

        private void creaColonneIa() => LetturaIaGriglia.CreaColonne(_dtgLine, out _colIaMotivo, out _colIaVerificata);
        /// <summary>
        /// When the grid has no ItemsSource the null-conditional yields null, which is what
        /// LetturaIaGriglia.AggiornaVisibilita receives in place of the lines.
        /// </summary>
        private void aggiornaColonneIa() => LetturaIaGriglia.AggiornaVisibilita(((IEnumerable<object>)_dtgLine.ItemsSource)?.Cast<DocumentLinesModel>(), _colIaMotivo, _colIaVerificata, _currModel.Confirmed);

        //=== IDestinazioneLetturaIa ===
        Window IDestinazioneLetturaIa.Finestra => this;
        Client.Services.Service IDestinazioneLetturaIa.Servizio => _service;
        CR_ClientManagerService.ClientManagerService IDestinazioneLetturaIa.Client => _client;
        DocumentsModel IDestinazioneLetturaIa.Documento => _currModel;
        DocumentType IDestinazioneLetturaIa.TipoScheda => DocumentType.SuppPackingSlip;
        /// <summary>
        /// True only when the grid has a source containing at least one DocumentLinesModel; the
        /// placeholder row for new items is not part of ItemsSource, so an empty editable grid
        /// counts as having no lines.
        /// </summary>
        bool IDestinazioneLetturaIa.HaRighe => _dtgLine.ItemsSource != null && _dtgLine.ItemsSource.Cast<DocumentLinesModel>().Any();
        void IDestinazioneLetturaIa.ImpostaFornitore(SupplierModel fornitore, bool appenaCreato)
        {
            // Only a supplier created by the reading triggers a refresh of the virtual combo, so
            // that its list can contain the new entry before it is selected by ID below.
            if (appenaCreato && _cmbSupplier is VirtualComboBox<SupplierModel> vcb) vcb.Refresh();
            // The model's Supplier object is replaced only when the ID differs, which keeps an
            // already loaded supplier when the reading names the same one.
            _cmbSupplier.SelectedValue = fornitore.ID; if (_currModel._suppId != fornitore.ID) _currModel.Supplier = fornitore;
        }
        /// <summary>
        /// Passing the line explicitly makes updateRow compute the totals of that line even when it
        /// is not the selected grid row.
        /// </summary>
        void IDestinazioneLetturaIa.AggiornaRiga(DocumentLinesModel riga) => updateRow(riga);
        void IDestinazioneLetturaIa.MostraRighe(List<DocumentLinesModel> righe)
        {
            // The received list becomes the model's line list. The grid source is set to null
            // first so the grid reloads even when the same list instance is assigned again.
            _currModel.DocLinesModel = righe;
            _dtgLine.ItemsSource = null; _dtgLine.ItemsSource = _currModel.DocLinesModel;
            // updateHeader recomputes the header totals from the new rows before the model is
            // notified, and the IA columns are shown or hidden according to the new lines.
            updateHeader(); _currModel.DataChanged(); aggiornaColonneIa();
        }
        void IDestinazioneLetturaIa.CompilaRigaBolla(DocumentLinesModel riga, DocumentsModel bolla) { }
        void IDestinazioneLetturaIa.CaricaLetturaFatta(LeggiDocumentoIaResponse lettura, DocumentType da)
        {
            // Only stores the reading. riprendiLetturaIa resumes it later from AfterLoad's
            // continuation, once the default warehouse and numeration have been filled in.
            _letturaIaInAttesa = lettura; _letturaIaDa = da;
        }

        //--------------------------------------------------------------------------------------------
        private TabItem
            _tabGeneral, _tabRows, _tabMeatControls;

        private Button _btnTakeCode;

        private TextBox _txtSuppPackingSlipCode, _txtTotalItem, _txtTotalRow, _txtTotalNoVat, _txtTotalTax, _txtTotal, _txtInfo;

        private CheckBox _chkAssociated, _chkConfirmed, _chkClose;

        private DatePicker _dtpDate;

        private ComboBox _cmbWarehouse, _cmbSupplier, _cmbOtherLocation;

        /// <summary>
        /// The document being edited. save replaces it with the instance returned by the service,
        /// which is why bindHeaderToCurrentModel rebinds every header control afterwards.
        /// </summary>
        private DocumentsModel _currModel;

        private CR_ClientManagerService.ClientManagerService _client;
        private Client.Services.Service _service;

        private Button _btnCheckAdditionalCost, _btnSetDiscount;

        /// <summary>
        /// Exposes the edited document to the base page through its Models-typed property.
        /// </summary>
        protected override Models CurrentModel => _currModel;

        //--------------------------------------------------------------------------------------------

        private DataGridCustom _dtgLine, _dtgMeatControls;

        private Button _btnConfirm, _btnLoadChoice, _btnGenItemList;

        private DataGridTextColumnCustom
            _colReference,
            _colItemCode,
            _colDescription,
            _colQuantity,
            _colUnitPrice,
            _colLastCost,
            _colSellPrice,
            _colExp,
            _colLot,
            _colVat,
            _colTotNoVat,
            _colTotTax,
            _colTotVat,
            _colMargin,
            _colMarginPerc,
            _colDiscountApplied,
            _colFinalPrice;

        private DataGridCheckBoxColumnCustom _colConfirmed, _colClosed;

        private DataGridColumnButtonCustom _deleteBtn, _btnMeatControl, _btnGoItem;

        //--------------------------------------------------------------------------------------------

        private bool _handleSelection;

        //--------------------------------------------------------------------------------------------

        public Wizard_SuppPackingSlip(string name, DocumentsModel suppPackingSlipModel, string title, System.Drawing.Bitmap logo, CR_ClientManagerService.ClientManagerService client, Services.Service service) : base(title, logo, name)
        {
            InitializeComponent();

            // Type given to new grid rows until the user picks another type in the type column;
            // see dtgLine_InitializingNewItem.
            _lastDocLineType = DocumentLineType.SuppPackingSlipRow;

            // True only when the slip is not closed and Associated is explicitly false; a null
            // Associated, or a closed slip, gives false.
            ClosedConfirm = !suppPackingSlipModel.Closed ? (!suppPackingSlipModel.Associated).GetValueOrDefault() : false;

            _currModel = suppPackingSlipModel;
            _client = client; _service = service;
            Topmost = false;
            _handleSelection = true;

            // Autosave is started only for unconfirmed documents. The model returned by
            // StartAutosaveAndCheckPending replaces the one passed in before any control is bound,
            // so the header and grids bind to that instance.
            if (!_currModel.Confirmed)
                _currModel = StartAutosaveAndCheckPending(() => _currModel);

            // Header first, then detail: both bind to _currModel, and DrawingDetail also reads its
            // DocumentType to choose which line types the type column offers.
            DrawingHeader();
            DrawingDetail();
        }


        //--------------------------------------------------------------------------------

        private DocumentLineType _lastDocLineType;

        private TextBox _unitPrice, _quantity, _discountPerc1, _discountPerc2, _discountPerc3, _discountVal, _finalPrice;

        //--------------------------------------------------------------------------------

        private ServerConfigModel _serverConfigModel;

        protected override void AfterLoad(object sender, EventArgs e)
        {
            base.AfterLoad(sender, e);

            _txtSuppPackingSlipCode.Focus();

            // Resetting IsChanged after the base load lets the document start out unchanged; the
            // close button asks to save only when IsChanged is set on the model or on one of its
            // lines.
            _currModel.IsChanged = false; //-

            // Server calls run on a worker thread so the window stays responsive. Defaults are
            // filled only for a new document (ID 0) with no warehouse, and only when the code is
            // empty. Once the task ends, any pending reading is resumed.
            Task.Run(() =>
            {
                bool confDataChanged = false;

                // Kept in a field because export_Click builds the owner section of the report from
                // this configuration.
                _serverConfigModel = _service.GetServerConfig(new ServerConfigFilter());

                if (_currModel.ID == 0 && _currModel._warehouseId == 0)
                {
                    if (_serverConfigModel.DefaultWarehouse.HasValue)
                    {
                        _currModel._warehouseId = _serverConfigModel.DefaultWarehouse.Value;
                        confDataChanged = true;
                    }
                }

                if (_currModel.DocumentCode.IsNullOrEmpties())
                {
                    // The default numeration for supplier packing slips supplies both the code
                    // text and the numeration ID; a failed response or a missing model leaves the
                    // code empty for the user to fill in.
                    GetDefaultNumerationDefaultResponse response =
                        _service.GetDefaultNumerationDefault(NumerationType.DocSuppPackingSlip);

                    if (response.Result && response.NumerationsModel != null)
                    {
                        _currModel.DocumentCode = response.NumerationsModel.GetNumerationCode();
                        // Recording the numeration ID ties the code to that numeration, so editing
                        // the code by hand later asks whether to drop the link.
                        _currModel.NumerationID = response.NumerationsModel.ID;
                        confDataChanged = true;
                    }
                }


                // The model is notified once, and only when one of the defaults was actually
                // applied.
                if (confDataChanged)
                    _currModel.DataChanged();
            }).ContinueWith(t => riprendiLetturaIa());
        }

        protected override void DrawingHeader()
        {
            // The General tab stacks three wrap panels: code, date, warehouse, supplier and other
            // location; then info and the status flags; then the read-only totals.
            _tabGeneral = CiD.AddTabItem(_tabHeader, _Labels.General, TabItemDictionary.TabGeneral);

            StackPanel stpMasterGeneral = CiD.AddStackPanel(CiD.AddScrollView(CiD.AddDockPanel(_tabGeneral, DockPanelDictionary.TopDock)));
            WrapPanel wrpGeneral = CiD.AddWrapPanel(stpMasterGeneral);
            StackPanel stpCode = CiD.AddStackPanel(wrpGeneral);
            _txtSuppPackingSlipCode = CiD.AddTextBox(stpCode, _Labels.DocumentCode, TextBoxDictionary.Big, LabelDictionary.FarLabel);
            // CiD.AddBinding ties each control to a property of _currModel by name;
            // bindHeaderToCurrentModel repeats the same bindings after a save swaps the model.
            CiD.AddBinding(_txtSuppPackingSlipCode, "DocumentCode", TextBox.TextProperty, _currModel);
            //--
            _txtSuppPackingSlipCode.PreviewKeyDown += (sender, e) =>
            {
                // Any key pressed in the code box while a numeration is linked asks first. Yes
                // unlinks the numeration and lets the key through; No marks the key handled, so
                // the code cannot be edited while it belongs to a numeration.
                if (_currModel.NumerationID.HasValue)
                {
                    PopUp popUp = new PopUp(TypePopUp.YesNo, _Labels.DoYouWantRemoveNumeration, this, TextBlockDictionary.Normal);
                    popUp.ShowEx();
                    if (popUp.DialogResult.GetValueOrDefault())
                        _currModel.NumerationID = null;
                    else
                        e.Handled = true;
                }
            };
            //--
            _btnTakeCode = CiD.AddButton(stpCode, "", _Labels.Prefix_Img, ButtonDictionary.TransparentGrow, ImageDictionary.NoPropDataGrid, LabelDictionary.Button);
            // Opens the numeration chooser in btnTakeCodeClick to draw a new code from an open
            // numeration.
            _btnTakeCode.Click += btnTakeCodeClick;
            //--
            _dtpDate = CiD.AddDatePicker(wrpGeneral, _Labels.Date, LabelDictionary.FarLabel);
            CiD.AddBinding(_dtpDate, "Date", DatePicker.SelectedDateProperty, _currModel);
            //--
            _cmbWarehouse = CiD.AddVirtualComboBox(wrpGeneral, _Labels.Warehouse, new WarehousesProvider(_service, getFilterWarehouse), 20, "Warehouse", "ID", LabelDictionary.FarLabel);
            // The warehouse ID reaches the model only on LostFocus. The provider calls
            // getFilterWarehouse at query time, so the list is filtered by the text typed in the
            // combo.
            CiD.AddBinding(_cmbWarehouse, "_warehouseId", Selector.SelectedValueProperty, _currModel, updateSourceTrigger: UpdateSourceTrigger.LostFocus);
            _cmbWarehouse.SelectionChanged += (sender, e) =>
            {
                // _handleSelection guards against re-entry. Setting SelectedValue inside the
                // handler raises SelectionChanged again, and that nested call finds the flag
                // false, skips the body and sets the flag back to true.
                if (_handleSelection)
                {
                    _handleSelection = false;
                    // With more than one grid item and a previous selection to return to, the
                    // warehouse change is reverted. The early return leaves the flag reset by the
                    // nested call raised by the revert.
                    if (_dtgLine != null && _dtgLine.Items.Count > 1 && e.RemovedItems.Count > 0)
                    {
                        ((ComboBox)sender).SelectedValue = (e.RemovedItems[0] as WarehouseModel).ID;
                        return;
                    }

                    WarehouseModel wh;
                    if ((wh = _cmbWarehouse.SelectedItem as WarehouseModel) != null)
                        _currModel.Warehouse = wh;
                }
                _handleSelection = true;
            };
            //--
            _cmbSupplier = CiD.AddVirtualComboBox(wrpGeneral, _Labels.Supplier, new SuppliersProvider(_service, getFilterSuppliers), 20, "Society", "ID", LabelDictionary.FarLabel);
            // Same pattern as the warehouse: the supplier ID is written on LostFocus and the list
            // is filtered by the typed text through getFilterSuppliers.
            CiD.AddBinding(_cmbSupplier, "_suppId", Selector.SelectedValueProperty, _currModel, updateSourceTrigger: UpdateSourceTrigger.LostFocus);
            _cmbSupplier.SelectionChanged += (sender, e) =>
            {
                if (_handleSelection)
                {
                    _handleSelection = false;
                    // Once the grid holds more than one item the supplier cannot change: the old
                    // selection is restored and a warning is shown. The line references were
                    // resolved for the previous supplier.
                    if (_dtgLine != null && _dtgLine.Items.Count > 1 && e.RemovedItems.Count > 0)
                    {
                        ((ComboBox)sender).SelectedValue = (e.RemovedItems[0] as SupplierModel).ID;
                        new PopUp(TypePopUp.Warning, _Labels.ImpossibleChangeSupplier, null, TextBlockDictionary.Message).ShowEx();
                        return;
                    }

                    SupplierModel supp;
                    if ((supp = _cmbSupplier.SelectedItem as SupplierModel) != null)
                    {
                        _currModel.Supplier = supp;
                        // The other-location combo is refilled from the chosen supplier's
                        // locations, then re-selected from the model so an existing value survives
                        // the reload.
                        CiD.AddSource(_cmbOtherLocation, supp.OtherLocations, "ID", "Location");
                        _cmbOtherLocation.SelectedValue = _currModel.OtherLocationID;
                    }
                }
                _handleSelection = true;
            };
            //--
            _cmbOtherLocation = CiD.AddComboBox(wrpGeneral, _Labels.OtherDestination, LabelDictionary.FarLabel);
            CiD.AddBinding(_cmbOtherLocation, "OtherLocationID", Selector.SelectedValueProperty, _currModel);
            //--
            wrpGeneral = CiD.AddWrapPanel(stpMasterGeneral);
            //--
            _txtInfo = CiD.AddTextBox(wrpGeneral, _Labels.Info, TextBoxDictionary.Normal, LabelDictionary.FarLabel);
            CiD.AddBinding(_txtInfo, "Info", TextBox.TextProperty, _currModel);
            //--
            _chkConfirmed = CiD.AddCheckBox(wrpGeneral, _Labels.Confirmed, LabelDictionary.FarLabel, CheckBoxDictionary.Normal);
            // The three status flags are displayed only; they are never editable here and change
            // only with the model that is loaded or returned by the service.
            _chkConfirmed.IsEnabled = false;
            CiD.AddBinding(_chkConfirmed, "Confirmed", ToggleButton.IsCheckedProperty, _currModel);
            //--
            _chkAssociated = CiD.AddCheckBox(wrpGeneral, _Labels.Associated, LabelDictionary.FarLabel, CheckBoxDictionary.Normal);
            _chkAssociated.IsEnabled = false;
            CiD.AddBinding(_chkAssociated, "Associated", ToggleButton.IsCheckedProperty, _currModel);
            //--
            _chkClose = CiD.AddCheckBox(wrpGeneral, _Labels.Close, LabelDictionary.FarLabel, CheckBoxDictionary.Normal);
            _chkClose.IsEnabled = false;
            CiD.AddBinding(_chkClose, "Closed", ToggleButton.IsCheckedProperty, _currModel);
            //--
            wrpGeneral = CiD.AddWrapPanel(stpMasterGeneral);
            //--
            _txtTotalItem = CiD.AddTextBox(wrpGeneral, _Labels.TotalItem, TextBoxDictionary.Normal, LabelDictionary.FarLabel);
            // The totals are read-only because updateHeader computes them from the grid rows.
            _txtTotalItem.IsReadOnly = true;
            CiD.AddBinding(_txtTotalItem, "TotalItems", TextBox.TextProperty, _currModel);
            //--
            _txtTotalRow = CiD.AddTextBox(wrpGeneral, _Labels.TotalRow, TextBoxDictionary.Normal, LabelDictionary.FarLabel);
            _txtTotalRow.IsReadOnly = true;
            CiD.AddBinding(_txtTotalRow, "TotalRow", TextBox.TextProperty, _currModel);
            //--
            _txtTotalNoVat = CiD.AddTextBox(wrpGeneral, _Labels.TotalNoVat, TextBoxDictionary.Normal, LabelDictionary.FarLabel);
            _txtTotalNoVat.IsReadOnly = true;
            CiD.AddBinding(_txtTotalNoVat, "TotalNoVat", TextBox.TextProperty, _currModel, stringFormat: LR_StringFormat.Currency);
            //--
            _txtTotalTax = CiD.AddTextBox(wrpGeneral, _Labels.TotalTax, TextBoxDictionary.Normal, LabelDictionary.FarLabel);
            _txtTotalTax.IsReadOnly = true;
            CiD.AddBinding(_txtTotalTax, "_totalTax", TextBox.TextProperty, _currModel, stringFormat: LR_StringFormat.Currency);
            _txtTotal = CiD.AddTextBox(wrpGeneral, _Labels.Total, TextBoxDictionary.Normal, LabelDictionary.FarLabel);
            _txtTotal.IsReadOnly = true;
            CiD.AddBinding(_txtTotal, "Total", TextBox.TextProperty, _currModel, stringFormat: LR_StringFormat.Currency);
            //--------------------------------------------------------
            if (_currModel != null)
                if (_currModel.ID != 0)
                    if (_currModel.Confirmed || _currModel.Closed)
                    {
                        // An existing document that is confirmed or closed has its header locked.
                        // A new document (ID 0) always stays editable.
                        _txtSuppPackingSlipCode.IsReadOnly = true;
                        _dtpDate.IsEnabled = false;
                        _cmbWarehouse.IsReadOnly = true;
                        _cmbSupplier.IsReadOnly = true;
                        _chkConfirmed.IsEnabled = false;
                        _chkClose.IsEnabled = false;
                        _txtTotalItem.IsReadOnly = true;
                        _txtTotalRow.IsReadOnly = true;
                        _txtTotalNoVat.IsReadOnly = true;
                    }

            // Forces one change notification after all bindings exist, so every bound control
            // shows the model's current values.
            _currModel.DataChanged();
        }

        protected override void CreateButton(WrapPanel wrapPanel)
        {
            _btnSave = CiD.AddButton
                (wrapPanel, _Labels.Save, _Labels.Save_Img, ButtonDictionary.TransparentDefault, ImageDictionary.Normal, LabelDictionary.Button);
            _btnSave.Click += save_Click;

            _btnDelete = CiD.AddButton
                (wrapPanel, _Labels.Delete, _Labels.Delete_Img, ButtonDictionary.TransparentDefault, ImageDictionary.Normal, LabelDictionary.Button);
            _btnDelete.Click += delete_Click;
            // The Delete button's visibility follows Confirmed through BindConvBoolToVisibility,
            // so it changes as soon as the model's flag changes.
            CiD.AddBinding(_btnDelete, "Confirmed", Button.VisibilityProperty, _currModel, BindingMode.OneWay, new BindConvBoolToVisibility(true));

            _btnReport = CiD.AddButton
                (wrapPanel, _Labels.Export, _Labels.Export_Img, ButtonDictionary.TransparentDefault, ImageDictionary.Normal, LabelDictionary.Button);
            _btnReport.Click += export_Click;

            _btnConfirm = CiD.AddButton
                (wrapPanel, _Labels.Confirm, _Labels.Confirm_Img, ButtonDictionary.TransparentDefault, ImageDictionary.Normal, LabelDictionary.Button);
            _btnConfirm.Click += btnConferm_Click;
            // The Confirm button uses the same Confirmed-based visibility binding as Delete.
            CiD.AddBinding(_btnConfirm, "Confirmed", Button.VisibilityProperty, _currModel, BindingMode.OneWay, new BindConvBoolToVisibility(true));

            _btnLoadChoice = CiD.AddButton
                (wrapPanel, _Labels.LoadLines, _Labels.LoadDocLine_Img, ButtonDictionary.TransparentDefault, ImageDictionary.Normal, LabelDictionary.Button);
            // Opens a choice menu; the load method picked there runs after the menu closes (see
            // btnLoadChoice_Click).
            _btnLoadChoice.Click += btnLoadChoice_Click;

			_btnGenItemList = CiD.AddButton
					(wrapPanel, _Labels.GenItemList, _Labels.GenItemList_Img, ButtonDictionary.TransparentDefault, ImageDictionary.Normal, LabelDictionary.Button);
			_btnGenItemList.Click += btnGenItemList_Click;

			_btnCheckAdditionalCost = CiD.AddButton
                (wrapPanel, _Labels.CheckAddCost, _Labels.CheckAddCost_Img, ButtonDictionary.TransparentDefault, ImageDictionary.Normal, LabelDictionary.Button);
            // Saves the document first and then asks the service for the estimated and actual
            // additional costs.
            _btnCheckAdditionalCost.Click += btnCheckAddCost_Click;

            _btnSetDiscount = CiD.AddButton
                (wrapPanel, _Labels.SetDiscountRows, _Labels.SetDiscountRows_Img, ButtonDictionary.TransparentDefault, ImageDictionary.Normal, LabelDictionary.Button);
            // Sets a default discount for new rows and can also apply it to existing rows.
            _btnSetDiscount.Click += btnSetDiscount_Click;

            _btnClose = CiD.AddButton
                (wrapPanel, _Labels.Close, _Labels.Close_Img, ButtonDictionary.TransparentDefault, ImageDictionary.Normal, LabelDictionary.Button);
            _btnClose.Click += _btnClose_Click;
        }

        protected override void DrawingDetail()
        {
            // The Line tab hosts the main grid. Each column gets a filter function that casts the
            // row to DocumentLinesModel and passes the column value to FilterHelper.FilterCust.
            _tabRows = CiD.AddTabItem(_tabDetail, _Labels.Line, TabItemDictionary.TabDetail);
            _dtgLine = CiD.AddDataGrid(_tabRows, DataGridDictionary.NewLineForDelete);

            // The type column offers only the line types that EnumHelper allows for this
            // document's type, and it reports user changes through OnSelectValueChanged.
            DataGridComboBoxColumnCustom colDocLineType = new DataGridComboBoxColumnCustom("DocLineType", _Labels.Type, CiD.GetSourceEnum<DocumentLineType>(EnumHelper.GetDocLineTypeFromDocType(_currModel.DocumentType)), "Display", "Value", new DataGridLength(70, DataGridLengthUnitType.Pixel), false, new BindConvKeyValueCmb(typeof(DocumentLineType)), BindingMode.TwoWay, 0, UpdateSourceTrigger.PropertyChanged, _dtgLine,
                (t, s) => { return f => FilterHelper.FilterCust(((DocumentLinesModel)f).DocLineType.ToInt(), t, s); }, typeof(DocumentLineType));
            _dtgLine.Columns.Add(colDocLineType);
            colDocLineType.OnSelectValueChanged += ColCmb_OnSelectValueChanged;
            //--
            _colReference = new DataGridTextColumnCustom("_referenceCode", _Labels.Reference, new DataGridLength(1.5, DataGridLengthUnitType.Star), _dtgLine, (t, s) => f => FilterHelper.FilterCust(((DocumentLinesModel)f)._referenceCode, t, s),
                "", false, BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged, 0, null, builderContextMenuItemRef, 10) { Order = 10 };
            // Leaving the reference cell resolves the typed text against the supplier's references
            // (C_OnLostFocus). The context menu adds the two search dialogs.
            _colReference.OnLostFocus += C_OnLostFocus;
            _dtgLine.Columns.Add(_colReference);
            //--
            _colDescription = new DataGridTextColumnCustom("Description", _Labels.Description, new DataGridLength(4, DataGridLengthUnitType.Star), _dtgLine, (t, s) => f => FilterHelper.FilterCust(((DocumentLinesModel)f).Description, t, s)) { Order = 15 };
            _dtgLine.Columns.Add(_colDescription);
            //--
            _colQuantity = new DataGridTextColumnCustom("Quantity", _Labels.Quantity, new DataGridLength(1.5, DataGridLengthUnitType.Star), stringConv: new BindConvTextToDouble(LR_StringFormat.Numeric_0_00), 
                desiredCharNumber: 20, customDataGrid: _dtgLine, filterNumericFunc: (t, s) => f => FilterHelper.FilterCust(((DocumentLinesModel)f).Quantity, t, s)) { Order = 20 };
            // Quantity, base price, discount and VAT each recompute the selected row's totals when
            // the cell loses focus.
            _colQuantity.OnLostFocus += colUpdateRow;
            _dtgLine.Columns.Add(_colQuantity);
            //--
            _colUnitPrice = new DataGridTextColumnCustom("BaseUnitPrice", _Labels.BaseUnitPrice, new DataGridLength(1.5, DataGridLengthUnitType.Star), _dtgLine, (t, s) => f => FilterHelper.FilterCust(((DocumentLinesModel)f).BaseUnitPrice, t, s), LR_StringFormat.CurrencyDateGridColumn, colBindMode: BindingMode.TwoWay,
                desiredCharNumber: 30, stringConv: new BindConvTextToDoubleEval()) { Order = 30 };
            _colUnitPrice.OnLostFocus += colUpdateRow;
            _dtgLine.Columns.Add(_colUnitPrice);
            //--
            _colDiscountApplied = new DataGridTextColumnCustom("DiscountApplyed", _Labels.Discount, new DataGridLength(1.5, DataGridLengthUnitType.Star), _dtgLine, (t, s) => f => FilterHelper.FilterCust(((DocumentLinesModel)f).DiscountApplyed, t, s), 
                updateSourceTrigger: UpdateSourceTrigger.LostFocus, desiredCharNumber: 30) { Order = 35 };
            _colDiscountApplied.OnLostFocus += colUpdateRow;
            _dtgLine.Columns.Add(_colDiscountApplied);
            //--
            _colFinalPrice = new DataGridTextColumnCustom("UnitPrice", _Labels.UnitPrice, new DataGridLength(1.5, DataGridLengthUnitType.Star), _dtgLine, (t, s) => f => FilterHelper.FilterCust(((DocumentLinesModel)f).UnitPrice, t, s), LR_StringFormat.CurrencyDateGridColumn, true, colBindMode: BindingMode.TwoWay,
                desiredCharNumber: 30, stringConv: new BindConvTextToDoubleEval());
            _dtgLine.Columns.Add(_colFinalPrice);
            //--
            _colLastCost = new DataGridTextColumnCustom("_lastCost", _Labels.LastCost, new DataGridLength(1.5, DataGridLengthUnitType.Star), _dtgLine, (t, s) => f => FilterHelper.FilterCust(((DocumentLinesModel)f)._lastCost, t, s), LR_StringFormat.CurrencyDateGridColumn, false);
            _dtgLine.Columns.Add(_colLastCost);
            // SetAlert ties each price column to an alert property on the line.
            _colLastCost.SetAlert("_alertCost");
            // The last cost is shown for comparison only and comes from the item data written by
            // updateLineFromItem.
            _colLastCost.IsReadOnly = true;
            //--
            _colSellPrice = new DataGridTextColumnCustom("_sellPrice", _Labels.SellPrice, new DataGridLength(1.5, DataGridLengthUnitType.Star), _dtgLine, (t, s) => f => FilterHelper.FilterCust(((DocumentLinesModel)f)._sellPrice, t, s), LR_StringFormat.CurrencyDateGridColumn, true);
            _dtgLine.Columns.Add(_colSellPrice);
            _colSellPrice.SetAlert("_alertPrice");
            //--
            _colMarginPerc = new DataGridTextColumnCustom("MarkUpPerc", _Labels.MarginPerc, new DataGridLength(1, DataGridLengthUnitType.Star), LR_StringFormat.Percentage, true);
            _dtgLine.Columns.Add(_colMarginPerc);
            //--
            _colExp = new DataGridTextColumnCustom("Expiration", _Labels.Expiration, new DataGridLength(1.5, DataGridLengthUnitType.Star), stringConv: new BindConvTextToDatetime(LR_StringFormat.YearMonthDay, LR_StringFormat.Year2MonthDay),
                customDataGrid: _dtgLine, filterDateFunc: (t, from, to) => { return f => FilterHelper.FilterCust(((DocumentLinesModel)f).Expiration, t, from, to); }, desiredCharNumber: 40) { Order = 40 };
            _dtgLine.Columns.Add(_colExp);
            //--
            _colLot = new DataGridTextColumnCustom("Lot", _Labels.Lot, new DataGridLength(1.5, DataGridLengthUnitType.Star), desiredCharNumber: 40, customDataGrid: _dtgLine, filterFunction: (t, s) => f => FilterHelper.FilterCust(((DocumentLinesModel)f).Lot, t, s)) { Order = 50 };
            _dtgLine.Columns.Add(_colLot);
            //--
            _colVat = new DataGridTextColumnCustom("VatValue", _Labels.Vat, new DataGridLength(1, DataGridLengthUnitType.Star), _dtgLine, (t, s) => f => FilterHelper.FilterCust(((DocumentLinesModel)f).VatValue, t, s), LR_StringFormat.Percentage, false)
            { Order = 55 };
            _colVat.OnLostFocus += colUpdateRow;
            _dtgLine.Columns.Add(_colVat);
            //--
            _colTotNoVat = new DataGridTextColumnCustom("TotalLineNoVat", _Labels.TotalNoVat, new DataGridLength(1.5, DataGridLengthUnitType.Star), _dtgLine, (t, s) => f => FilterHelper.FilterCust(((DocumentLinesModel)f).TotalLineNoVat, t, s), LR_StringFormat.CurrencyDateGridColumn, true);
            _dtgLine.Columns.Add(_colTotNoVat);
            //--
            _colTotVat = new DataGridTextColumnCustom("TotalLineVat", _Labels.Total, new DataGridLength(1.5, DataGridLengthUnitType.Star), _dtgLine, (t, s) => f => FilterHelper.FilterCust(((DocumentLinesModel)f).TotalLineVat, t, s), LR_StringFormat.CurrencyDateGridColumn, true);
            _dtgLine.Columns.Add(_colTotVat);
            //--
            _colConfirmed = new DataGridCheckBoxColumnCustom("Confirmed", _Labels.Confirmed, new DataGridLength(1, DataGridLengthUnitType.Star), _dtgLine, t => f => FilterHelper.FilterCust(((DocumentLinesModel)f).Confirmed, t), true, false, _dtgLine);
            _dtgLine.Columns.Add(_colConfirmed);
            //--
            _colClosed = new DataGridCheckBoxColumnCustom("Closed", _Labels.Closed, new DataGridLength(1, DataGridLengthUnitType.Star), _dtgLine, t => f => FilterHelper.FilterCust(((DocumentLinesModel)f).Closed, t), true, false, _dtgLine);
            _dtgLine.Columns.Add(_colClosed);
            // The IA columns are inserted after the status columns and before the zoom and delete
            // buttons.
            creaColonneIa();
            //--
            _btnGoItem = new DataGridColumnButtonCustom(_Labels.Zoom_Img, new DataGridLength(50, DataGridLengthUnitType.Pixel), ButtonDictionary.TransparentCircle);
            _dtgLine.Columns.Add(_btnGoItem);
            // The zoom button edits the selected row's item, or creates a new item when no row
            // item applies (btnGoItem_OnClick).
            _btnGoItem.OnClick += btnGoItem_OnClick;
            //--
            _deleteBtn = new DataGridColumnButtonCustom(_Labels.Delete_Img, new DataGridLength(50, DataGridLengthUnitType.Pixel), ButtonDictionary.TransparentCircle);
            _dtgLine.Columns.Add(_deleteBtn);
            //-
            if (_currModel.Confirmed) _deleteBtn.Visibility = Visibility.Hidden; else _deleteBtn.Visibility = Visibility.Visible;
            //-
            _deleteBtn.OnClick += (sender, e) =>
            {
                // Rows are removed only on an unconfirmed document, and never the new-item
                // placeholder.
                if (_dtgLine.SelectedItem != null && !_currModel.Confirmed)
                    if (_dtgLine.SelectedItem != CollectionView.NewItemPlaceholder)
                    {
                        // The grid gets a new list without the selected row. updateHeader then
                        // recomputes the totals and copies that list into the model.
                        _dtgLine.ItemsSource = ((IEnumerable<DocumentLinesModel>)_dtgLine.ItemsSource).Cast<DocumentLinesModel>().Where(t => t != _dtgLine.SelectedItem).ToList();
                        updateHeader();
                    }
            };
            //--
            _dtgLine.SelectedCellsChanged += (sender, e) =>
            {
                // Every change of selected cells re-applies the per-type column read-only rules to
                // the newly selected row.
                columnsEnabledChange();
            };
            //--
            _dtgLine.MouseDoubleClick += (sender, e) =>
            {
                // A double-click on the sell-price cell of an item-type row opens a price editor.
                if ((_dtgLine.CurrentCell.Column as IDataGridColumnName)?.Name == "_sellPrice" &&  _dtgLine.SelectedItem != CollectionView.NewItemPlaceholder)
                {
                    DocumentLinesModel doc = _dtgLine.SelectedItem as DocumentLinesModel;
                    
                    if (doc != null && doc.DocLineType.GetUDocLineTypesAtt().IsItemsType)
                    {
                        double? newPrice = SmartPopUp.ChangePrice(doc._sellPrice.GetValueOrDefault(), doc.VatValue, doc.UnitPrice);

                        if (newPrice != null)
                        {
                            if (doc.ItemId != null)
                            {
                                // The new price goes straight to the item's price table through
                                // the service, independent of saving this document. The line shows
                                // it only if the service reports success.
                                if (_service.AddOrUpdatePriceTable(doc.ItemId.Value, newPrice.Value, GlobalProperty.Instance().User).Result)
                                {
                                    doc._sellPrice = newPrice;
                                    doc.DataChanged();
                                }
                                else new PopUp(TypePopUp.Error, _Labels.AddOrUpdateError, this, TextBlockDictionary.Message).ShowEx();
                            }
                        }
                    }
                }
            };
            //--
            _dtgLine.RowEditEnding += dtgLine_RowEditEnding;
            //--
            _dtgLine.KeyDown += dtgLine_KeyDown;
            //--
            _dtgLine.InitializingNewItem += dtgLine_InitializingNewItem;
            //--
            if (_currModel != null)
            {
                // The grid works on a copy of the model's lines; Validate and updateHeader copy
                // the grid rows back into the model.
                _dtgLine.ItemsSource = _currModel.DocLinesModel.ToList();
                if (_currModel.Confirmed || _currModel.Closed)
                    _dtgLine.IsReadOnly = true;
                aggiornaColonneIa();
            }

            _dtgLine.LoadingRow += (sender, e) =>
            {
                // On a confirmed document, open rows and closed-and-confirmed rows get the two
                // colours from GlobalProperty. On an unconfirmed document
                // LetturaIaGriglia.ColoraRiga colours the row.
                if (_currModel.Confirmed)
                {
                    if (!(e.Row.Item is DocumentLinesModel dlm)) return;

                    if (!dlm.Closed)
                        e.Row.Background = GlobalProperty.Instance().LineConfirmNotClose;
                    else if (dlm.Closed && dlm.Confirmed)
                        e.Row.Background = GlobalProperty.Instance().LineConfirmedAndClose;
                }
                else
                    LetturaIaGriglia.ColoraRiga(e.Row);
            };

            //-----------------------
            //MeatControl Detail Tab
            //-----------------------
            _tabMeatControls = CiD.AddTabItem(_tabDetail, _Labels.MeatControl, TabItemDictionary.TabDetail);
            // The second detail tab lists MeatControlModel rows with their own filterable columns;
            // Validate copies its source into _currModel.MeatControls.
            _dtgMeatControls = CiD.AddDataGrid(_tabMeatControls, DataGridDictionary.NewLineForDelete);

            _dtgMeatControls.Columns.Add
            (
                new DataGridComboBoxColumnCustom
                (
                    "MeatType", _Labels.MeatType, CiD.GetSourceEnum(typeof(MeatType)), "Display", "Value", new DataGridLength(1, DataGridLengthUnitType.Star), false, new BindConvKeyValueCmb(typeof(MeatType)), BindingMode.TwoWay, 0, UpdateSourceTrigger.PropertyChanged, _dtgMeatControls,
                    (t, s) => { return f => FilterHelper.FilterCust((f as MeatControlModel).MeatType.ToInt(), t, s); }, typeof(MeatType)
                )
            );
            _dtgMeatControls.Columns.Add
            (
                new DataGridTextColumnCustom
                (
                    "ProductDescription", _Labels.ProductDescription, new DataGridLength(2, DataGridLengthUnitType.Star), _dtgMeatControls, (t, s) => f => FilterHelper.FilterCust((f as MeatControlModel).ProductDescription, t, s)
                )
            );
            _dtgMeatControls.Columns.Add
            (
                new DataGridTextColumnCustom
                (
                    "Lot", _Labels.Lot, new DataGridLength(1, DataGridLengthUnitType.Star), _dtgMeatControls, (t, s) => f => FilterHelper.FilterCust((f as MeatControlModel).Lot, t, s)
                )
            );
            _dtgMeatControls.Columns.Add
            (
                new DataGridTextColumnCustom
                (
                    "Quantity", _Labels.Quantity, new DataGridLength(1, DataGridLengthUnitType.Star), _dtgMeatControls, (t, s) => f => FilterHelper.FilterCust((f as MeatControlModel).Quantity, t, s), LR_StringFormat.Numeric_0_00
                )
            );
            _dtgMeatControls.Columns.Add
            (
                new DataGridTextColumnCustom
                (
                    "EarTag", _Labels.EarTag, new DataGridLength(1, DataGridLengthUnitType.Star), _dtgMeatControls, (t, s) => f => FilterHelper.FilterCust((f as MeatControlModel).EarTag, t, s)
                )
            );
            _dtgMeatControls.Columns.Add
            (
                new DataGridTextColumnCustom
                (
                    "Slaughterhouse", _Labels.Slaughterhouse, new DataGridLength(1, DataGridLengthUnitType.Star), _dtgMeatControls, (t, s) => f => FilterHelper.FilterCust((f as MeatControlModel).Slaughterhouse, t, s), LR_StringFormat.Numeric_0_00
                )
            );
            _dtgMeatControls.Columns.Add
            (
                new DataGridTextColumnCustom
                (
                    "BreedingCode", _Labels.BreedingCode, new DataGridLength(1, DataGridLengthUnitType.Star), _dtgMeatControls, (t, s) => f => FilterHelper.FilterCust((f as MeatControlModel).BreedingCode, t, s), LR_StringFormat.Numeric_0_00
                )
            );
            _dtgMeatControls.Columns.Add
            (
                new DataGridTextColumnCustom
                (
                    "DateOfSlaughter", _Labels.DateOfSlaughter, new DataGridLength(2, DataGridLengthUnitType.Star), stringConv: new BindConvTextToDatetime(LR_StringFormat.YearMonthDay, LR_StringFormat.Year2MonthDay), customDataGrid: _dtgMeatControls,
                    filterDateFunc: (t, from, to) => { return f => FilterHelper.FilterCust((f as MeatControlModel).DateOfSlaughter, t, from, to); }
                )
            );
            //--
            _btnMeatControl = new DataGridColumnButtonCustom(_Labels.Delete_Img, new DataGridLength(50, DataGridLengthUnitType.Pixel), ButtonDictionary.TransparentCircle);
            _dtgMeatControls.Columns.Add(_btnMeatControl);
            //-
            if (_currModel.Confirmed) _btnMeatControl.Visibility = Visibility.Hidden;
            else _btnMeatControl.Visibility = Visibility.Visible;
            //-
            _btnMeatControl.OnClick += (sender, e) =>
            {
                // Same rules as line deletion: only on an unconfirmed document, never the
                // placeholder, by replacing the source with a filtered list.
                if (_dtgMeatControls.SelectedItem != null && !_currModel.Confirmed && _dtgMeatControls.SelectedItem != CollectionView.NewItemPlaceholder)
                    _dtgMeatControls.ItemsSource = ((IEnumerable<MeatControlModel>)_dtgMeatControls.ItemsSource).Cast<MeatControlModel>().Where(t => t != _dtgMeatControls.SelectedItem).ToList();
            };
            //--
            if (_currModel != null)
            {
                // Read-only when the document is confirmed or closed, otherwise editable, new rows
                // included.
                _dtgMeatControls.ItemsSource = _currModel.MeatControls.ToList();
                if (_currModel.Confirmed || _currModel.Closed)
                    _dtgMeatControls.IsReadOnly = true;
            }
        }

        /// <summary>
        /// Returns false at the first failing check after showing its warning, and also returns
        /// false when an exception is logged. On success the model holds the grid's lines and meat
        /// controls, ready to be sent.
        /// </summary>
        public bool Validate()
        {
            try
            {
                // Both grids' filters are cleared before the rows are read back into the model.
                _dtgLine.ClearFilter(); _dtgMeatControls.ClearFilter();

                if (_txtSuppPackingSlipCode.Text.IsNullOrEmpties())
                {
                    new PopUp(TypePopUp.Warning, _Labels.DocumentCodeNotValid, null, TextBlockDictionary.Normal).ShowEx();
                    return false;
                }
                if (_dtpDate.SelectedDate == null)
                {
                    new PopUp(TypePopUp.Warning, _Labels.DocumentDateNotValid, null, TextBlockDictionary.Normal).ShowEx();
                    return false;
                }
                // The combo's selected value must convert to a non-zero ID; an empty selection and
                // ID 0 are both rejected.
                if (_cmbWarehouse.SelectedValue == null || _cmbWarehouse.SelectedValue.ToInt() == 0)
                {
                    new PopUp(TypePopUp.Warning, _Labels.WarehouseNotValid, null, TextBlockDictionary.Normal).ShowEx();
                    return false;
                }
                if (_cmbSupplier.SelectedValue == null || _cmbSupplier.SelectedValue.ToInt() == 0)
                {
                    new PopUp(TypePopUp.Warning, _Labels.SupplierNotValid, null, TextBlockDictionary.Normal).ShowEx();
                    return false;
                }

                //-
                _currModel.UpdateBy = GlobalProperty.Instance().User;
                _currModel.UpdateDate = DateTime.Now;
                // The lines are copied into the model before they are checked, so the model
                // already holds the grid rows even when a later check fails.
                _currModel.DocLinesModel = ((IEnumerable<DocumentLinesModel>)_dtgLine.ItemsSource).Cast<DocumentLinesModel>().ToList();
                foreach (DocumentLinesModel docLine in _currModel.DocLinesModel)
                {
                    // Zero quantity is allowed only on amendment rows; every other type needs a
                    // non-zero quantity.
                    if (docLine.Quantity == 0 && docLine.DocLineType != DocumentLineType.SuppPackingSlipAmendment)
                    {
                        new PopUp(TypePopUp.Warning, _Labels.QuantityNotValid, null, TextBlockDictionary.Normal).ShowEx();
                        return false;
                    }
                    switch (docLine.DocLineType)
                    {
                        // Goods and return rows must point to both an item and a supplier
                        // reference; a null or zero ID fails.
                        case DocumentLineType.SuppPackingSlipRow:
                        case DocumentLineType.SuppPackingSlipReturn:
                            if (docLine.ItemId == null || docLine.ItemId == 0 || docLine.ItemReferenceId == null || docLine.ItemReferenceId == 0)
                            {
                                new PopUp(TypePopUp.Warning, _Labels.ItemNotValid, null, TextBlockDictionary.Normal).ShowEx();
                                return false;
                            }
                            break;
                        case DocumentLineType.DocSaleCreditNote:
                        case DocumentLineType.Table:
                        case DocumentLineType.CustDocSaleCreditNote:
                        case DocumentLineType.SuppPackingSlipAmendment:
                            break;
                        // Any other line type rejects the whole document.
                        default:
                            new PopUp(TypePopUp.Warning, _Labels.DocLineNotValid, null, TextBlockDictionary.Normal).ShowEx();
                            return false;
                    }
                }
                _currModel.MeatControls = ((IEnumerable<MeatControlModel>)_dtgMeatControls.ItemsSource).Cast<MeatControlModel>().ToList();
                return true;
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                return false;
            }
        }

        private void btnTakeCodeClick(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!_currModel.Confirmed)
                {
                    // Only open numerations of the supplier packing slip type are offered; an
                    // unconfirmed document is required.
                    GetNumerationsResponse response = _service.GetItemPrefix(new NumerationsFilter((NumerationType.DocSuppPackingSlip)) { Closed = false });

                    if (response.Result)
                    {
                        PopUp popUp = new PopUp(TypePopUp.ComboBox, _Labels.ChooseNumeration, null, TextBlockDictionary.Normal);
                        ComboBox combo = CiD.AddComboBox(CiD.AddStackPanel(popUp.ControlWrapPanel, StackPanelDictionary.WrapHorizontal), _Labels.Numerations, LabelDictionary.FarLabel);
                        CiD.AddSource(combo, response.NumerationsModels, "ID", "PrefixSuffix");
                        popUp.ShowEx();

                        // A No answer, a closed chooser or no selection leaves the code unchanged.
                        if (popUp.DialogResult != true || combo.SelectedValue == null || combo.SelectedItem == null) return;

                        // The chosen numeration produces the code and the numeration ID. Keeping
                        // the ID makes later manual edits ask to drop it.
                        TakeNumerationResponse newCode = _service.TakeNewItemCode(combo.SelectedItem as NumerationsModel);
                        if (newCode.Result)
                        {
                            _currModel.DocumentCode = newCode.NumerationsModel.GetNumerationCode();
                            _currModel.NumerationID = newCode.NumerationsModel.ID;

                            _currModel.DataChanged();
                        }
                        else new PopUp(TypePopUp.Error, _Labels.GetInfoError, null, TextBlockDictionary.Normal).ShowEx();
                    }
                    else new PopUp(TypePopUp.Error, _Labels.GetInfoError, null, TextBlockDictionary.Normal).ShowEx();
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        private WarehouseFilter getFilterWarehouse()
        {
            WarehouseFilter filter = new WarehouseFilter();
            // The provider can call this before the combo field is assigned, since the provider is
            // built while the combo is being created; the null check then returns an unrestricted
            // filter.
            if (_cmbWarehouse != null)
                filter.Warehouse = _cmbWarehouse.Text;
            return filter;
        }

        private SuppliersFilter getFilterSuppliers()
        {
            SuppliersFilter filter = new SuppliersFilter("");
            // Same as the warehouse filter: the supplier list is narrowed by the text typed in the
            // combo once the combo exists.
            if (_cmbSupplier != null)
                filter.Society = _cmbSupplier.Text;
            return filter;
        }

        private void btnGoItem_OnClick(object sender, RoutedEventArgs e)
        {
            // With a real row that has an item, the item wizard edits that item and the row is
            // refreshed from it. In every other case, including no item or the placeholder row, a
            // new-item wizard opens.
            if (_dtgLine.SelectedItem != null)
            {
                //-
                Wizard_Item wizItem;
                ItemModel item;
                PageWizard window;

                //-
                if (_dtgLine.SelectedItem != CollectionView.NewItemPlaceholder)
                {
                    DocumentLinesModel line = _dtgLine.SelectedItem as DocumentLinesModel;
                    if (line != null)
                    {
                        if (line.ItemId != null)
                        {
                            // An item the service cannot return ends the command silently.
                            item = _service.GetItem(line.ItemId.Value, new ItemsFilter() { Description = true }).ItemModel;
                            if (item == null) return;

                            wizItem = new Wizard_Item(item, item.ItemCode + " - " + item.ShortDescription, _client, _service);
                            window = new PageWizard(this, wizItem, _Labels.Items, _Labels.Items_Img, UtilityModules.CanSave, false, WindowsDictionary.Normal);

                            if (window.ShowDialog().Value)
                            {
                                // The edited item is saved through the service before the row is
                                // touched; a failed save shows an error and leaves the row as it
                                // was.
                                if (window.TryGetModel(out item) && _service.AddOrUpdateItem(item).Result)
                                {
                                    ViewItemModel viewItem = _service.GetViewItem(item.ID, "", "", default);

                                    if (viewItem != null)
                                    {
                                        line.Description = viewItem.Description;
                                        line.ItemId = viewItem.ID;
                                        line.ItemCode = viewItem.ItemCode;

                                        // The sell price is copied on every document state, but
                                        // the VAT rate and the totals are updated only while the
                                        // document is neither confirmed nor closed.
                                        if (viewItem.Price != null)
                                            line._sellPrice = (double)viewItem.Price;

                                        if (!_currModel.Confirmed && !_currModel.Closed)
                                        {
                                            if (viewItem.VatValue != null)
                                                line.VatValue = (double)viewItem.VatValue;

                                            // updateRow works on the selected row, which is the
                                            // same row being edited.
                                            updateRow();
                                        }
                                    }

                                    line.DataChanged();
                                }
                                else
                                    new PopUp(TypePopUp.Error, _Labels.AddOrUpdateError, this, TextBlockDictionary.Message).ShowEx();
                            }

                            // Returning here keeps the edit path from falling through to the
                            // new-item path below.
                            return;
                        }
                    }
                }

                // A new item saved here is not written into any grid row.
                wizItem = new Wizard_Item(new ItemModel(), _Labels.NewItem, _client, _service);
                window = new PageWizard(this, wizItem, _Labels.Items, _Labels.Items_Img, UtilityModules.CanSave, false, WindowsDictionary.Normal);

                if (window.ShowDialog().Value)
                {
                    if (window.TryGetModel(out item))
                    {
                        if (!_service.AddOrUpdateItem(item).Result)
                            new PopUp(TypePopUp.Error, _Labels.AddOrUpdateError, this, TextBlockDictionary.Message).ShowEx();
                    }
                }
            } 
        }

        private void columnsEnabledChange()
        {
            // Read-only rules per selected row. A closed document, or a confirmed one whose
            // Associated is true or null, locks the whole grid.
            if (_dtgLine.SelectedItem is DocumentLinesModel dlm)
            {
                if (this._currModel.Closed || (this._currModel.Confirmed && _currModel.Associated.GetValueOrDefault(true)))
                    _dtgLine.IsReadOnly = true;
                else
                {
                    // A confirmed document whose Associated is explicitly false stays partly
                    // editable: no new rows, only base price and discount can change.
                    if(this._currModel.Confirmed)
                        if (this._currModel.Associated.HasValue)
                            if (!this._currModel.Associated.Value)
                            {
                                _dtgLine.IsReadOnly = false;
                                _dtgLine.CanUserAddRows = false;
                                _colQuantity.IsReadOnly = true;
                                _colUnitPrice.IsReadOnly = false;
                                _colDiscountApplied.IsReadOnly = false;
                                _colFinalPrice.IsReadOnly = true;
                                _colDescription.IsReadOnly = true;
                                _colExp.IsReadOnly = true;
                                _colLot.IsReadOnly = true;
                                _colVat.IsReadOnly = true;

                                return;
                            }

                    // On an unconfirmed document, the row's type decides the columns. Goods-like
                    // rows take reference, quantity, prices, lot and expiry; free rows take
                    // description, quantity, price and VAT; amendments take only the description.
                    if (!this._currModel.Confirmed)
                    {
                        _dtgLine.IsReadOnly = false;

                        switch (dlm.DocLineType)
                        {
                            case DocumentLineType.SuppPackingSlipRow:
                            case DocumentLineType.SuppPackingSlipReturn:
                            case DocumentLineType.DocSaleCreditNote:
                                _colReference.IsReadOnly = false;
                                _colQuantity.IsReadOnly = false;
                                _colUnitPrice.IsReadOnly = false;
                                _colFinalPrice.IsReadOnly = true;
                                _colDiscountApplied.IsReadOnly = false;
                                _colDescription.IsReadOnly = true;
                                _colExp.IsReadOnly = false;
                                _colLot.IsReadOnly = false;
                                _colVat.IsReadOnly = true;
                                break;
                            case DocumentLineType.Table:
                            case DocumentLineType.CustDocSaleCreditNote:
                                _colDescription.IsReadOnly = false;
                                _colQuantity.IsReadOnly = false;
                                _colUnitPrice.IsReadOnly = false;
                                _colFinalPrice.IsReadOnly = true;
                                _colDiscountApplied.IsReadOnly = false;
                                _colExp.IsReadOnly = true;
                                _colLot.IsReadOnly = true;
                                _colVat.IsReadOnly = false;
                                break;
                            case DocumentLineType.SuppPackingSlipAmendment:
                                _colReference.IsReadOnly = true;
                                _colQuantity.IsReadOnly = true;
                                _colUnitPrice.IsReadOnly = true;
                                _colFinalPrice.IsReadOnly = true;
                                _colDiscountApplied.IsReadOnly = true;
                                _colDescription.IsReadOnly = false;
                                _colVat.IsReadOnly = true;
                                break;
                            default:
                                // A row of any other type makes the whole grid read-only while
                                // that row is selected.
                                _dtgLine.IsReadOnly = true;
                                break;
                        }
                    }
                }
            }
        }

        private void ColCmb_OnSelectValueChanged(object sender, SelectionChangedEventArgs e)
        {
            DocumentLinesModel docLines = _dtgLine.CurrentItem as DocumentLinesModel;
            if (docLines != null)
            {
                // An empty selection in the type combo sets the row to Footer.
                if(e.AddedItems.Count > 0) docLines.DocLineType = (DocumentLineType)(e.AddedItems[0] as KeyValue).Value;
                else docLines.DocLineType = DocumentLineType.Footer;

                // Remembering the type lets the next new row default to it
                // (dtgLine_InitializingNewItem).
                _lastDocLineType = docLines.DocLineType;

                columnsEnabledChange();
            }
        }

        private void dtgLine_InitializingNewItem(object sender, InitializingNewItemEventArgs e)
        {
            DocumentLinesModel docLines = e.NewItem as DocumentLinesModel;
            if (docLines != null)
            {
                // A new row takes the last chosen type, and the cursor is placed in the second
                // column, which is the reference column (index 0 is the type).
                docLines.DocLineType = _lastDocLineType;
                _dtgLine.CurrentCell = new DataGridCellInfo(_dtgLine.Items[_dtgLine.Items.CurrentPosition], _dtgLine.Columns[1]);

                // The default discount from btnSetDiscount_Click is applied only to new goods
                // rows; other types start without it.
                if (docLines.DocLineType == DocumentLineType.SuppPackingSlipRow)
                    docLines.DiscountApplyed = _defaultDiscount;

                columnsEnabledChange();
            }
        }

        private void C_OnLostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                TextBox tb;
                if ((tb = sender as TextBox) != null)
                {
                    if (!tb.Text.IsNullOrEmpties())
                    {
                        // The trimmed reference text is used for all three lookup arguments, so it
                        // can match the reference or the codes the service searches by.
                        string originalText = tb.Text.Trim();

                        DocumentLinesModel docLines = _dtgLine.CurrentItem as DocumentLinesModel;

                        if (docLines != null)
                        {
                            // Only item-type rows trigger the lookup; for other types leaving the
                            // cell just recomputes the selected row.
                            if (docLines.DocLineType.GetUDocLineTypesAtt().IsItemsType && !originalText.IsNullOrEmpties())
                            {
                                ViewItemReferenceModel supplierArticle = _service.GetViewItemReference(_currModel.Supplier.ID, _currModel._warehouseId, originalText, originalText, originalText);

                                if (supplierArticle is null)
                                {
                                    // If the supplier has no reference for the text, the item is
                                    // searched globally by the same text, and the user can link
                                    // the item to this supplier.
                                    ViewItemModel etraArticle = _service.GetViewItem(null, originalText, originalText, null);

                                    // Here we'll associate extra to supplier
                                    if (etraArticle is not null)
                                    {
                                        PopUp confirmAssociationPopUp = new(TypePopUp.YesNo, _Labels.DoYouWantAssociatedItemToSupp, this, TextBlockDictionary.Message);
                                        confirmAssociationPopUp.ShowEx();

                                        if (!confirmAssociationPopUp.DialogResult.GetValueOrDefault()) return;

                                        PopUp confirmPopUp = new(TypePopUp.ComboBox, _Labels.InsertSuppCode, this, TextBlockDictionary.Message);
                                        TextBox tbCode = CiD.AddTextBox(confirmPopUp.ControlWrapPanel, _Labels.Reference, TextBoxDictionary.Normal, LabelDictionary.FarLabel);
                                        tbCode.Text = etraArticle.ItemCode;

                                        confirmPopUp.ShowEx();

                                        // The suggested supplier code is the item's own code;
                                        // cancelling or clearing it aborts without changing the
                                        // row.
                                        if (!confirmPopUp.DialogResult.GetValueOrDefault() || tbCode.Text.IsNullOrEmpties()) return;

                                        // The new supplier reference starts with zero list,
                                        // average, last and promo prices, and with the current
                                        // user and time as creator and updater.
                                        SupplierReferenceModel supplierReference = new()
                                        {
                                            CreatedBy = GlobalProperty.Instance().User,
                                            CreationDate = DateTime.Now,
                                            InPromo = false,
                                            ItemCode = etraArticle.ItemCode,
                                            Reference = tbCode.Text,
                                            UpdateBy = GlobalProperty.Instance().User,
                                            UpdateDate = DateTime.Now,
                                            AvgPrice = 0.0,
                                            SupplierId = _currModel._suppId,
                                            ItemID = etraArticle.ID,
                                            LastPrice = 0.0,
                                            ListPrice = 0.0,
                                            PricePromo = 0.0,
                                        };

                                        supplierReference = _service.AddSuppReference(supplierReference).SupplierReferenceModel;

                                        if (supplierReference is null)
                                        {
                                            new PopUp(TypePopUp.Error, _Labels.AddOrUpdateError, this, TextBlockDictionary.Message).ShowEx();
                                            return;
                                        }

                                        // After linking, the lookup runs again by the new
                                        // reference so the row gets the full supplier view.
                                        supplierArticle = _service.GetViewItemReference(_currModel.Supplier.ID, _currModel._warehouseId, supplierReference.Reference);
                                    }
                                }

                                // GetItemVariants decides whether an item is chosen and which
                                // variant stock applies; the row changes only when it reports an
                                // item. Prices and quantity are filled as well.
                                var (hasItem, variantStock) = UtilityModules.GetItemVariants(supplierArticle, _service, _client, true);
                                if (hasItem)
                                {
                                    supplierArticle.setItemVariantStock(variantStock);
                                    updateLineFromItem(docLines, supplierArticle, true);
                                }
                            }
                            else updateRow();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        private void updateLineFromItem(DocumentLinesModel line, ViewItemReferenceModel res, bool updateQP)
        {
            // Only item-type rows are touched; for other types the method just recomputes the
            // selected row and notifies the line.
            if (line.DocLineType.GetUDocLineTypesAtt().IsItemsType)
            {
                if (res != null)
                {
                    // With updateQP the prices come from the supplier list price. For example,
                    // list price 10 with a buy promo at 8.5 sets the discount text to 1.5 as a
                    // value discount.
                    if (updateQP)
                    {
                        if (line.Quantity == 0) line.Quantity = 1;
                        line.BaseUnitPrice = res.ListPrice;
                        line.UnitPrice = res.ListPrice;
                        if (res.InPromoBuy) line.DiscountApplyed = $"{Math.Round(res.ListPrice - res.PricePromoBuy, 2)}";
                    }
                    //-
                    line.ItemId = res.ItemId;
                    line.ItemCode = res.ItemCode;
                    line.ItemReferenceId = res.ID;
                    line.ItemReference = res.Reference;
                    line.Description = res.Description;
                    // A missing VAT rate becomes 0.
                    line.VatValue = res.VatValue ?? 0;
                    line._sellPrice = res.Price;
                    line._lastCost = res.LastPrice;
                    line.UM = res.UM;
                    line.Variant1 = res.SelectedVariant?.ItemVariantLine1ID;
                    line.Variant2 = res.SelectedVariant?.ItemVariantLine2ID;
                    // This check also runs when updateQP is false, so an empty quantity becomes 1
                    // whenever an item is applied.
                    if (line.Quantity == 0) line.Quantity = 1;
                }
                else
                {
                    // A null reference clears every item field, the prices, the discount and the
                    // quantity, leaving the row empty but keeping its type.
                    line.ItemId = null;
                    line.ItemCode = null;
                    line.ItemReferenceId = null;
                    line.ItemReference = null;
                    line.UnitPrice = 0;
                    line.BaseUnitPrice = 0;
                    line.DiscountApplyed = "";
                    line.Description = "";
                    line.VatValue = 0;
                    line._sellPrice = 0;
                    line._lastCost = null;
                    line.UM = null;
                    line.Quantity = 0;
                    line.Variant1 = null;
                    line.Variant2 = null;
                }
            }
            // updateRow recomputes the selected grid row, which is not necessarily the line passed
            // in (for example a line built during a buffer import).
            updateRow();
            line.DataChanged();
        }

        private void dtgLine_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // Shift+F1 or F2 opens the item search. The && binds tighter than ||, so F2 works
                // with or without Shift.
                if (e.Key == Key.F1 && (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift)) || e.Key == Key.F2)  // Function Search Item
                {
                    e.Handled = true;
                    DataGrid dg = sender as DataGrid;
                    if (dg != null)
                    {
                        if (dg.SelectedItem is DocumentLinesModel)
                            searchAndPopulateFromItem();
                    }
                }
                else if (e.Key == Key.F1)  // Function Search Article
                {
                    DataGrid dg = sender as DataGrid;
                    if (dg != null)
                    {
                        IDataGridColumnName dgCol = dg.CurrentColumn as IDataGridColumnName;
                        if (dgCol != null)
                        {
                            e.Handled = true;
                            // Plain F1 in the discount column opens the discount calculator; in
                            // any other named column it opens the supplier-reference search.
                            if (dgCol.Name == "DiscountApplyed")
                            {
                                if (dg.SelectedItem is DocumentLinesModel dlm)
                                {
                                    // The calculator's text replaces the row discount; a cancelled
                                    // popup returns null and leaves the row unchanged.
                                    string discount = calculateUnitPrice(dlm.BaseUnitPrice);
                                    if (discount != null)
                                    {
                                        dlm.DiscountApplyed = discount;
                                        dlm.DataChanged();
                                        updateRow();
                                    }
                                }
                            }
                            else
                                searchAndPopulateFromSuppRef();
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
        /// Returns the discount as text, for example "10%+5%+2": percentages applied in sequence,
        /// then a value discount. Fields left empty or unparsable are skipped. A popup not answered
        /// Yes returns null.
        /// </summary>
        private string calculateUnitPrice(double basePrice)
        {
            // The popup's text boxes are stored in fields because the LostFocus and TextChanged
            // handlers below read them by field while the popup is open.
            PopUp popUp = new PopUp(TypePopUp.ComboBox, _Labels.CalculateUnitPrice, this, TextBlockDictionary.Message);

            _unitPrice = CiD.AddTextBox(popUp.ControlWrapPanel, _Labels.UnitPrice, TextBoxDictionary.Normal, LabelDictionary.NearLabel);
            _unitPrice.LostFocus += unitPrice_LostFocus;
            _unitPrice.TextChanged += updateDiscountPrice;

            _quantity = CiD.AddTextBox(popUp.ControlWrapPanel, _Labels.Quantity, TextBoxDictionary.Normal, LabelDictionary.NearLabel);
            _quantity.TextChanged += updateDiscountPrice;
            // Quantity 1 means the entered price is already a unit price; a larger quantity
            // divides it (see updateDiscountPrice).
            _quantity.Text = "1";

            _discountPerc1 = CiD.AddTextBox(popUp.ControlWrapPanel, _Labels.Discount + " 1", TextBoxDictionary.Normal, LabelDictionary.NearLabel);
            _discountPerc1.LostFocus += discount_LostFocus;
            _discountPerc1.TextChanged += updateDiscountPrice;

            _discountPerc2 = CiD.AddTextBox(popUp.ControlWrapPanel, _Labels.Discount + " 2", TextBoxDictionary.Normal, LabelDictionary.NearLabel);
            _discountPerc2.LostFocus += discount_LostFocus;
            _discountPerc2.TextChanged += updateDiscountPrice;

            _discountPerc3 = CiD.AddTextBox(popUp.ControlWrapPanel, _Labels.Discount + " 3", TextBoxDictionary.Normal, LabelDictionary.NearLabel);
            _discountPerc3.LostFocus += discount_LostFocus;
            _discountPerc3.TextChanged += updateDiscountPrice;

            _discountVal = CiD.AddTextBox(popUp.ControlWrapPanel, _Labels.Discount + " " + _Labels.Value, TextBoxDictionary.Normal, LabelDictionary.NearLabel);
            _discountVal.LostFocus += unitPrice_LostFocus;
            _discountVal.TextChanged += updateDiscountPrice;

            _finalPrice = CiD.AddTextBox(popUp.ControlWrapPanel, _Labels.PriceDiscount, TextBoxDictionary.Normal, LabelDictionary.NearLabel);
            _finalPrice.IsEnabled = false;

            // The base price is shown in currency format and fully selected, so typing replaces
            // it.
            _unitPrice.Text = string.Format(LR_StringFormat.Currency, basePrice);
            _unitPrice.Focus();
            _unitPrice.Select(0, _unitPrice.Text.Length);

            if (!popUp.ShowEx())
                return null;

            string discount = "";

            // Percent fields parse with NumberStyles.Currency after dropping the percent sign. For
            // example 10, empty, 5 and a value of 2 give "10%+5%+2".
            if (double.TryParse(_discountPerc1.Text.Replace("%", "").Trim(), NumberStyles.Currency, null, out double discount1))
                discount = discount1 + "%";

            if (double.TryParse(_discountPerc2.Text.Replace("%", "").Trim(), NumberStyles.Currency, null, out double discount2))
                discount += "+" + discount2 + "%";

            if (double.TryParse(_discountPerc3.Text.Replace("%", "").Trim(), NumberStyles.Currency, null, out double discount3))
                discount += "+" + discount3 + "%";

            if (double.TryParse(_discountVal.Text.Replace("€", "").Trim(), NumberStyles.Currency, null, out double discountValue))
                discount += "+" + discountValue;

            // When the first percentage is empty the text starts with "+", which is stripped, so 5
            // only in the second field gives "5%".
            while (discount.StartsWith("+"))
                discount = discount.Substring(1);

            return discount;
        }

        private void unitPrice_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox tb = sender as TextBox;
            if (tb != null)
            {
                if (!string.IsNullOrEmpty(tb.Text))
                {
                    // Currency text is parsed, rounded to two decimals and written back in
                    // currency format; text that does not parse stays as typed.
                    if (double.TryParse(tb.Text, NumberStyles.Currency, null, out double valore))
                        tb.Text = string.Format(LR_StringFormat.Currency, Math.Round(valore, 2));
                }
            }
        }

        private void discount_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox tb = sender as TextBox;
            if (tb != null)
            {
                if (!string.IsNullOrEmpty(tb.Text))
                {
                    // The culture's percent symbol is removed before parsing, then the value is
                    // written back rounded as "n %". For example "12.345" becomes "12.35 %" in a
                    // culture with a dot separator.
                    if (double.TryParse(tb.Text.Replace(CultureInfo.CurrentCulture.NumberFormat.PercentSymbol, ""), NumberStyles.Any, null, out double valore))
                        tb.Text = Math.Round(valore, 2).ToString() + " %";
                }
            }
        }

        /// <summary>
        /// Recomputes the preview on every keystroke. Unit price 100 and quantity 2 give 50;
        /// discounts of 10% and 5% give 45 then 42.75; a value discount of 2 spread over 2 gives
        /// 41.75.
        /// </summary>
        private void updateDiscountPrice(object sender, RoutedEventArgs e)
        {
            double prezzoUnitario, qta;
            if (double.TryParse(_unitPrice.Text, NumberStyles.Currency, null, out prezzoUnitario))
                if (double.TryParse(_quantity.Text, out qta))
                {
                    // The value discount is divided by the same quantity, so both price and value
                    // discount are per-unit figures.
                    prezzoUnitario = prezzoUnitario / qta;

                    double valore;

                    // Each percentage is read on its own, so a field that does not parse is
                    // skipped without ignoring the others.
                    if (double.TryParse(_discountPerc1.Text.Replace("%", ""), out valore))
                    {
                        prezzoUnitario *= 1 - (valore / 100);
                    }

                    if (double.TryParse(_discountPerc2.Text.Replace("%", ""), out valore))
                    {
                        prezzoUnitario *= 1 - (valore / 100);
                    }

                    if (double.TryParse(_discountPerc3.Text.Replace("%", ""), out valore))
                    {
                        prezzoUnitario *= 1 - (valore / 100);
                    }

                    if (double.TryParse(_discountVal.Text, NumberStyles.Currency, null, out valore))
                    {
                        prezzoUnitario -= valore / qta;
                    }

                    // The preview only shows the result. The row takes the discount text built in
                    // calculateUnitPrice, never this price.
                    _finalPrice.Text = string.Format(LR_StringFormat.Currency, prezzoUnitario);
                }
        }

        private void searchAndPopulateFromSuppRef()
        {
            if (_dtgLine.SelectedItem is DocumentLinesModel docLines)
            {
                if (docLines.DocLineType.GetUDocLineTypesAtt().IsItemsType)
                {

                    // The search opens already filtered by the supplier, the warehouse and the
                    // row's current reference text.
                    DiscoveryItemReference discoveryItemRefence = new DiscoveryItemReference(SelectionMode.Single, _client, _currModel.Supplier.ID, _currModel._warehouseId, docLines._referenceCode);

                    discoveryItemRefence.ShowEx();

                    if (discoveryItemRefence == null)
                        return;


                    if (discoveryItemRefence.DialogResult.GetValueOrDefault())
                    {
                        // A supplier reference chosen here overwrites prices and quantity through
                        // updateLineFromItem with updateQP.
                        updateLineFromItem(docLines, discoveryItemRefence.SelectedItem, true);
                        //-----
                        TraversalRequest blockTraverse = new TraversalRequest(FocusNavigationDirection.Next);
                        // After filling the row, keyboard focus is moved forward from the focused
                        // element so editing continues past the reference cell.
                        UIElement temp = Keyboard.FocusedElement as UIElement;

                        temp?.MoveFocus(blockTraverse);

                        if (temp == null)
                        {
                        }
                        else
                            temp.MoveFocus(blockTraverse);

                        (Keyboard.FocusedElement as UIElement)?.MoveFocus(blockTraverse);
                    }
                }
            }
        }

        private void searchAndPopulateFromItem()
        {
            if (_dtgLine.SelectedItem is DocumentLinesModel docLines)
            {
                if (docLines.DocLineType.GetUDocLineTypesAtt().IsItemsType)
                {
                    // The item search starts from the row's item code in the document's warehouse.
                    DiscoveryItem discovery = new DiscoveryItem(SelectionMode.Single, _client, docLines.ItemCode, default, _currModel._warehouseId);
                    discovery.ShowEx();

                    if (discovery == null)
                        return;

                    if (discovery.DialogResult.GetValueOrDefault())
                    {
                        ViewItemModel item = discovery.SelectedItem;
                        // The chosen item is looked up among this supplier's references by its
                        // item code.
                        ViewItemReferenceModel supplierArticle = _service.GetViewItemReference(_currModel.Supplier.ID, _currModel._warehouseId, null, item.ItemCode);

                        // An item without a supplier reference can be linked here by entering a
                        // supplier code, in the same way as in C_OnLostFocus.
                        if (supplierArticle is null)
                        {
                            PopUp confirmPopUp = new(TypePopUp.ComboBox, _Labels.InsertSuppCode, this, TextBlockDictionary.Message);
                            TextBox tbCode = CiD.AddTextBox(confirmPopUp.ControlWrapPanel, _Labels.Reference, TextBoxDictionary.Normal, LabelDictionary.FarLabel);
                            tbCode.Text = item.ItemCode;

                            confirmPopUp.ShowEx();

                            if (!confirmPopUp.DialogResult.GetValueOrDefault() || tbCode.Text.IsNullOrEmpties())
                                return;

                            SupplierReferenceModel supplierReference = new()
                            {
                                CreatedBy = GlobalProperty.Instance().User,
                                CreationDate = DateTime.Now,
                                InPromo = false,
                                ItemCode = item.ItemCode,
                                Reference = tbCode.Text,
                                UpdateBy = GlobalProperty.Instance().User,
                                UpdateDate = DateTime.Now,
                                AvgPrice = 0.0,
                                SupplierId = _currModel._suppId,
                                ItemID = item.ID,
                                LastPrice = 0.0,
                                ListPrice = 0.0,
                                PricePromo = 0.0,
                            };

                            supplierReference = _service.AddSuppReference(supplierReference).SupplierReferenceModel;

                            if (supplierReference is null)
                            {
                                new PopUp(TypePopUp.Error, _Labels.AddOrUpdateError, this, TextBlockDictionary.Message).ShowEx();
                                return;
                            }

                            supplierArticle = _service.GetViewItemReference(_currModel.Supplier.ID, _currModel._warehouseId, supplierReference.Reference);
                        }

                        // updateQP false keeps the row's prices and discount; only the item data
                        // changes, and an empty quantity becomes 1.
                        updateLineFromItem(docLines, supplierArticle, false);

                        //-----
                        TraversalRequest blockTraverse = new TraversalRequest(FocusNavigationDirection.Next);
                        UIElement temp = Keyboard.FocusedElement as UIElement;

                        temp?.MoveFocus(blockTraverse);

                        if (temp == null)
                        {
                        }
                        else
                            temp.MoveFocus(blockTraverse);

                        (Keyboard.FocusedElement as UIElement)?.MoveFocus(blockTraverse);
                    }
                }
            }
        }

        private void colUpdateRow(object sender, RoutedEventArgs e)
        {
            // Shared LostFocus handler for quantity, price, discount and VAT; it always acts on
            // the selected row.
            updateRow();
        }

        /// <summary>
        /// Works on the line passed in or, when none is given, on the selected grid row; with
        /// neither it does nothing. Exceptions are logged, not thrown.
        /// </summary>
        private void updateRow(DocumentLinesModel? line = null)
        {
            try
            {
                if (line is null)
                    if(_dtgLine.SelectedItem is DocumentLinesModel selectedLine)
                        line = selectedLine;

                if (line is not null)
                {
                    // The line's own discount step runs first, before rounding, clamping and
                    // totals use its prices.
                    line.ApplyedDiscount();

                    // Quantities round to whole numbers unless the unit of measure is a balance
                    // weight; 2.6 pieces become 3.
                    if (line.UM.HasValue && !line.UM.Value.GetUMsAttribute().IsBalanceWeight)
                        line.Quantity = Math.Round(line.Quantity, 0);

                    // Values below 0 or above 100000 reset to 0, so a negative or oversized entry
                    // zeroes that field.
                    if (line.Quantity < 0 || line.Quantity > 100000) line.Quantity = 0;
                    if (line.UnitPrice < 0 || line.UnitPrice > 100000) line.UnitPrice = 0;
                    if (line.VatValue < 0 || line.VatValue > 100000) line.VatValue = 0;

                    // VatValue is a fraction: quantity 3, unit price 10 and VAT 0.22 give 30
                    // before tax and 36.6 with tax.
                    line.TotalLineNoVat = line.Quantity * line.UnitPrice;
                    line.TotalLineVat = line.Quantity * line.UnitPrice * (1 + line.VatValue);

                    // Returns and credit notes keep positive quantities, but their totals are
                    // negated so they subtract in the header: -30 and -36.6 for the example above.
                    switch (line.DocLineType)
                    {
                        case DocumentLineType.SuppPackingSlipReturn:
                        case DocumentLineType.DocSaleCreditNote:
                        case DocumentLineType.CustDocSaleCreditNote:
                            line.TotalLineNoVat *= -1; line.TotalLineVat *= -1;
                            break;
                    }

                    line.DataChanged();
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// Sums every DocumentLinesModel in the grid into the header: net total, gross total, row
        /// count, and item count from each quantity converted with ToInt.
        /// </summary>
        private void updateHeader()
        {
            double tN = 0, tT = 0;
            int tR = 0, tQ = 0;

            // Signed line totals make returns reduce the sums, while the item count adds each
            // quantity as it is.
            foreach (object o in (IEnumerable)_dtgLine.ItemsSource)
            {
                DocumentLinesModel dlm = o as DocumentLinesModel;
                if (dlm != null)
                {
                    tN += dlm.TotalLineNoVat;
                    tT += dlm.TotalLineVat;
                    tR++;
                    tQ += dlm.Quantity.ToInt();
                }
            }

            _currModel.TotalItems = tQ;
            _currModel.TotalRow = tR;
            _currModel.TotalNoVat = tN;
            _currModel.Total = tT;

            // The grid rows become the model's line list here too, so deletions and edits reach
            // the model through this call.
            _currModel.DocLinesModel = ((IEnumerable<DocumentLinesModel>)_dtgLine.ItemsSource).Cast<DocumentLinesModel>().ToList();
            _currModel.DataChanged();
        }

        private void dtgLine_RowEditEnding(object sender, DataGridRowEditEndingEventArgs e)
        {
            // Only committed edits are checked. A cancelled edit skips to the header refresh.
            if (e.EditAction == DataGridEditAction.Commit)
            {
                var item = e.Row.Item; DocumentLinesModel line = item as DocumentLinesModel;
                if (line != null)
                {
                    switch (line.DocLineType)
                    {
                        case DocumentLineType.SuppPackingSlipRow:
                        case DocumentLineType.SuppPackingSlipReturn:
                        case DocumentLineType.DocSaleCreditNote:
                            // Goods, return and credit-note rows get a new empty referenced
                            // document and must carry an item; without one the commit is cancelled
                            // with a warning.
                            line.DocumentRef = new DocumentsModel(0);
                            if (line.ItemId == null || line.ItemId == 0)
                            {
                                new PopUp(TypePopUp.Warning, _Labels.LineNotValid, null, TextBlockDictionary.Message).ShowEx();
                                e.Cancel = true;
                                return;
                            }
                            break;
                        case DocumentLineType.Table:
                        case DocumentLineType.CustDocSaleCreditNote:
                            // Free rows drop any item and must have both a quantity and a unit
                            // price.
                            line.ItemId = null;
                            line.ItemCode = null;
                            if (line.Quantity == 0 || line.UnitPrice == 0)
                            {
                                new PopUp(TypePopUp.Warning, _Labels.LineNotValid, null, TextBlockDictionary.Message).ShowEx();
                                e.Cancel = true;
                                return;
                            }
                            break;
                        case DocumentLineType.SuppPackingSlipAmendment:
                            // Amendment rows drop any item and pass without further checks.
                            line.ItemId = null;
                            line.ItemCode = null;
                            break;
                        default:
                            new PopUp(TypePopUp.Warning, _Labels.LineNotValid, null, TextBlockDictionary.Message).ShowEx();
                            e.Cancel = true;
                            return;
                    }

                    // Counts the rows that share this row's non-zero item ID.
                    int count = ((IEnumerable<object>)_dtgLine.ItemsSource).Cast<DocumentLinesModel>().Count(c => c.ItemId != 0 && c.ItemId == line.ItemId);
                    if (line.DocLineType.GetUDocLineTypesAtt().IsItemsType && count > 1 && line.ItemId == 0)
                    {
                        new PopUp(TypePopUp.Warning, _Labels.LineNotValid, null, TextBlockDictionary.Message).ShowEx();
                        e.Cancel = true;
                        return;
                    }

                    // Totals for the committed row are recomputed before updateHeader sums the
                    // grid.
                    updateRow();
                }
            }

            // The header refresh also runs when an edit is cancelled.
            updateHeader();
        }

        private bool save()
        {
            try
            {
                // Everything is skipped unless the document is both confirmed and closed; that
                // case returns true without saving.
                if(!_currModel.Confirmed || !_currModel.Closed)
                {
                    if (Validate())
                    {
                        // The wait cursor brackets the service call; the catch block restores the
                        // arrow cursor as well.
                        GlobalStaticMethods.MouseStateWait();

                        AddOrUpdateDocumentsResponse response = _service.AddOrUpdateDocument(_currModel);

                        GlobalStaticMethods.MouseStateArrow();

                        // A failed save shows the server's message by code when one is given,
                        // otherwise a generic error, and returns false.
                        if (response?.Result != true)
                        {
                            if (response.MessageCode != 0)
                            {
                                MessageDictonaryManager mgr = MessageDictonaryManager.Instance();
                                new PopUp(TypePopUp.Error, mgr.GetMessage(response.MessageCode, response.MessageParams), null, TextBlockDictionary.Normal).ShowEx();
                            }
                            else
                                new PopUp(TypePopUp.Error, _Labels.AddOrUpdateError, null, TextBlockDictionary.Normal).ShowEx();

                            return false;
                        }

                        // The returned document replaces the local one, for example with its new
                        // ID. Header bindings and the line grid are pointed at it before any
                        // notification.
                        _currModel = response.DocumentsModel;
                        bindHeaderToCurrentModel();
                        _dtgLine.ItemsSource = _currModel.DocLinesModel.ToList();

                        _currModel.DataChanged();
                        _currModel.IsChanged = false;

                        // Lines and model are marked unchanged and the autosave copy is cleared,
                        // so closing no longer asks to save.
                        _currModel.DocLinesModel.ToList().ForEach(f => f.IsChanged = false);

                        ClearAutosave();
                    }
                    else
                    {
                        new PopUp(TypePopUp.Warning, _Labels.ErrorValidation, null, TextBlockDictionary.Message).ShowEx();
                        return false;
                    }

                    // The success popup shows only after an actual save, not when the save was
                    // skipped.
                    new PopUp(TypePopUp.Info, _Labels.SaveDone, null, TextBlockDictionary.Message).ShowEx();
                }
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
        /// Rebinds every header control and the two button visibilities to the current _currModel;
        /// needed after save, since the existing bindings refer to the old instance.
        /// </summary>
        private void bindHeaderToCurrentModel()
        {
            CiD.AddBinding(_txtSuppPackingSlipCode, "DocumentCode", TextBox.TextProperty, _currModel);
            CiD.AddBinding(_dtpDate, "Date", DatePicker.SelectedDateProperty, _currModel);
            CiD.AddBinding(_cmbWarehouse, "_warehouseId", Selector.SelectedValueProperty, _currModel, updateSourceTrigger: UpdateSourceTrigger.LostFocus);
            CiD.AddBinding(_cmbSupplier, "_suppId", Selector.SelectedValueProperty, _currModel, updateSourceTrigger: UpdateSourceTrigger.LostFocus);
            CiD.AddBinding(_cmbOtherLocation, "OtherLocationID", Selector.SelectedValueProperty, _currModel);
            CiD.AddBinding(_txtInfo, "Info", TextBox.TextProperty, _currModel);
            CiD.AddBinding(_chkConfirmed, "Confirmed", ToggleButton.IsCheckedProperty, _currModel);
            CiD.AddBinding(_chkAssociated, "Associated", ToggleButton.IsCheckedProperty, _currModel);
            CiD.AddBinding(_chkClose, "Closed", ToggleButton.IsCheckedProperty, _currModel);
            CiD.AddBinding(_txtTotalItem, "TotalItems", TextBox.TextProperty, _currModel);
            CiD.AddBinding(_txtTotalRow, "TotalRow", TextBox.TextProperty, _currModel);
            CiD.AddBinding(_txtTotalNoVat, "TotalNoVat", TextBox.TextProperty, _currModel, stringFormat: LR_StringFormat.Currency);
            CiD.AddBinding(_txtTotalTax, "_totalTax", TextBox.TextProperty, _currModel, stringFormat: LR_StringFormat.Currency);
            CiD.AddBinding(_txtTotal, "Total", TextBox.TextProperty, _currModel, stringFormat: LR_StringFormat.Currency);
            CiD.AddBinding(_btnDelete, "Confirmed", Button.VisibilityProperty, _currModel, BindingMode.OneWay, new BindConvBoolToVisibility(true));
            CiD.AddBinding(_btnConfirm, "Confirmed", Button.VisibilityProperty, _currModel, BindingMode.OneWay, new BindConvBoolToVisibility(true));
        }

        private void export_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The alternative layout is used when the total is negative or when every line is
                // a return; an empty document also matches the second condition.
                ReportsLayout reportLayout = ReportsLayout.BlankIntestatedA4;

                if (_currModel.Total < 0 || _currModel.DocLinesModel.All(a => a.DocLineType == DocumentLineType.SuppPackingSlipReturn))
                    reportLayout = ReportsLayout.BlankIntestatedA4_2;

                List<Microsoft.Reporting.WinForms.ReportDataSource> rptDataSource = new List<Microsoft.Reporting.WinForms.ReportDataSource>();

                List<DocumentsReportModel> documentReport = new List<DocumentsReportModel>();
                List<DocumentLinesReportModel> documentLinesReport = new List<DocumentLinesReportModel>();
                List<DocumentVatsReportModel> documentVatsReport = new List<DocumentVatsReportModel>();

                // Maps each VAT rate to the sum of gross line totals at that rate, used to build
                // the VAT summary.
                Dictionary<double, double> vats = new Dictionary<double, double>();

                documentReport.Add(new DocumentsReportModel(_currModel));

                List<Microsoft.Reporting.WinForms.ReportParameter> parameters;

                foreach (DocumentLinesModel line in _currModel.DocLinesModel)
                {
                    // Ordinary lines are printed as they are and added to the VAT sums, except
                    // Header lines, which are printed but not summed.
                    if (line.DocLineType != DocumentLineType.document)
                    {
                        documentLinesReport.Add(new DocumentLinesReportModel(line, reportLayout));
                        if (line.DocLineType != DocumentLineType.Header)
                        {
                            if (!vats.ContainsKey(line.VatValue))
                                vats.Add(line.VatValue, 0);
                            vats[line.VatValue] += line.TotalLineVat;
                        }
                    }
                    else
                    {
                        // A line of type document prints as a heading with VAT, quantity and price
                        // blanked. The referenced document's lines follow, then a "--" separator
                        // row.
                        DocumentLinesReportModel doc = new DocumentLinesReportModel(line, reportLayout);
                        doc.VatValue = ""; doc.Quantity = ""; doc.UnitPrice = "";

                        documentLinesReport.Add(doc);
                        // Each referenced document is loaded from the service, one call per such
                        // line.
                        DocumentsModel docInternal = _service.GetDocument(line.DocumentRef.ID, true).DocumentModel;
                        foreach (DocumentLinesModel docLineInternal in docInternal.DocLinesModel)
                        {
                            if (line.DocLineType != DocumentLineType.Header)
                            {
                                documentLinesReport.Add(new DocumentLinesReportModel(docLineInternal, reportLayout));
                                if (!vats.ContainsKey(docLineInternal.VatValue))
                                    vats.Add(docLineInternal.VatValue, 0);
                                vats[docLineInternal.VatValue] += docLineInternal.TotalLineVat;
                            }
                        }

                        documentLinesReport.Add(new DocumentLinesReportModel() { DocLineType = "--" });
                    }
                }

                // Rates print in ascending order. For rate 0.22 and gross 122: 122/1.22 = 100,
                // minus 0.001 gives 99.999, which rounds to a net of 100.00 and a tax of 22.00.
                foreach (KeyValuePair<double, double> vat in vats.OrderBy(o => o.Key))
                {
                    double vn = Math.Round((vat.Value / (1 + vat.Key)) - 0.001, 2);
                    documentVatsReport.Add(new DocumentVatsReportModel() { VatCode = vat.Key.ToString(LR_StringFormat.Percentage), ValueNoVat = vn.ToString(LR_StringFormat.CurrencyToString), Tax = (vat.Value - vn).ToString(LR_StringFormat.CurrencyToString), ValueTotal = vat.Value.ToString(LR_StringFormat.CurrencyToString) });
                }

                if (documentReport == null || documentReport.Count == 0) return;

                parameters = new List<Microsoft.Reporting.WinForms.ReportParameter>();
                // A positive total uses the packing slip heading; zero or negative uses the return
                // heading.
                parameters.Add(new Microsoft.Reporting.WinForms.ReportParameter("Header", _currModel.Total > 0 ? _Labels.SupplierPackingSlip : _Labels.SupplierPackingReturnSlip));

                rptDataSource.Add(new Microsoft.Reporting.WinForms.ReportDataSource(Datasets.Documents.ToString(), documentReport));
                rptDataSource.Add(new Microsoft.Reporting.WinForms.ReportDataSource(Datasets.DocumentsLines.ToString(), documentLinesReport));
                rptDataSource.Add(new Microsoft.Reporting.WinForms.ReportDataSource(Datasets.DocumentsVats.ToString(), documentVatsReport));
                rptDataSource.Add(new Microsoft.Reporting.WinForms.ReportDataSource(Datasets.Owner.ToString(), new List<OwnerReportModel>() { new OwnerReportModel(_serverConfigModel) }));
                rptDataSource.Add(new Microsoft.Reporting.WinForms.ReportDataSource(Datasets.Suppliers.ToString(), new List<SuppliersReportModel>() { new SuppliersReportModel(_currModel.Supplier) }));
                // The other-location dataset is always added, empty when the document has no other
                // location.
                if (_currModel.OtherLocationID != null)
                {
                    rptDataSource.Add(new Microsoft.Reporting.WinForms.ReportDataSource(Datasets.OtherLocation.ToString(), new List<OtherLocationReportModel>() { new OtherLocationReportModel(_currModel.Supplier.OtherLocations.Where(w => w.ID == _currModel.OtherLocationID.Value).FirstOrDefault()) }));
                }
                else
                    rptDataSource.Add(new Microsoft.Reporting.WinForms.ReportDataSource(Datasets.OtherLocation.ToString(), new List<OtherLocationReportModel>() { }));


                ReportForm acc = new ReportForm(reportLayout, parameters, rptDataSource.ToArray());
                acc.Show();
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        private void delete_Click(object sender, RoutedEventArgs e)
        {
            // Confirmed or closed documents cannot be deleted.
            if (_currModel.Confirmed || _currModel.Closed)
            {
                new PopUp(TypePopUp.Warning, _Labels.DocumentConfirmedOrCloseYet, null, TextBlockDictionary.Normal).ShowEx();
                return;
            }

            PopUp confDeleteDoc = new PopUp(TypePopUp.YesNo, _Labels.ConfirmDeleteDoc, this, TextBlockDictionary.Normal);
            confDeleteDoc.ShowEx();
            if ((!confDeleteDoc.DialogResult).GetValueOrDefault())
                return;

            // A document never saved (ID 0) just closes; a saved one closes only after the service
            // deletes it.
            if (_currModel.ID != 0)
                if (!_service.DeleteDocuments(new long[] { _currModel.ID }).Result)
                {
                    new PopUp(TypePopUp.Error, _Labels.DeleteError, null, TextBlockDictionary.Normal).ShowEx();
                    return;
                }

            Close();
        }

        private void save_Click(object sender, RoutedEventArgs e)
        {
            save();
        }

        private void btnConferm_Click(object sender, RoutedEventArgs e)
        {
            PopUp conferma = new PopUp(TypePopUp.YesNo, _Labels.WantConfirmDocument, null, TextBlockDictionary.Message);
            conferma.ShowEx();
            if ((!conferma.DialogResult).GetValueOrDefault()) return;

            // LetturaIaGriglia.ConfermaRighe can stop the confirmation based on the grid lines,
            // after the user has already answered Yes.
            if (!LetturaIaGriglia.ConfermaRighe(this, _dtgLine.ItemsSource != null ? _dtgLine.ItemsSource.Cast<DocumentLinesModel>() : null)) return;

            // Confirmation is sent unless the document is already both confirmed and closed. A
            // failed validation or service call keeps the window open.
            if (!_currModel.Confirmed || !_currModel.Closed)
            {
                if (Validate())
                {
                    if (!_service.ConfirmDoc(_currModel).Result)
                    {
                        new PopUp(TypePopUp.Error, _Labels.ConfirmError, null, TextBlockDictionary.Normal).ShowEx();
                        return;
                    }

                    new PopUp(TypePopUp.Info, _Labels.ConfirmDone, null, TextBlockDictionary.Normal).ShowEx();
                }
                else
                {
                    new PopUp(TypePopUp.Warning, _Labels.ErrorValidation, null, TextBlockDictionary.Message).ShowEx();
                    return;
                }
            }

            // The window closes after a successful confirmation and also when there was nothing to
            // confirm.
            Close();
        }

        private void btnGenItemList_Click(object sender, RoutedEventArgs e)
        {
			try
			{
				List<long> id = new List<long>();

				// Collects the item IDs of item-type rows with an item.
				foreach (DocumentLinesModel line in _dtgLine.ItemsSource)
				{
					if (line.DocLineType.GetUDocLineTypesAtt().IsItemsType)
					{
						if (line.ItemId != null)
						{
							id.Add(line.ItemId.Value);
						}
					}
				}

				// Each item appears once in the list even when several rows use it.
				long[] Id = id.Distinct().ToArray();
				_service.TakeItemPrefix(new NumerationsModel() { NumerationType = NumerationType.Item }).NumerationsModel.GetNumerationCode();

				string user = GlobalProperty.Instance().User;

				// The item list is created on the server from these items, labelled with the
				// current user and this document's code, then opened in its own wizard keyed by
				// the new list's ID.
				var responseItem = _service.CreateItemListFromDoc(Id, user, _currModel.DocumentCode);

				base.ShowWindows(typeof(Client.Modules._ItemList.Wizard.Wizard_ItemList), $"Wizard_ItemList{responseItem.ItemListModel.ID}", new object[] { _client, responseItem.ItemListModel, _Labels.EditItemList, _Labels.itemlists_img.ToBitmap() });
			}
			catch (Exception ex)
			{
				Logger.Error(ex);
			}
		}

        private void btnLoadChoice_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Each menu button stores its handler in load and closes the menu. The chosen
                // handler runs after ShowEx returns, with this command's sender and arguments.
                RoutedEventHandler load = null;
                PopUp popUp = new PopUp(TypePopUp.ChoiceMenu, _Labels.ChooseLoadType, this, TextBlockDictionary.Message, img: _Labels.LoadDocLine_Img);

                // Loading by supplier and the LetturaIaDocumento reading are offered only on
                // unconfirmed documents; loading from the imported buffer is always offered.
                if (!_currModel.Confirmed)
                    CiD.AddButtonPopUp(popUp.ControlWrapPanel, _Labels.LoadDocLine, _Labels.LoadDocLine_Img.ToBitmap()).Click += (s, ee) => { load = btnLoad_Click; popUp.Close(); };
                CiD.AddButtonPopUp(popUp.ControlWrapPanel, _Labels.LoadFromImported, _Labels.LoadDocLine_Img.ToBitmap()).Click += (s, ee) => { load = btnLoadFromBuffer_Click; popUp.Close(); };
                if (!_currModel.Confirmed)
                    CiD.AddButtonPopUp(popUp.ControlWrapPanel, _Labels.ReadWithAi, _Labels.LoadDocLine_Img.ToBitmap()).Click += (s, ee) => { load = btnLeggiIa_Click; popUp.Close(); };
                CiD.AddButtonPopUp(popUp.ButtonStackPanel, _Labels.Close, _Labels.Close_Img.ToBitmap()).Click += (s, ee) => { load = null; popUp.Close(); };

                popUp.ShowEx();
                load?.Invoke(sender, e);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        private void btnLoad_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!_currModel.Confirmed)
                {
                    // A supplier is required because lines are loaded per supplier.
                    if (_currModel._suppId == 0)
                    {
                        new PopUp(TypePopUp.Warning, _Labels.InsertSupplier, this, TextBlockDictionary.Message).ShowEx();
                        return;
                    }

                    // Without a code the user picks one from the documents waiting for import;
                    // cancelling leaves the code empty and the method stops.
                    if (_currModel.DocumentCode.IsNullOrEmpties())
                    {
                        LoadDocToImportResponse loadImport = _service.LoadDocToImport();

                        PopUp popUp = new PopUp(TypePopUp.ComboBox, _Labels.SelectDocument, this, TextBlockDictionary.Message);
                        ComboBox combo = CiD.AddComboBox(popUp.ControlWrapPanel, _Labels.DocumentCode, LabelDictionary.NearLabel);
                        CiD.AddSource(combo, loadImport.DocumentsNo);

                        popUp.ShowEx();

                        if (popUp.DialogResult.GetValueOrDefault())
                            _currModel.DocumentCode = combo.SelectedValue.ToString();
                    }
                    if (_currModel.DocumentCode.IsNullOrEmpties()) return;

                    // The returned lines replace all current lines, then the header totals are
                    // recomputed from them.
                    LoadDocLineResponse response = _service.LoadDocLine(_currModel.ID, _currModel._suppId, _currModel.DocumentCode, _dtpDate.SelectedDate);
                    if (response.Result)
                    {
                        _currModel.DocLinesModel = response.DocumentLinesModels.ToList();
                        _dtgLine.ItemsSource = null; _dtgLine.ItemsSource = _currModel.DocLinesModel;
                        updateHeader();
                    }
                    else new PopUp(TypePopUp.Warning, _Labels.LoadFailed, null, TextBlockDictionary.Message).ShowEx();
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        private void _btnClose_Click(object sender, RoutedEventArgs e)
        {
            // The save prompt appears only for a document that is not closed and whose Associated
            // is explicitly false, and only when the model or a line has changes.
            if (!_currModel.Closed && (!_currModel.Associated).GetValueOrDefault())
            {
                if (_currModel.IsChanged || _currModel.DocLinesModel.Any(w => w.IsChanged))
                {
                    PopUp confirmDelete = new PopUp(TypePopUp.YesNo, _Labels.SavingBeforeClose, null, TextBlockDictionary.Message);
                    confirmDelete.ShowEx();
                    // GetValueOrDefault(true) counts a prompt dismissed without an answer as Yes.
                    // A failed save keeps the window open; answering No closes without saving.
                    if (confirmDelete.DialogResult.GetValueOrDefault(true) && !save()) return;
                }
            }

            Close();
        }


        private void Wizard_SuppPackingSlip_Closing(object sender, CancelEventArgs e)
        {
        }

        /// <summary>
        /// Context menu of the reference column, giving the same two searches as Shift+F1/F2 and
        /// F1.
        /// </summary>
        private IEnumerable<MenuItem> builderContextMenuItemRef()
        {
            List<MenuItem> ctxCollection = new List<MenuItem>();

            MenuItem itemR = new MenuItem();
            itemR.Header = _Labels.DiscoveryItems;
            itemR.Click += (sender, e) =>
            {
                searchAndPopulateFromItem();
            };
            ctxCollection.Add(itemR);

            itemR = new MenuItem();
            itemR.Header = _Labels.DiscoverySupplierCodes;
            itemR.Click += (sender, e) =>
            {
                searchAndPopulateFromSuppRef();
            };
            ctxCollection.Add(itemR);

            return ctxCollection;
        }

        private void btnCheckAddCost_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                PopUp window = new PopUp(TypePopUp.YesNo, _Labels.SaveToCheckCost, this, TextBlockDictionary.Message, img: _Labels.CheckAddCost_Img);
                window.ShowEx();

                // The cost check needs the saved document, so it runs only after the user agrees
                // and save succeeds.
                if (window.DialogResult.GetValueOrDefault() && save())
                {
                    CheckCostsDocumentResponse response = _service.GetCheckCostsDocument(new CheckCostsDocumentRequest(_currModel.ID));

                    if (response.Result)
                    {
                        // Shows the estimated and actual additional cost, each as an amount and as
                        // a percentage.
                        string info = $@"{_Labels.EstimateCost}: {response.EstimateCost.ToString("0.00 €")} ({response.EstimateCostPerc.ToString("0.00")} %) " + Environment.NewLine +
                            $@"{_Labels.EffectiveCost}: {response.ActualAddCost.ToString("0.00 €")} ({response.ActualAddCostPerc.ToString("0.00")} %) " + Environment.NewLine;
                        new PopUp(TypePopUp.Info, info, this, TextBlockDictionary.Message).ShowEx();
                    }
                    else 
                        new PopUp(TypePopUp.Error, $"Error: {response.Ex?.Message}", this, TextBlockDictionary.Message).ShowEx();
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        private void btnSetDiscount_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                PopUp popUp = new PopUp(TypePopUp.ComboBox, _Labels.SetDiscountRows, this, TextBlockDictionary.Message, img: _Labels.SetDiscountRows_Img);
                TextBox txtDiscount = CiD.AddTextBox(popUp.ControlWrapPanel, _Labels.Discount, TextBoxDictionary.Normal, LabelDictionary.NearLabel);

                popUp.Loaded += (s, ee) => { txtDiscount.Focus(); };
                popUp.ShowEx();

                if (popUp.DialogResult.GetValueOrDefault())
                {
                    // Commas become dots before the text is validated, so "5,5" is stored as
                    // "5.5".
                    _defaultDiscount = txtDiscount.Text.Trim().Replace(",", ".");

                    // Invalid text throws into the catch below, which clears the default discount
                    // and shows a validation error.
                    if (!DocumentLinesModel.AppliedDiscountValidation(_defaultDiscount))
                        throw new Exception("Discount not valid");

                    popUp = new PopUp(TypePopUp.YesNo, _Labels.DoYouWantApplyToAllLine, this, TextBlockDictionary.Normal);
                    popUp.ShowEx();

                    if (popUp.DialogResult.GetValueOrDefault())
                    {
                        foreach (DocumentLinesModel item in _currModel.DocLinesModel)
                        {
                            // Only goods rows get the discount, but every line is recomputed
                            // before the header totals are refreshed.
                            if (item.DocLineType == DocumentLineType.SuppPackingSlipRow)
                                item.DiscountApplyed = _defaultDiscount;

                            updateRow(item);
                        }
                        updateHeader();
                    }
                }
            }
            catch (Exception ex)
            {
                _defaultDiscount = "";
                Logger.Error(ex);
                new PopUp(TypePopUp.Error, _Labels.ErrorValidation, null, TextBlockDictionary.Message).ShowEx();
            }
        }

        /// <summary>
        /// Discount text given to new goods rows; null until set, and reset to empty when a set
        /// attempt fails.
        /// </summary>
        private string? _defaultDiscount = null;
        /// <summary>
        /// Barcode and description of imported rows that could not be matched, filled by the buffer
        /// worker and offered for saving once it ends.
        /// </summary>
        private List<string> _errors;

        private void btnLoadFromBuffer_Click(object sender, RoutedEventArgs e)
        {
            // Both a supplier and a warehouse are needed, because imported barcodes are resolved
            // against this supplier's references in this warehouse.
            if (_currModel._suppId <= 0)
            {
                new PopUp(TypePopUp.Error, _Labels.SupplierNotValid, this, TextBlockDictionary.Normal).ShowEx();
                return;
            }
            if (_currModel._warehouseId <= 0)
            {
                new PopUp(TypePopUp.Error, _Labels.WarehouseNotValid, this, TextBlockDictionary.Normal).ShowEx();
                return;
            }

            DiscoveryImportMobile discovery = new DiscoveryImportMobile(SelectionMode.Single, _client, ImportType.SuppPackSlip);
            discovery.ShowEx();
            if (discovery.SelectedItem != null)
            {
                PopUp popUp = new PopUp(TypePopUp.YesNo, _Labels.CheckOrLoadPackingSlip, this, TextBlockDictionary.Normal);
                popUp.ShowEx();
                // Yes runs a check against the existing lines without adding rows; No appends the
                // imported rows to the document.
                if (popUp.DialogResult.GetValueOrDefault())
                    _checkPackingSlip = true;
                else
                    _checkPackingSlip = false;

                _importDocumentModel = discovery.SelectedItem;

                // The import runs in progressBarDoWorkFromBuffer on the progress bar's worker, and
                // progressBarRole_RunWorkerCompleted reports when it ends.
                _progressBarRole = new PopUpProgressBar(_Labels.LoadFromImported, _Labels.LoadDocLine_Img.ToBitmap());
                _progressBarRole.DoWork += progressBarDoWorkFromBuffer;
                _progressBarRole.RunWorkerCompleted += progressBarRole_RunWorkerCompleted;
                _progressBarRole.StartWorker();
                return;
            }

            new PopUp(TypePopUp.Error, _Labels.OperationFailed, null, TextBlockDictionary.Message).ShowEx();
        }

        /// <summary>
        /// Shared between the buffer worker and its completion handler: the chosen import, the
        /// progress popup, the mode, and the results of the check.
        /// </summary>
        private ImportDocumentModel _importDocumentModel = null;
        private PopUpProgressBar _progressBarRole = null;

        private bool _checkPackingSlip = false;
        /// <summary>
        /// In check mode, the read barcodes that matched no item, added to the differences report.
        /// </summary>
        private List<CheckDifferencesReportModel> _checkNotFound = new List<CheckDifferencesReportModel>();
        private List<DocumentLinesModel> _newDocLineModels = null!;
        /// <summary>
        /// Quantities per checkQuantityKey: on the document before the check, and read from the
        /// import.
        /// </summary>
        private Dictionary<string, double> _checkQuantityDocument = new Dictionary<string, double>();
        private Dictionary<string, double> _checkQuantityRead = new Dictionary<string, double>();

        /// <summary>
        /// Runs on the worker thread, so every UI access goes through Dispatcher.Invoke. Rows are
        /// resolved first by supplier reference, then by barcode after asking once to link the
        /// items found, and finally merged or compared.
        /// </summary>
        private void progressBarDoWorkFromBuffer(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            try
            {
                _bufferLoadFailed = false;
                ImportModel[] importModels = _service.GetImportedBuffers(new ImportModelFilter(ImportType.SuppPackSlip, false, true) { DocumentCode = _importDocumentModel.DocumentNumber });
                if (importModels.Length == 0) new PopUp(TypePopUp.Warning, _Labels.OperationFailed, this, TextBlockDictionary.Message).ShowEx();

                // Each imported row advances the bar by an equal share: four rows give 25 each.
                double incNum = importModels.Length == 0 ? 100 : 100.0 / importModels.Length;

                _newDocLineModels = new List<DocumentLinesModel>();

                MessageDictonaryManager mgr = MessageDictonaryManager.Instance();

                List<DocumentLinesModel> items = new List<DocumentLinesModel>();

                _errors = new List<string>();
                _checkNotFound = new List<CheckDifferencesReportModel>();

                List<(ImportDocumentModel, ViewItemModel)> senzaCodice = new List<(ImportDocumentModel, ViewItemModel)>();

                foreach (ImportModel importModel in importModels)
                {
                    if (importModel is ImportDocumentModel importDocModel)
                    {
                        if (!_progressBarRole.CancellationPending)
                        {
                            string currError = importDocModel.Barcode + " - " + importDocModel.Description;

                            DocumentLinesModel line = new DocumentLinesModel();
                            // The sign of the imported quantity picks goods or return, and the
                            // quantity is stored as its absolute value.
                            line.DocLineType = importDocModel.Quantity > 0 ? DocumentLineType.SuppPackingSlipRow : DocumentLineType.SuppPackingSlipReturn;

                            // Matched by barcode among the supplier's references in the document's
                            // warehouse.
                            var supplierArticle = _service.GetViewItemReference(_currModel._suppId, _currModel._warehouseId, null, null, importDocModel.Barcode);

                            if (supplierArticle != null)
                            {
                                updateLineFromItem(line, supplierArticle, true);

                                line.Quantity = Math.Abs(importDocModel.Quantity);
                                line.Lot = importDocModel.Lot;
                                line.Expiration = importDocModel.Expiration;

                                updateRow(line);
                                items.Add(line);
                            }
                            else
                            {
                                // A barcode with no supplier reference but a known item is put
                                // aside for the linking step; anything else becomes an error and,
                                // in check mode, a not-found entry.
                                ViewItemModel article = CodiciFornitore.ArticoloDalBarcode(_service, importDocModel.Barcode);
                                if (article != null)
                                {
                                    senzaCodice.Add((importDocModel, article));
                                }
                                else
                                {
                                    _errors.Add(currError);
                                    if (_checkPackingSlip)
                                    {
                                        _checkNotFound.Add(new CheckDifferencesReportModel(importDocModel.Barcode, importDocModel.Description, importDocModel.Quantity));
                                    }
                                }
                            }

                            // Progress advances with the current barcode and description as its
                            // text.
                            _progressBarRole.Inc(incNum, currError);
                        }
                        else
                        {
                            // After a cancel request each remaining row only marks the work as
                            // cancelled.
                            e.Cancel = true;
                        }
                    }
                }

                if (senzaCodice.Any() && !_progressBarRole.CancellationPending)
                {
                    bool associa = false;
                    // The link question needs the UI thread and is asked once for all items found.
                    base.Dispatcher.Invoke(() =>
                    {
                        associa = CodiciFornitore.ChiediAssociazione(this, senzaCodice.Select(s => s.Item2).ToList());
                    });

                    Dictionary<long, ViewItemReferenceModel> associati = new Dictionary<long, ViewItemReferenceModel>();

                    foreach (var (importDocModel, article) in senzaCodice)
                    {
                        ViewItemReferenceModel supplierArticle = null;
                        // Linked references are cached by item ID, so several barcodes for one
                        // item create one supplier reference. When the user declines, these rows
                        // become errors.
                        if (associa && !associati.TryGetValue(article.ID, out supplierArticle))
                        {
                            supplierArticle = CodiciFornitore.Associa(_service, _currModel._suppId, _currModel._warehouseId, article, null);
                            associati[article.ID] = supplierArticle;
                        }

                        if (supplierArticle != null)
                        {
                            DocumentLinesModel line = new DocumentLinesModel();
                            line.DocLineType = importDocModel.Quantity > 0 ? DocumentLineType.SuppPackingSlipRow : DocumentLineType.SuppPackingSlipReturn;

                            updateLineFromItem(line, supplierArticle, true);

                            line.Quantity = Math.Abs(importDocModel.Quantity);
                            line.Lot = importDocModel.Lot;
                            line.Expiration = importDocModel.Expiration;

                            updateRow(line);
                            items.Add(line);
                        }
                        else
                        {
                            _errors.Add(importDocModel.Barcode + " - " + importDocModel.Description);
                            if (_checkPackingSlip)
                            {
                                _checkNotFound.Add(new CheckDifferencesReportModel(importDocModel.Barcode, importDocModel.Description, importDocModel.Quantity));
                            }
                        }
                    }
                }

                if (_checkPackingSlip)
                {
                    DocumentLineType[] acceptedType = { DocumentLineType.SuppPackingSlipRow, DocumentLineType.SuppPackingSlipReturn };

                    // The check starts from the document's goods and return lines grouped by type
                    // and item, with summed quantities; other line types are ignored.
                    _newDocLineModels = _currModel.DocLinesModel.Where(w => acceptedType.Contains(w.DocLineType))
                        .GroupBy(g => new { g.DocLineType, g.ItemId })
                        .Select(s => new DocumentLinesModel()
                        {
                            DocLineType = s.Key.DocLineType,
                            ItemId = s.Key.ItemId,
                            ItemReference = s.FirstOrDefault().ItemReference,
                            ItemCode = s.FirstOrDefault().ItemCode,
                            Description = s.FirstOrDefault().Description,
                            Quantity = s.Sum(ss => ss.Quantity)
                        }).ToList();

                    _checkQuantityDocument = new Dictionary<string, double>();
                    _checkQuantityRead = new Dictionary<string, double>();

                    foreach (DocumentLinesModel documentLinesModel in _newDocLineModels)
                    {
                        // Document quantity per type and item, before any read quantity is
                        // subtracted.
                        _checkQuantityDocument[checkQuantityKey(documentLinesModel.DocLineType, documentLinesModel.ItemId)] = documentLinesModel.Quantity;
                    }

                    foreach (DocumentLinesModel item in items)
                    {
                        string key = checkQuantityKey(item.DocLineType, item.ItemId);
                        // Read quantities add up per key, so one item read twice for 3 and 2
                        // records 5.
                        _checkQuantityRead[key] = (_checkQuantityRead.ContainsKey(key) ? _checkQuantityRead[key] : 0) + item.Quantity;

                        DocumentLinesModel firstLine = _newDocLineModels.Where(w => w.ItemId == item.ItemId && w.DocLineType == item.DocLineType).FirstOrDefault();
                        // A read item not on the document is added with a negative quantity; one
                        // on the document is reduced by the read amount. Ten on the document and
                        // eight read leave 2; three read of an absent item give -3.
                        if (firstLine == null)
                        {
                            _newDocLineModels.Add(new DocumentLinesModel()
                            {
                                DocLineType = item.DocLineType,
                                ItemId = item.ItemId,
                                ItemReference = item.ItemReference,
                                ItemCode = item.ItemCode,
                                Description = item.Description,
                                Quantity = -item.Quantity
                            });
                        }
                        else
                        {
                            firstLine.Quantity -= item.Quantity;

                            // A document line of the same item and type, not Selected and with
                            // exactly the read quantity, gets the read lot and expiry wherever its
                            // own are empty.
                            DocumentLinesModel firstLineDocument = _currModel.DocLinesModel.Where(w => w.ItemId == item.ItemId && w.DocLineType == item.DocLineType && !w.Selected && w.Quantity == item.Quantity).FirstOrDefault();
                            if (firstLineDocument != null)
                            {
                                if (string.IsNullOrEmpty(firstLineDocument.Lot) && !string.IsNullOrEmpty(item.Lot))
                                {
                                    firstLineDocument.Lot = item.Lot;
                                }
                                if (!firstLineDocument.Expiration.HasValue)
                                {
                                    if (item.Expiration.HasValue)
                                    {
                                        firstLineDocument.Expiration = item.Expiration;
                                    }
                                }
                            }
                        }
                    }
                }

                base.Dispatcher.Invoke(() => 
                {
                    // Only the load mode appends the imported rows to the model. In check mode the
                    // lines stay as they were, with any lot or expiry filled in.
                    if (!_checkPackingSlip)
                    {
                        _currModel.DocLinesModel = _currModel.DocLinesModel.Concat(items).ToList();
                    }

                    _dtgLine.ItemsSource = _currModel.DocLinesModel;
                    _currModel.DataChanged();
                    updateHeader();
                });
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                // The flag tells the completion handler that the work failed, since it shows only
                // a generic failure.
                _bufferLoadFailed = true;
                e.Cancel = true;
            }

        }

        private bool _bufferLoadFailed;

        /// <summary>
        /// Key made of the line type's integer value and the item ID, for example item 42 gives
        /// "type|42"; a null item ID leaves the part after the bar empty.
        /// </summary>
        private static string checkQuantityKey(DocumentLineType docLineType, long? itemId) => $"{(int)docLineType}|{itemId}";

        private void progressBarRole_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            try
            {
                // A failed worker shows only the failure popup and skips the reports and the
                // buffer delete.
                if (_bufferLoadFailed)
                {
                    new PopUp(TypePopUp.Error, _Labels.OperationFailed, this, TextBlockDictionary.Normal).ShowEx();
                    return;
                }

                // In load mode the errors can be saved as a text file, one barcode and description
                // per line.
                if (_errors.Any() && !_checkPackingSlip)
                {
                    new PopUp(TypePopUp.Warning, _Labels.OperationCompletedWithErrors, this, TextBlockDictionary.Normal).ShowEx();

                    PopUp popUp = new PopUp(TypePopUp.YesNo, _Labels.DoYouWantSaveErrors, this, TextBlockDictionary.Normal);
                    popUp.ShowEx();

                    if (popUp.DialogResult.GetValueOrDefault())
                    {
                        using (System.Windows.Forms.SaveFileDialog saveFileDialog1 = new System.Windows.Forms.SaveFileDialog())
                        {
                            saveFileDialog1.Filter = "Text (*.txt)|*.txt; |All files (*.*)|*.*";
                            saveFileDialog1.RestoreDirectory = false;
                            saveFileDialog1.FileName = "Errors";

                            if (saveFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                            {
                                File.WriteAllLines(saveFileDialog1.FileName, _errors);
                            }
                        }
                        new PopUp(TypePopUp.Info, _Labels.OperationDone, this, TextBlockDictionary.Normal).ShowEx();
                    }
                }
                else
                {
                    new PopUp(TypePopUp.Info, _Labels.OperationDone, this, TextBlockDictionary.Normal).ShowEx();
                }
                //-----------------------------------

                if (_checkPackingSlip)
                {
                    MessageDictonaryManager mgr = MessageDictonaryManager.Instance();
                    List<CheckDifferencesReportModel> differences = new List<CheckDifferencesReportModel>();

                    foreach (DocumentLinesModel documentLinesModel in _newDocLineModels)
                    {
                        // Only types and items whose remaining quantity is not zero are
                        // differences; each shows the read and document quantities from the two
                        // dictionaries.
                        if (documentLinesModel.Quantity != 0)
                        {
                            string key = checkQuantityKey(documentLinesModel.DocLineType, documentLinesModel.ItemId);
                            double quantityRead = _checkQuantityRead.ContainsKey(key) ? _checkQuantityRead[key] : 0;
                            double quantityDocument = _checkQuantityDocument.ContainsKey(key) ? _checkQuantityDocument[key] : 0;
                            differences.Add(new CheckDifferencesReportModel(mgr, documentLinesModel, quantityRead, quantityDocument));
                        }
                    }
                    // Barcodes that matched no item are added after the quantity differences.
                    differences.AddRange(_checkNotFound);
                    if (differences.Any())
                    {
                        new PopUp(TypePopUp.Warning, _Labels.DifferenceWereFound, this, TextBlockDictionary.Normal).ShowEx();
                        // The report is labelled with the supplier name, or the combo text when no
                        // supplier object is selected, together with the slip code and date and
                        // the import's document number.
                        CheckDifferencesReportModel.ShowReport(
                            _Labels.CheckPackingSlipDifferences,
                            (_cmbSupplier.SelectedItem as SupplierModel)?.Society ?? _cmbSupplier.Text,
                            _txtSuppPackingSlipCode.Text,
                            _dtpDate.SelectedDate,
                            _importDocumentModel?.DocumentNumber,
                            differences);
                    }
                    else
                    {
                        new PopUp(TypePopUp.Info, _Labels.DifferenceWereNotFound, this, TextBlockDictionary.Normal).ShowEx();
                    }
                }

                // After any completed import the user can delete its buffer from the service,
                // selected by document number.
                if (_importDocumentModel != null)
                {
                    PopUp popUp = new PopUp(TypePopUp.YesNo, _Labels.DoYouWantDeleteImport, this, TextBlockDictionary.Normal);
                    popUp.ShowEx();

                    if (popUp.DialogResult.GetValueOrDefault())
                    {
                        if (_service.DeleteImportedBuffersFromFilter(new ImportModelFilter(ImportType.SuppPackSlip, false, false) { DocumentCode = _importDocumentModel.DocumentNumber }))
                            new PopUp(TypePopUp.Info, _Labels.OperationDone, this, TextBlockDictionary.Normal).ShowEx();
                        else
                            new PopUp(TypePopUp.Error, _Labels.OperationFailed, this, TextBlockDictionary.Normal).ShowEx();
                    }

                }
            }
            catch (Exception ex)
            {
                new PopUp(TypePopUp.Error, _Labels.OperationFailed, this, TextBlockDictionary.Normal).ShowEx();
                Logger.Error(ex);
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
