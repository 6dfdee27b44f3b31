/*
 * Implements a WPF editor page for a warehouse adjustment document, whose header is bound to one
 * DocumentsModel and whose lines sit in a custom data grid. The constructor draws the header and
 * the line grid, and AfterLoad then fills in server defaults on a background task. Line edits flow
 * through cOnLostFocus or the item search into updateLineFromItem. updateRow then computes each
 * line's totals, and updateHeader folds all grid rows back into the header totals and the model's
 * line list. Save, confirm, delete, export and import from a mobile buffer all act on _currModel,
 * and save replaces it with the server's copy and rebinds the controls to it.
 */
using Client.Modules._Items.Wizard;
using Client.ObjectProviders;
using Client.Services;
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
using Common.Service.ServiceModel;
using Common.Service.ServiceModel.Numerations.Response;
using Common.StringFormat;
using CR_ClientManagerService;
using Microsoft.Reporting.WinForms;
using SolteRel.Utility;
using NerpLabels._Labels;
using ReportManager;
using ReportManager.Enum;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using VisualApplicationFramework;
using VisualApplicationFramework.Controls.CustomControl;
using VisualApplicationFramework.Controls.CustomControl.CustomDateColums;
using VisualApplicationFramework.Controls.Virtualization;
using VisualApplicationFramework.Progress_Bar;
using LanguageResource = NerpLabels._Labels.Labels;

namespace Client.Modules._Documents.Wizard
{
    /// <summary>
    /// Interaction logic for Wizard_WarehouseAdj.xaml
    /// </summary>
    public partial class Wizard_WarehouseAdj : PageAncestralHeaderDetail
    {
        #region Members
        /// <summary>
        /// Service through which the page reads and writes server data: config, numerations, items,
        /// documents and import buffers.
        /// </summary>
        private Service _service;

        private CheckBox _chkConfirmed;
        private CheckBox _chkClose;
        private TextBox _txtWarehouseAdjCode;
        private DatePicker _dtpDate;
        private ComboBox _cmbWarehouse;
        private ComboBox _cmbWarehouseDestination;
        private TextBox _txtTotalRow;
        private TextBox _txtTotal;
        private TextBox _txtInfo;
        private TabItem _tabGeneral;

        private TabItem _tabRows;
        /// <summary>
        /// Lines grid. Its ItemsSource is a separate list from DocLinesModel, and updateHeader and
        /// Validate copy it back into the model.
        /// </summary>
        private DataGridCustom _dtgLine;
        private Button _btnTakeCode;
        private Button _btnConfirm;
        private Button _btnLoadBuffer;

        /// <summary>
        /// The column fields are kept so columnsEnabledChange can lock and unlock cells according
        /// to the selected line's type.
        /// </summary>
        private DataGridTextColumnCustom _colItemCode;
        private DataGridTextColumnCustom _colDescription;
        private DataGridTextColumnCustom _colQuantity;
        private DataGridTextColumnCustom _colUnitPrice;
        private DataGridTextColumnCustom _colInfo;
        private DataGridTextColumnCustom _colExp;
        private DataGridTextColumnCustom _colLot;
        private DataGridCheckBoxColumnCustom _colConfirmed;
        private DataGridCheckBoxColumnCustom _colClosed;

        private DataGridColumnButtonCustom _deleteBtn;
        private DataGridColumnButtonCustom _btnGoItem;

        /// <summary>
        /// Document being edited. Every header binding targets this exact instance, so when save
        /// replaces it with the server's copy the bindings must be added again.
        /// </summary>
        private DocumentsModel _currModel;

        /// <summary>
        /// Line type given to each new grid row. It starts as WarehouseAdjPositive and then follows
        /// the last type picked in the type column.
        /// </summary>
        private DocumentLineType _lastDocLineType;
        /// <summary>
        /// Filled by the background task in AfterLoad. Until then priceGroupId returns 0 and no
        /// default warehouse is known.
        /// </summary>
        private ServerConfigModel _serverConfigModel;
        private CR_ClientManagerService.ClientManagerService _client;
        /// <summary>
        /// Barcode and description of imported records whose item was not found. The import worker
        /// fills it, and the completion handler offers to save it to a text file.
        /// </summary>
        private List<String> _errors;
        /// <summary>
        /// Import document picked in the buffer dialog. Its DocumentNumber selects which buffered
        /// records are loaded, and later which are deleted.
        /// </summary>
        private ImportDocumentModel _importDocumentModel;

        /// <summary>
        /// Progress popup that runs the buffer import worker; the worker polls it for cancellation.
        /// </summary>
        private PopUpProgressBar _progressBarRole;

        #endregion

        #region Propierties
        /// <summary>
        /// Hands the base page the document being edited.
        /// </summary>
        protected override Models CurrentModel
        {
            get { return _currModel; }
        }

        #endregion

        #region Constructor 
        /// <summary>
        /// Fields must be set before DrawingHeader and DrawingDetail run, because both bind
        /// controls to _currModel and read its Confirmed and Closed flags. ClosedConfirm is on only
        /// for unconfirmed documents. Autosave starts only for unconfirmed documents, and whatever
        /// model StartAutosaveAndCheckPending returns replaces the one passed in.
        /// </summary>
        public Wizard_WarehouseAdj(string name, DocumentsModel warehouseAdjModel, String title, System.Drawing.Bitmap logo, CR_ClientManagerService.ClientManagerService client, Service service)
            : base(title, logo, name)
        {
            this.InitializeComponent();
            this._lastDocLineType = DocumentLineType.WarehouseAdjPositive;
            this.ClosedConfirm = !warehouseAdjModel.Confirmed;
            this._currModel = warehouseAdjModel;
            this._client = client;
            this._service = service;

            this.Topmost = false;

            if (!_currModel.Confirmed)
            {
                this._currModel = StartAutosaveAndCheckPending<DocumentsModel>(() => this._currModel);
            }

            this.DrawingHeader();
            this.DrawingDetail();
        }
        #endregion

        #region Methods

        /// <summary>
        /// After the base load the model is marked unchanged, so the page opens with no pending
        /// changes. Server defaults are then fetched on a background task, so the page shows
        /// without waiting for them.
        /// </summary>
        protected override void AfterLoad(object sender, EventArgs e)
        {
            base.AfterLoad(sender, e);

            _txtWarehouseAdjCode.Focus();
            ((Models)this._currModel).IsChanged = false;


            // Runs off the UI thread. It writes _serverConfigModel, which priceGroupId reads
            // later, and fills defaults into the model. The local flag makes DataChanged fire
            // once, and only when a default was actually applied.
            System.Threading.Tasks.Task.Run(() =>
            {
                bool IsChanged = false;

                _serverConfigModel = _service.GetServerConfig(new ServerConfigFilter(false, false));

                // A default warehouse is applied only to a new document (ID 0) that has no
                // warehouse yet; an existing document keeps its own.
                if (_currModel.ID == 0 && this._currModel._warehouseId == 0)
                {
                    if (_serverConfigModel.DefaultWarehouse.HasValue)
                    {
                        this._currModel._warehouseId = _serverConfigModel.DefaultWarehouse.Value;
                        IsChanged = true;
                    }
                }

                // An empty code gets the default numeration for warehouse adjustments. Both the
                // code and the numeration ID are stored, and the code box's key handler checks
                // that ID.
                if (this._currModel.DocumentCode.IsNullOrEmpties())
                {
                    var defNum = this._service.GetDefaultNumerationDefault(NumerationType.WarehouseAdjustments);
                    if (defNum.Result && defNum.NumerationsModel != null)
                    {
                        _currModel.DocumentCode = defNum.NumerationsModel.GetNumerationCode();
                        _currModel.NumerationID = defNum.NumerationsModel.ID;
                        IsChanged = true;
                    }
                }

                if (IsChanged)
                    _currModel.DataChanged();

            });
        }
        /// <summary>
        /// Builds the General tab. Each control is bound to the _currModel instance current at the
        /// time of the call, which is why save repeats these bindings after it replaces the model.
        /// </summary>
        protected override void DrawingHeader()
        {

            _tabGeneral = CiD.AddTabItem(_tabHeader, LanguageResource.General);
            //General
            StackPanel generalPanel = CiD.AddScrollView(CiD.AddDockPanel(_tabGeneral), ScrollViewDictionary.NoBorder).AddStackPanel();
            WrapPanel wrapGeral = generalPanel.AddWrapPanel();
            StackPanel spCode = wrapGeral.AddStackPanel();
            _txtWarehouseAdjCode = spCode.AddTextBox(LanguageResource.DocumentCode, TextBoxDictionary.NULL, LabelDictionary.MINI);
            _txtWarehouseAdjCode.AddBinding("DocumentCode", TextBox.TextProperty, _currModel, BindingMode.TwoWay, null);
            // While the code comes from a numeration, any key in the box first asks whether to
            // drop the numeration. Yes clears NumerationID and lets the key through, so later keys
            // are not asked about. No marks the key handled, so the text stays unchanged.
            _txtWarehouseAdjCode.PreviewKeyDown += delegate (object sender, KeyEventArgs e)
            {
                if (_currModel.NumerationID.HasValue)
                {
                    PopUp popUp = new PopUp(TypePopUp.YESNO, LanguageResource.DoYouWantRemoveNumeration, this);
                    popUp.ShowEx();
                    if (popUp.DialogResult.GetValueOrDefault())
                    {
                        _currModel.NumerationID = null;
                        return;
                    }

                    e.Handled = true;

                }
            };

            _btnTakeCode = spCode.AddButton("", LanguageResource.Prefix_Img, ButtonDictionary.SLEEK_AUTOSIZE_IMAGE, ImageDictionary.NONE);
            _btnTakeCode.Click += new RoutedEventHandler(btnTakeCodeClick);

            //DOCUMENT DATE
            _dtpDate = wrapGeral.AddDatePicker(LanguageResource.Date, LabelDictionary.MINI);
            _dtpDate.AddBinding("Date", DatePicker.SelectedDateProperty, _currModel, BindingMode.TwoWay, null);

            // The combo binds its SelectedValue (the warehouse ID) on lost focus, and the
            // SelectionChanged handler also stores the full WarehouseModel. Clearing the selection
            // leaves the previous Warehouse object in place.
            _cmbWarehouse = wrapGeral.AddVirtualComboBox<WarehouseModel>(LanguageResource.Warehouse, new WarehousesProvider(_service, getFilterWarehouse), 20, "Warehouse", "ID", LabelDictionary.MINI);
            this._cmbWarehouse.AddBinding("_warehouseId", ComboBox.SelectedValueProperty, this._currModel, BindingMode.TwoWay, null, null, UpdateSourceTrigger.LostFocus);
            this._cmbWarehouse.SelectionChanged += (sender, e) =>
            {
                WarehouseModel value = this._cmbWarehouse.SelectedItem as WarehouseModel;
                if (value != null)
                {
                    this._currModel.Warehouse = value;
                }
            };

            // Same pattern for the destination, except that clearing the selection also clears
            // WarehouseDestination. Validate counts a destination only when its ID is above 0, and
            // that decides whether the lines must be transfer lines.
            _cmbWarehouseDestination = wrapGeral.AddVirtualComboBox<WarehouseModel>(LanguageResource.WarehouseDestination, new WarehousesProvider(_service, getFilterWarehouseDestination), 20, "Warehouse", "ID", LabelDictionary.MINI);
            this._cmbWarehouseDestination.AddBinding("_warehouseDestinationId", ComboBox.SelectedValueProperty, this._currModel, BindingMode.TwoWay, null, null, UpdateSourceTrigger.LostFocus);
            this._cmbWarehouseDestination.SelectionChanged += (sender, e) =>
            {
                WarehouseModel value = this._cmbWarehouseDestination.SelectedItem as WarehouseModel;
                if (value != null)
                {
                    this._currModel.WarehouseDestination = value;
                }
                else
                {
                    this._currModel.WarehouseDestination = null;
                }
            };


            wrapGeral = generalPanel.AddWrapPanel();

            _txtInfo = wrapGeral.AddTextBox(LanguageResource.Info, TextBoxDictionary.SUPERBIG_ALFANUMERIC, LabelDictionary.MINI);
            _txtInfo.AddBinding("Info", TextBox.TextProperty, _currModel, BindingMode.TwoWay, null);

            // Both status boxes are disabled, so the page only shows these flags and never sets
            // them.
            _chkConfirmed = wrapGeral.AddCheckBox(LanguageResource.Confirmed, LabelDictionary.MINI, CheckBoxDictionary.NONE);
            _chkConfirmed.IsEnabled = false;
            _chkConfirmed.AddBinding("Confirmed", CheckBox.IsCheckedProperty, _currModel, BindingMode.TwoWay, null);
            _chkClose = wrapGeral.AddCheckBox(LanguageResource.Close, LabelDictionary.MINI, CheckBoxDictionary.NONE);
            _chkClose.IsEnabled = false;
            _chkClose.AddBinding("Closed", CheckBox.IsCheckedProperty, _currModel, BindingMode.TwoWay, null);



            wrapGeral = generalPanel.AddWrapPanel();

            _txtTotalRow = wrapGeral.AddTextBox(LanguageResource.TotalRow, TextBoxDictionary.SUPERBIG_ALFANUMERIC, LabelDictionary.MINI);
            _txtTotalRow.IsReadOnly = true;
            _txtTotalRow.AddBinding("TotalRow", TextBox.TextProperty, _currModel, BindingMode.TwoWay, null);

            _txtTotal = wrapGeral.AddTextBox(LanguageResource.Total, TextBoxDictionary.SUPERBIG_ALFANUMERIC, LabelDictionary.MINI);
            _txtTotal.IsReadOnly = true;
            _txtTotal.AddBinding("Total", TextBox.TextProperty, _currModel, BindingMode.TwoWay, null, Common.StringFormat.LR_StringFormat.Currency);

            // A saved document (ID not 0) that is confirmed or closed gets its code, date and
            // source warehouse locked. The destination combo and the info box are not changed
            // here.
            if (_currModel != null && _currModel.ID != 0)
            {
                if (_currModel.Confirmed || _currModel.Closed)
                {
                    _txtWarehouseAdjCode.IsReadOnly = true;



                    _dtpDate.IsEnabled = false;
                    _cmbWarehouse.IsReadOnly = true;

                    _chkConfirmed.IsEnabled = false;
                    _chkClose.IsEnabled = false;

                    _txtTotalRow.IsReadOnly = true;
                }

            }

            this._currModel.DataChanged();
        }
        /// <summary>
        /// Save, Delete and Confirm have their visibility bound to the model's Confirmed flag
        /// through a converter. Export, Load from imported and Close are always shown. save rebinds
        /// the three bound buttons because the model instance changes.
        /// </summary>
        protected override void CreateButton(WrapPanel wrapPanel)
        {
            this._btnSave = wrapPanel.AddButton(LanguageResource.Save, LanguageResource.Save_Img);
            this._btnSave.Click += new RoutedEventHandler(save_Click);
            this._btnSave.AddBinding("Confirmed", UIElement.VisibilityProperty, this._currModel, BindingMode.OneWay, new BindConvBoolToVisibility(true));

            this._btnDelete = wrapPanel.AddButton(LanguageResource.Delete, LanguageResource.Delete_Img);
            this._btnDelete.Click += new RoutedEventHandler(delete_Click);
            this._btnDelete.AddBinding("Confirmed", UIElement.VisibilityProperty, this._currModel, BindingMode.OneWay, new BindConvBoolToVisibility(true));

            this._btnReport = wrapPanel.AddButton(LanguageResource.Export, LanguageResource.Export_Img);
            this._btnReport.Click += new RoutedEventHandler(export_Click);

            this._btnConfirm = wrapPanel.AddButton(LanguageResource.Confirm, LanguageResource.Confirm_Img);
            this._btnConfirm.Click += new RoutedEventHandler(btnConferm_Click);
            this._btnConfirm.AddBinding("Confirmed", UIElement.VisibilityProperty, this._currModel, BindingMode.OneWay, new BindConvBoolToVisibility(true));

            _btnLoadBuffer = wrapPanel.AddButton(LanguageResource.LoadFromImported, LanguageResource.LoadDocLine_Img);
            _btnLoadBuffer.Click += btnLoadFromBuffer_Click;

            this._btnClose = wrapPanel.AddButton(LanguageResource.Close, LanguageResource.Close_Img);
            this._btnClose.Click += new RoutedEventHandler(_btnClose_Click);
        }

        /// <summary>
        /// Builds the lines grid and its columns, and wires the grid events that keep lines and
        /// header totals in step. It loads a copy of the model's lines as the items source.
        /// </summary>
        protected override void DrawingDetail()
        {
            this._tabRows = CiD.AddTabItem(_tabDetail, LanguageResource.Line);

            //Line
            this._dtgLine = _tabRows.AddDataGrid(DataGridDictionary.GENERIC_AUTO_GENERATE_COLUMNS);

            #region DataGridTypeLine
            // The type column offers only the line types that EnumHelper allows for this
            // document's type.
            var enumSource = CiD.GetSourceEnum<Common.Enum.DocumentLineType>(EnumHelper.GetDocLineTypeFromDocType(_currModel.DocumentType));
            DataGridComboBoxColumnCustom colCmb = new DataGridComboBoxColumnCustom("DocLineType",
                LanguageResource.Type,
                enumSource,
                "Display",
                "Value",
                new DataGridLength(90, DataGridLengthUnitType.Pixel), false
                , new BindConvKeyValueCmb(typeof(DocumentLineType)), BindingMode.TwoWay, 0
                , UpdateSourceTrigger.PropertyChanged, this._dtgLine
                , (FilterComboBoxValueFunction)delegate (StandardHelper.Enum.FilterValueListType t, int[] s)
                {
                    // Filter for the type column: it compares each line's type, as an int, against
                    // the chosen values.
                    return new Func<Object, bool>(delegate (object f)
                    {
                        return FilterHelper.FilterCust(((DocumentLinesModel)f).DocLineType.ToInt(), t, s);
                    });
                });
            colCmb.Order = 10;
            this._dtgLine.Columns.Add(colCmb);

            // On a type change the current row takes the picked value, or Comment when the
            // selection is emptied. The type is remembered for new rows, and the column locks are
            // recomputed for it.
            colCmb.OnSelectValueChanged += delegate (object sender, SelectionChangedEventArgs e)
            {
                var model = (_dtgLine.CurrentItem as DocumentLinesModel);
                if (model != null)
                {
                    if (e.AddedItems.Count > 0)
                    {
                        model.DocLineType = (DocumentLineType)(e.AddedItems[0] as KeyValue).Value;
                    }
                    else
                    {
                        model.DocLineType = DocumentLineType.Comment;
                    }
                    _lastDocLineType = model.DocLineType;
                    this.columnsEnabledChange();
                }
            };

            #endregion

            #region ItemCode
            // The item code column carries a context menu for item search. On lost focus,
            // cOnLostFocus resolves the typed code or barcode.
            this._colItemCode = new DataGridTextColumnCustom("ItemCode"
                 , LanguageResource.ItemCode
                 , new DataGridLength(2, DataGridLengthUnitType.Star)
                     , ""
                     , false
                     , BindingMode.TwoWay
                     , UpdateSourceTrigger.PropertyChanged
                     , 0
                     , null
                     , builderContextMenuItemRef
                     , 0
                     , this._dtgLine
                     , (StandardHelper.Enum.FilterStringType t, string s) => { return ((object f) => FilterHelper.FilterCust(((DocumentLinesModel)f).ItemCode, t, s)); }
                     , null, null, null);


            this._colItemCode.OnLostFocus += cOnLostFocus;
            this._colItemCode.Order = 20;
            this._dtgLine.Columns.Add(_colItemCode);
            #endregion

            #region Description
            this._colDescription = new DataGridTextColumnCustom("Description"
                 , LanguageResource.Description
                 , new DataGridLength(4, DataGridLengthUnitType.Star)
                  , this._dtgLine
                  , (StandardHelper.Enum.FilterStringType t, string s) => { return ((object f) => FilterHelper.FilterCust(((DocumentLinesModel)f).Description, t, s)); }
                     , ""
                     , true
                     , BindingMode.TwoWay
                     , UpdateSourceTrigger.PropertyChanged
                     , 0
                     , null,
                     null,
                     0);

            this._colDescription.Order = 25;

            this._dtgLine.Columns.Add(_colDescription);
            #endregion

            #region Quantity
            // Quantity and unit price commit on lost focus and then call colUpdateRow, so
            // rounding, range limits and totals are applied as soon as the cell is left.
            this._colQuantity = new DataGridTextColumnCustom("Quantity"
                 , LanguageResource.Quantity
                 , new DataGridLength(1, DataGridLengthUnitType.Star)
                     , ""
                     , false
                     , BindingMode.TwoWay
                     , UpdateSourceTrigger.LostFocus
                     , 0
                     , new BindConvTextToDouble(Common.StringFormat.LR_StringFormat.Numeric_0_00)
                     , null
                     , 0
                     , this._dtgLine, null, (StandardHelper.Enum.FilterNumericType t, string s) => { return ((object f) => FilterHelper.FilterCust(((DocumentLinesModel)f).Quantity, t, s)); }
                     , null, null);

            this._colQuantity.OnLostFocus += colUpdateRow;
            this._colQuantity.Order = 30;
            this._dtgLine.Columns.Add(_colQuantity);
            #endregion

            #region UnitPrice
            this._colUnitPrice = new DataGridTextColumnCustom("UnitPrice"
                 , LanguageResource.UnitValue
                 , new DataGridLength(2, DataGridLengthUnitType.Star)
                  , this._dtgLine
                  , (StandardHelper.Enum.FilterNumericType t, string s) => { return ((object f) => FilterHelper.FilterCust(((DocumentLinesModel)f).UnitPrice, t, s)); }
                 , Common.StringFormat.LR_StringFormat.CurrencyDateGridColumn
                     , false
                     , BindingMode.TwoWay
                     , UpdateSourceTrigger.LostFocus
                     , 0
                     , new BindConvTextToDoubleEval(), null
                     , 0);
            this._colUnitPrice.OnLostFocus += colUpdateRow;
            this._dtgLine.Columns.Add(_colUnitPrice);
            #endregion

            #region Exp
            // Expiration accepts text in either of two date formats through its converter, and its
            // filter works on a from/to date range.
            this._colExp = new DataGridTextColumnCustom("Expiration"
                 , LanguageResource.Expiration
                 , new DataGridLength(2, DataGridLengthUnitType.Star)
                     , ""
                     , false
                     , BindingMode.TwoWay
                     , UpdateSourceTrigger.LostFocus
                     , 0
                     , new BindConvTextToDatetime(Common.StringFormat.LR_StringFormat.YearMonthDay, Common.StringFormat.LR_StringFormat.Year2MonthDay)
                     , null
                     , 0
                     , this._dtgLine
                             , null
                             , null
                             , (StandardHelper.Enum.FilterDateTimeType t, DateTime? from, DateTime? to) => { return ((object f) => FilterHelper.FilterCust(((DocumentLinesModel)f).Expiration, t, from, to)); });
            this._dtgLine.Columns.Add(_colExp);
            #endregion

            #region Lot
            this._colLot = new DataGridTextColumnCustom("Lot"
                 , LanguageResource.Lot
                 , new DataGridLength(2, DataGridLengthUnitType.Star)
                  , this._dtgLine
                  , (StandardHelper.Enum.FilterStringType t, string s) => { return ((object f) => FilterHelper.FilterCust(((DocumentLinesModel)f).Lot, t, s)); }
                 , ""
                     , false
                     , BindingMode.TwoWay
                     , UpdateSourceTrigger.PropertyChanged
                     , 0
                     , null,
                     null,
                     0);
            this._dtgLine.Columns.Add(_colLot);
            #endregion

            #region Info
            this._colInfo = new DataGridTextColumnCustom("Info"
                 , LanguageResource.Info
                 , new DataGridLength(2, DataGridLengthUnitType.Star)
                  , this._dtgLine
                  , (StandardHelper.Enum.FilterStringType t, string s) => { return ((object f) => FilterHelper.FilterCust(((DocumentLinesModel)f).Info, t, s)); }
                 , ""
                     , false
                     , BindingMode.TwoWay
                     , UpdateSourceTrigger.PropertyChanged
                     , 0
                     , null,
                     null,
                     0);
            this._dtgLine.Columns.Add(_colInfo);
            #endregion

            #region Confirmed
            this._colConfirmed = new DataGridCheckBoxColumnCustom(
                   "Confirmed"
                 , LanguageResource.Confirmed
                 , new DataGridLength(1, DataGridLengthUnitType.Star)
                  , this._dtgLine
                  , (bool t) => { return ((object f) => FilterHelper.FilterCust(((DocumentLinesModel)f).Confirmed, t)); }
                     , true
                     , false, this._dtgLine);

            this._dtgLine.Columns.Add(this._colConfirmed);
            #endregion

            #region Closed
            this._colClosed = new DataGridCheckBoxColumnCustom("Closed"
                    , LanguageResource.Closed
                    , new DataGridLength(1, DataGridLengthUnitType.Star)
                  , this._dtgLine
                  , (bool t) => { return ((object f) => FilterHelper.FilterCust(((DocumentLinesModel)f).Closed, t)); }, true
                     , false, this._dtgLine);

            this._dtgLine.Columns.Add(_colClosed);
            #endregion

            #region Button GO
            // Opens the item editor for the row's item, or a blank item editor on the new-item
            // row; see _btnGoItem_OnClick.
            this._btnGoItem = new DataGridColumnButtonCustom(
                    LanguageResource.Zoom_Img
                , new DataGridLength(50, DataGridLengthUnitType.Pixel)
             , ButtonDictionary.IMAGE, false
             , null);

            this._dtgLine.Columns.Add(_btnGoItem);
            _btnGoItem.OnClick += this._btnGoItem_OnClick;
            #endregion

            #region Delete Column
            this._deleteBtn = new DataGridColumnButtonCustom(
                   LanguageResource.Delete_Img
                , new DataGridLength(50, DataGridLengthUnitType.Pixel)
                , ButtonDictionary.IMAGE, false
                    , null);

            this._dtgLine.Columns.Add(this._deleteBtn);

            // The delete column is hidden for confirmed documents, and its click handler checks
            // Confirmed again as well.
            if (_currModel.Confirmed)
            {
                _deleteBtn.Visibility = Visibility.Hidden;
            }
            else
            {
                _deleteBtn.Visibility = Visibility.Visible;
            }

            // Removes the selected row by replacing the items source with a new list that omits
            // it; the new-item placeholder is never removed. Rows are compared by reference, so
            // only that one row goes. updateHeader then recomputes the totals and copies the
            // shortened list into the model.
            this._deleteBtn.OnClick += delegate (object sender, RoutedEventArgs e)
            {
                if (this._dtgLine.SelectedItem != null && !_currModel.Confirmed && this._dtgLine.SelectedItem != System.Windows.Data.CollectionView.NewItemPlaceholder)
                {
                    this._dtgLine.ItemsSource = this._dtgLine.ItemsSource.Cast<DocumentLinesModel>().Where<DocumentLinesModel>(delegate (DocumentLinesModel t)
                    {
                        return t != (DocumentLinesModel)this._dtgLine.SelectedItem;
                    }).ToList<DocumentLinesModel>();
                    this.updateHeader();
                }
            };
            #endregion

            #region Diserta de Columnas
            // Column locks follow the selected row, since each line type allows different cells to
            // be edited.
            this._dtgLine.SelectedCellsChanged += delegate (object sender, SelectedCellsChangedEventArgs e)
            {
                columnsEnabledChange();
            };
            #endregion

            #region RowEditEnding, KeyDown, InitializingNewItem Events
            // RowEditEnding checks and totals a committed row, KeyDown opens the item search on
            // F1, and InitializingNewItem gives a new row the last used type.
            this._dtgLine.RowEditEnding += dtgLine_RowEditEnding;
            this._dtgLine.KeyDown += dtgLine_KeyDown;
            this._dtgLine.InitializingNewItem += this.dtgLine_InitializingNewItem;
            #endregion


            if (this._currModel != null)
            {

                // The grid gets a new list holding the same line objects. Cell edits therefore
                // show in the model's lines, but added or removed rows reach DocLinesModel only
                // when updateHeader or Validate copies the list back.
                this._dtgLine.ItemsSource = _currModel.DocLinesModel.ToList();
                if (_currModel.Confirmed || _currModel.Closed)
                {
                    this._dtgLine.IsReadOnly = true;
                }

            }

            // For confirmed documents, each row is coloured by line state. An open line gets one
            // brush and a line that is both closed and confirmed gets another. A closed line that
            // is not confirmed keeps the default.
            _dtgLine.LoadingRow += delegate (object sender, DataGridRowEventArgs e)
            {
                if (_currModel.Confirmed)
                {
                    if (e.Row.Item is DocumentLinesModel line)
                    {
                        if (!line.Closed)
                        {
                            e.Row.Background = GlobalProperty.Instance().LineConfirmNotClose;
                        }
                        else if (line.Closed && line.Confirmed)
                        {
                            e.Row.Background = GlobalProperty.Instance().LineConfirmedAndClose;
                        }
                    }
                }
            };
        }
        #region Auxliar Methods
        /// <summary>
        /// Shows a warning for the first problem found and returns false; any exception is logged
        /// and also gives false. Once the header and transfer checks pass, it stamps the user and
        /// time and copies the grid rows into DocLinesModel before checking each line. save and
        /// confirm therefore send what the grid shows.
        /// </summary>
        public bool Validate()
        {
            try
            {
                this._dtgLine.ClearFilter();
                if (_txtWarehouseAdjCode.Text.IsNullOrEmpties())
                {
                    new PopUp(TypePopUp.WARNING, LanguageResource.DocumentCodeNotValid).ShowEx();
                    return false;
                }
                if (!_dtpDate.SelectedDate.HasValue)
                {
                    new PopUp(TypePopUp.WARNING, LanguageResource.DocumentDateNotValid).ShowEx();
                    return false;
                }
                if (_cmbWarehouse.SelectedValue == null || _cmbWarehouse.SelectedValue.ToInt() == 0)
                {
                    new PopUp(TypePopUp.WARNING, LanguageResource.WarehouseNotValid).ShowEx();
                    return false;
                }

                // A destination counts only when its ID is above 0. With one set, it must differ
                // from the source and every line must be a transfer line; with none set, no line
                // may be a transfer line. An empty line list passes both checks, since All is true
                // for no elements. Example: source 3, destination 5, and lines of types transfer
                // and positive give the non-transfer warning.
                if (_cmbWarehouseDestination.SelectedValue != null && _cmbWarehouseDestination.SelectedValue.ToInt() > 0)
                {
                    if (_cmbWarehouseDestination.SelectedValue.ToInt() == _cmbWarehouse.SelectedValue.ToInt())
                    {
                        new PopUp(TypePopUp.WARNING, LanguageResource.WarehouseDestinationEqualsWarehouse).ShowEx();
                        return false;
                    }
                    else if (!_currModel.DocLinesModel.All(a => a.DocLineType == DocumentLineType.TransferAdjPositive))
                    {
                        new PopUp(TypePopUp.WARNING, LanguageResource.FindLineNonTrasfer).ShowEx();
                        return false;
                    }
                }
                else if (!_currModel.DocLinesModel.All(a => a.DocLineType != DocumentLineType.TransferAdjPositive))
                {
                    new PopUp(TypePopUp.WARNING, LanguageResource.FindLineNonTrasfer).ShowEx();
                    return false;
                }

                _currModel.UpdateBy = GlobalProperty.Instance().User;
                _currModel.UpdateDate = DateTime.Now;

                _currModel.DocLinesModel = ((IEnumerable<DocumentLinesModel>)this._dtgLine.ItemsSource).Cast<DocumentLinesModel>().ToList();

                // Adjustment and transfer lines need a quantity above 0 and an item ID other than
                // null or 0. Label lines pass as they are. Any other type, Comment included, fails
                // the whole document.
                foreach (DocumentLinesModel line in _currModel.DocLinesModel)
                {
                    switch (line.DocLineType)
                    {

                        case DocumentLineType.WarehouseAdjNegative:
                        case DocumentLineType.WarehouseAdjPositive:
                        case DocumentLineType.TransferAdjPositive:
                            if (line.Quantity <= 0)
                            {
                                new PopUp(TypePopUp.WARNING, LanguageResource.QuantityNotValid).ShowEx();
                                return false;
                            }

                            if (line.ItemId == null || line.ItemId == 0)
                            {
                                new PopUp(TypePopUp.WARNING, LanguageResource.ItemNotValid).ShowEx();
                                return false;
                            }

                            break;

                        case DocumentLineType.Labels:
                            break;

                        default:
                            new PopUp(TypePopUp.WARNING, LanguageResource.DocLineNotValid).ShowEx();
                            return false;
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                return false;
            }
        }
        /// <summary>
        /// Price group for item lookups: PriceGroupBO when set, else DefaultPriceGroup, else 0. It
        /// is also 0 while the server config has not loaded yet.
        /// </summary>
        private long priceGroupId()
        {
            return (_serverConfigModel?.PriceGroupBO) ?? _serverConfigModel?.DefaultPriceGroup ?? 0;
        }
        #endregion

        #region Filters Actions
        /// <summary>
        /// Builds the lookup filter for the source combo from its typed text. If the provider asks
        /// before the field is assigned, the filter carries no text.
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
        /// Same filter, for the destination combo.
        /// </summary>
        private WarehouseFilter getFilterWarehouseDestination()
        {
            WarehouseFilter filter = new WarehouseFilter(false, false);
            if (_cmbWarehouseDestination != null)
            {
                filter.Warehouse = _cmbWarehouseDestination.Text;
            }

            return filter;
        }
        #endregion

        #region Columns Enabled
        /// <summary>
        /// Sets which cells of the selected row can be edited. A closed document, or a confirmed
        /// one whose Associated flag is true or unset, locks the whole grid. A confirmed document
        /// with Associated false leaves the locks as they were. For an unconfirmed document the
        /// grid is opened and the columns are set by the row's type, and any unlisted type locks
        /// the grid.
        /// </summary>
        private void columnsEnabledChange()
        {
            var line = _dtgLine.SelectedItem as DocumentLinesModel;
            if (line != null)
            {
                if (_currModel.Closed || (_currModel.Confirmed && _currModel.Associated.GetValueOrDefault(true)))
                {
                    _dtgLine.IsReadOnly = true;
                    return;
                }
                if (!_currModel.Confirmed)
                {
                    _dtgLine.IsReadOnly = false;
                    _colItemCode.IsReadOnly = false;
                    switch (line.DocLineType)
                    {
                        // Negative and transfer lines unlock code and quantity and lock lot,
                        // expiry and price. Positive lines unlock all of these. Label lines also
                        // lock quantity and code but unlock the description, which the other types
                        // leave as it was.
                        case DocumentLineType.WarehouseAdjNegative:
                            _colLot.IsReadOnly = true;
                            _colExp.IsReadOnly = true;
                            _colQuantity.IsReadOnly = false;
                            _colUnitPrice.IsReadOnly = true;
                            break;
                        case DocumentLineType.WarehouseAdjPositive:
                            _colLot.IsReadOnly = false;
                            _colExp.IsReadOnly = false;
                            _colQuantity.IsReadOnly = false;
                            _colUnitPrice.IsReadOnly = false;
                            break;


                        case DocumentLineType.TransferAdjPositive:
                            _colLot.IsReadOnly = true;
                            _colExp.IsReadOnly = true;
                            _colQuantity.IsReadOnly = false;
                            _colUnitPrice.IsReadOnly = true;

                            break;



                        case DocumentLineType.Labels:
                            _colLot.IsReadOnly = true;
                            _colExp.IsReadOnly = true;
                            _colQuantity.IsReadOnly = true;
                            _colUnitPrice.IsReadOnly = true;
                            // Item code is read-only for label lines only.
                            _colItemCode.IsReadOnly = true;
                            _colDescription.IsReadOnly = false;
                            break;

                        default:
                            _dtgLine.IsReadOnly = true;
                            break;
                    }
                }
            }
        }
        #endregion

        #region GO
        /// <summary>
        /// With a real line that has an item, it loads the full item and opens it in the item
        /// editor. If the item is saved, it re-reads the item view with the current price group and
        /// refreshes the line's description, ID, code and sell price. VAT and totals are refreshed
        /// only while the document is neither confirmed nor closed. On the new-item row, or a line
        /// without an item, it opens an empty editor and only saves the new item, leaving the line
        /// untouched. With no row selected, nothing happens.
        /// </summary>
        private void _btnGoItem_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this._dtgLine.SelectedItem != null)
                {
                    var item = this._dtgLine.SelectedItem as DocumentLinesModel;
                    if (this._dtgLine.SelectedItem != System.Windows.Data.CollectionView.NewItemPlaceholder && item != null && item.ItemId != null)
                    {
                        ItemModel itm = _service.GetItem((long)item.ItemId, new Common.Model.Filter.ItemsFilter(false, false, true)).ItemModel;
                        if (itm != null)
                        {
                            Wizard_Item wizardItem = new Wizard_Item(itm, itm.ItemCode + " - " + itm.ShortDescription, _client, _service);

                            PageWizard pageItem = new PageWizard(this, wizardItem, LanguageResource.Items, LanguageResource.Items_Img, SolteRel.Utility.UtilityModules.CanSave, false);
                            if (pageItem.ShowDialog().Value)
                            {
                                if (pageItem.TryGetModel<ItemModel>(out itm) && _service.AddOrUpdateItem(itm).Result)
                                {
                                    var itmViewTemp = _service.GetViewItem(itm.ID, "", "", priceGroupId());

                                    if (itmViewTemp != null)
                                    {
                                        item.Description = itmViewTemp.Description;
                                        item.ItemId = itmViewTemp.ID;
                                        item.ItemCode = itmViewTemp.ItemCode;
                                        if (itmViewTemp.Price.HasValue)
                                            item._sellPrice = itmViewTemp.Price.Value;

                                        if (!_currModel.Confirmed && !_currModel.Closed)
                                        {
                                            if (itmViewTemp.VatValue.HasValue)
                                            {
                                                item.VatValue = itmViewTemp.VatValue.Value;
                                            }

                                            updateRow();
                                        }
                                    }


                                    item.DataChanged();
                                }
                                else
                                    new PopUp(TypePopUp.ERROR, LanguageResource.AddOrUpdateError, this, TextBlockDictionary.CENTERED).ShowEx();
                            }


                        }
                    }
                    else
                    {
                        Wizard_Item wizardItem = new Wizard_Item(new ItemModel(), LanguageResource.NewItem, _client, _service);
                        PageWizard pageItem = new PageWizard(this, wizardItem, LanguageResource.Items, LanguageResource.Items_Img, SolteRel.Utility.UtilityModules.CanSave, false);
                        if (pageItem.ShowDialog().Value)
                        {
                            if (pageItem.TryGetModel<ItemModel>(out ItemModel itm))
                            {
                                var addOrUpdateItemResponse = _service.AddOrUpdateItem(itm);
                                if (!addOrUpdateItemResponse.Result)
                                    new PopUp(TypePopUp.ERROR, LanguageResource.AddOrUpdateError, this, TextBlockDictionary.CENTERED).ShowEx();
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



        #endregion

        #region Data Grid Details

        #region Cambio Combo Tipo Línea
        /// <summary>
        /// New rows start with the last type chosen in the type column, which is
        /// WarehouseAdjPositive until one is picked, and the column locks are set for that type.
        /// </summary>
        private void dtgLine_InitializingNewItem(object sender, InitializingNewItemEventArgs e)
        {
            var model = (e.NewItem as DocumentLinesModel);
            if (model != null)
            {
                model.DocLineType = _lastDocLineType;
                this.columnsEnabledChange();
            }
        }
        #endregion

        #region Column Events
        /// <summary>
        /// Resolves the text of the item code cell when it loses focus. For item line types the
        /// code is looked up with the current price group; a barcode starting with "2" is looked up
        /// by its first 7 characters. The line is filled only when GetItemVariants returns true in
        /// its first value, and the chosen variant from it is used. Non-item lines only get their
        /// totals recomputed.
        /// </summary>
        private void cOnLostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                var tbox = (sender as TextBox);
                if (tbox != null && !tbox.Text.IsNullOrEmpties())
                {
                    var barCode = tbox.Text.Trim();
                    var model = (_dtgLine.CurrentItem as DocumentLinesModel);
                    if (model != null)
                    {
                        if (EnumHelper.GetUDocLineTypesAtt(model.DocLineType).IsItemsType)
                        {
                            var item = _service.GetItemPrice(barCode.StartsWith("2") ? barCode.Left(7) : barCode, priceGroupId()).ItemModel;
                            if (item != null)
                            {
                                var viewItem = new ViewItemModel(item, this._currModel._warehouseId);
                                var res = SolteRel.Utility.UtilityModules.GetItemVariants(item, _service, _client);
                                double? quantity = null;
                                // A 13-character barcode starting with "2" carries a value in
                                // characters 8 to 12. That value is read in hundredths and divided
                                // by the item's current price to get the quantity, rounded to 3
                                // places. Example: characters 01250 give 12.50, and at a price of
                                // 5.00 the quantity is 2.5. Any other code leaves quantity null,
                                // and updateLineFromItem then sets it to 0.
                                if (barCode.StartsWith("2") && barCode.Length == 13 && int.TryParse(barCode.Substring(7, 5), out var value))
                                {
                                    quantity = ((double)value / (double)100) / viewItem._currPrice;

                                    quantity = Math.Round(quantity.Value, 3);
                                }

                                if (res.Item1)
                                {
                                    updateLineFromItem(model, new ViewItemModel(item, this._currModel._warehouseId, res.Item2), quantity);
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
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// Copies item data into a line only for item line types; other types are just refreshed.
        /// The unit price comes from the item's average cost, or 0 when it has none. The quantity
        /// becomes the given value, or 0 when none is given, so picking an item through the search
        /// resets it. A null item clears the item fields and leaves the quantity as it was. Totals
        /// are not computed here; updateRow does that.
        /// </summary>
        private void updateLineFromItem(DocumentLinesModel line, ViewItemModel viewItem, double? quantity = null)
        {
            if (EnumHelper.GetUDocLineTypesAtt(line.DocLineType).IsItemsType)
            {
                if (viewItem != null)
                {
                    line.ItemId = viewItem.ID;
                    line.ItemCode = viewItem.ItemCode;
                    line.Description = viewItem.Description;
                    line.UnitPrice = viewItem.AvgCost ?? 0;

                    line.UM = viewItem.UM;
                    line.Variant1 = viewItem.SelectedVariant?.ItemVariantLine1ID;
                    line.Variant2 = viewItem.SelectedVariant?.ItemVariantLine2ID;
                    line.Quantity = quantity ?? 0;
                    line.DataChanged();
                }
                else
                {
                    line.ItemId = null;
                    line.ItemCode = null;
                    line.Description = "";
                    line.UnitPrice = 0;

                    line.UM = null;
                    line.Variant1 = null;
                    line.Variant2 = null;
                }
            }

            line.DataChanged();
        }

        #endregion

        #region DataGrid Events

        /// <summary>
        /// F1 in the grid is marked handled and opens the item search for the selected line.
        /// </summary>
        private void dtgLine_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.Key == Key.F1)
                {
                    e.Handled = true;
                    if (sender is DataGridCustom)
                    {
                        this.searchAndPopulateFromItem();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }
        /// <summary>
        /// For item line types only, opens the single-select item search, prefilled with the line's
        /// current code, the price group and the source warehouse. On OK the chosen item fills the
        /// line, which resets its quantity to 0, and keyboard focus is moved forward out of the
        /// edited cell.
        /// </summary>
        private void searchAndPopulateFromItem()
        {
            var line = this._dtgLine.SelectedItem as DocumentLinesModel;
            if (line != null)
            {
                if (EnumHelper.GetUDocLineTypesAtt(line.DocLineType).IsItemsType)
                {
                    var form = new DiscoveryItem(System.Windows.Controls.SelectionMode.Single, this._client, line.ItemCode, priceGroupId(), _currModel._warehouseId);
                    form.ShowEx();
                    if (form != null)
                    {
                        if (form.DialogResult.GetValueOrDefault())
                        {
                            this.updateLineFromItem(line, form.SelectedItem);

                            TraversalRequest tRequest = new TraversalRequest(FocusNavigationDirection.Next);
                            UIElement keyboardFocus = Keyboard.FocusedElement as UIElement;
                            var itemKeyboardFocus = keyboardFocus;
                            itemKeyboardFocus?.MoveFocus(tRequest);
                            if (keyboardFocus != null)
                                keyboardFocus.MoveFocus(tRequest);

                            (Keyboard.FocusedElement as UIElement)?.MoveFocus(tRequest);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Shared lost-focus handler for the quantity and unit price cells.
        /// </summary>
        private void colUpdateRow(object sender, RoutedEventArgs e)
        {
            updateRow();
        }
        /// <summary>
        /// Recomputes the selected row when it is a document line; errors are logged, not shown.
        /// </summary>
        private void updateRow()
        {
            try
            {
                var line = (this._dtgLine.SelectedItem as DocumentLinesModel);
                if (line != null)
                {
                    updateRow(line);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// Normalises one line and sets its totals. When the unit is not a balance weight, the
        /// quantity is rounded to a whole number with Math.Round's default banker's rounding: 2.6
        /// becomes 3, 2.5 becomes 2 and 3.5 becomes 4. A quantity or unit price below 0 or above
        /// 100000 is reset to 0. A line with no unit throws on UM.Value, and that is only logged.
        /// </summary>
        private void updateRow(DocumentLinesModel line)
        {
            try
            {
                if (!EnumHelper.GetUMsAttribute(line.UM.Value).IsBalanceWeight)
                {
                    line.Quantity = Math.Round(line.Quantity, 0);
                }

                if (line.Quantity < 0 || line.Quantity > 100000)
                {
                    line.Quantity = 0;
                }

                if (line.UnitPrice < 0 || line.UnitPrice > 100000)
                {
                    line.UnitPrice = 0;
                }

                // Cost and both line totals are quantity times unit price. Example: 4 units at 2.50
                // give 10.00 for each.
                line.TotalCost = line.Quantity * line.UnitPrice;
                line.TotalLineVat = line.Quantity * line.UnitPrice;
                line.TotalLineNoVat = line.Quantity * line.UnitPrice;

                // Positive and label lines keep positive totals. Transfer lines have no case and
                // there is no default, so they keep positive totals too.
                switch (line.DocLineType)
                {


                    // Negative adjustments get negative line totals; each run starts again from
                    // quantity and unit price, so the sign stays the same.
                    case DocumentLineType.WarehouseAdjNegative:
                        line.TotalLineNoVat = -line.TotalLineNoVat;
                        line.TotalLineVat = -line.TotalLineVat;
                        break;


                    case DocumentLineType.WarehouseAdjPositive:
                        break;

                    case DocumentLineType.Labels:
                        break;





                }
                line.DataChanged();
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }


        /// <summary>
        /// Rebuilds the header from all grid rows except label lines. Total is the sum of
        /// TotalLineVat, so negative lines reduce it. TotalRow counts the lines. TotalItems adds 1
        /// for each line in a weight unit and the quantity as an int otherwise. Example: 3 pieces
        /// at 10.00 plus 1.25 kg at 8.00 give TotalRow 2, TotalItems 4 and Total 40.00. It then
        /// copies the grid rows into DocLinesModel.
        /// </summary>
        private void updateHeader()
        {
            double sum = 0;
            int total = 0;
            int totalItems = 0;
            foreach (var item in this._dtgLine.ItemsSource)
            {
                var line = item as DocumentLinesModel;
                if (line != null && line.DocLineType != DocumentLineType.Labels)
                {
                    sum += line.TotalLineVat;
                    total++;
                    totalItems += EnumHelper.GetUMsAttribute(line.UM.GetValueOrDefault()).IsWeight ? 1 : line.Quantity.ToInt();
                }
            }

            this._currModel.TotalItems = totalItems;
            this._currModel.TotalRow = total;
            this._currModel.Total = sum;
            this._currModel.DocLinesModel = ((IEnumerable<DocumentLinesModel>)this._dtgLine.ItemsSource).Cast<DocumentLinesModel>().ToList();

            _currModel.DataChanged();


        }
        #endregion

        #region RowEditEnding
        /// <summary>
        /// On commit, a row is kept only if it is a label line or has an item and a quantity above
        /// 0; otherwise the edit is cancelled and the row stays in edit mode. For item line types,
        /// a second row with the same item asks whether to keep it. Accepted rows get their totals
        /// from updateRow. The header is recomputed on every edit end that is not cancelled,
        /// including Cancel actions.
        /// </summary>
        private void dtgLine_RowEditEnding(object sender, DataGridRowEditEndingEventArgs e)
        {
            if (e.EditAction == DataGridEditAction.Commit)
            {
                var item = e.Row.Item;

                var line = item as DocumentLinesModel;
                if (line != null)
                {
                    if ((line.DocLineType == DocumentLineType.Labels || (line.ItemId.HasValue && line.ItemId != 0 && line.Quantity > 0)))
                    {
                        // The count includes the row itself, so more than 1 means another row
                        // holds the same ItemId. Example: item 42 on row 1 and again on row 3
                        // gives 2.
                        int found = ((IEnumerable<DocumentLinesModel>)this._dtgLine.ItemsSource).Cast<DocumentLinesModel>().Count((DocumentLinesModel c) => c != null && c.ItemId != 0 && c.ItemId == line.ItemId);



                        if (EnumHelper.GetUDocLineTypesAtt(line.DocLineType).IsItemsType && found > 1)
                        {
                            PopUp popUp = new PopUp(TypePopUp.YESNO, LanguageResource.ItemAlreadyInsert, null, TextBlockDictionary.CENTERED);
                            popUp.ShowEx();
                            // Only an explicit No cancels; closing the prompt without an answer
                            // keeps the duplicate.
                            if (popUp.DialogResult == false)
                            {
                                e.Cancel = true;
                                return;
                            }
                        }

                        this.updateRow();
                    }
                    else
                    {
                        e.Cancel = true;
                        return;
                    }
                }
            }
            this.updateHeader();
        }
        #endregion
        #endregion

        #region Events

        #region Generate Letter
        /// <summary>
        /// Lets the user pick an open warehouse adjustment numeration and draws the next code from
        /// it, storing both the code and the numeration ID. It does nothing for a confirmed
        /// document. A cancelled or empty choice returns quietly, and a failed server call shows a
        /// read error.
        /// </summary>
        private void btnTakeCodeClick(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!_currModel.Confirmed)
                {
                    GetNumerationsResponse
                        resnr = _service.GetItemPrefix(new NumerationsFilter(NumerationType.WarehouseAdjustments, "", "", null, false, false) { Closed = false });

                    if (resnr.Result)
                    {
                        PopUp popUp = new PopUp(TypePopUp.INPUTCOMBOBOX, LanguageResource.ChooseNumeration);
                        ComboBox cmb = popUp.ControlWrapPanel.AddStackPanel().AddComboBox(LanguageResource.Numerations, LabelDictionary.MINI);
                        cmb.AddSource(resnr.NumerationsModels, "ID", "PrefixSuffix");

                        popUp.ShowEx();
                        if (popUp.DialogResult != true || cmb.SelectedValue == null || cmb.SelectedItem == null)
                            return;

                        // The combo source is the numerations list, so SelectedItem is the chosen
                        // NumerationsModel.
                        TakeNumerationResponse resNr = _service.TakeNewItemCode(cmb.SelectedItem as NumerationsModel);
                        if (resNr.Result)
                        {
                            _currModel.DocumentCode = resNr.NumerationsModel.GetNumerationCode();
                            _currModel.NumerationID = resNr.NumerationsModel.ID;
                            _currModel.DataChanged();
                        }
                        else
                        {
                            new PopUp(TypePopUp.ERROR, LanguageResource.GetInfoError).ShowEx();
                        }
                    }
                    else
                    {
                        new PopUp(TypePopUp.ERROR, LanguageResource.GetInfoError).ShowEx();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }

        }
        #endregion

        #region Save
        /// <summary>
        /// Validates and sends the document. Returns false on a validation failure, a server
        /// refusal or an exception, and true otherwise. When the document is both confirmed and
        /// closed, nothing is sent and true is returned. A server message code other than 0 is
        /// turned into the shown error text.
        /// </summary>
        private bool save()
        {
            try
            {
                if (!_currModel.Confirmed || !_currModel.Closed)
                {
                    if (this.Validate())
                    {
                        GlobalStaticMethods.MouseStateWait();
                        var response = this._service.AddOrUpdateDocument(this._currModel);
                        GlobalStaticMethods.MouseStateArrow();

                        if (response?.Result != true)
                        {
                            if (response.MessageCode != 0)
                            {
                                MessageDictonaryManager manager = MessageDictonaryManager.Instance();
                                new PopUp(TypePopUp.ERROR, manager.GetMessage(response.MessageCode, response.MessageParams)).ShowEx();
                            }
                            else
                                new PopUp(TypePopUp.ERROR, LanguageResource.AddOrUpdateError).ShowEx();
                            return false;
                        }

                        // The server's copy replaces the edited instance. The grid and every
                        // binding made in DrawingHeader and CreateButton must then point at it, or
                        // edits would go to the old object.
                        _currModel = response.DocumentsModel;

                        this._dtgLine.ItemsSource = _currModel.DocLinesModel.ToList();

                        // Header controls are bound again to the server's copy.
                        _txtWarehouseAdjCode.AddBinding("DocumentCode", TextBox.TextProperty, _currModel, BindingMode.TwoWay, null);
                        _dtpDate.AddBinding("Date", DatePicker.SelectedDateProperty, _currModel, BindingMode.TwoWay, null);
                        this._cmbWarehouse.AddBinding("_warehouseId", ComboBox.SelectedValueProperty, this._currModel, BindingMode.TwoWay, null, null, UpdateSourceTrigger.LostFocus);
                        this._cmbWarehouseDestination.AddBinding("_warehouseDestinationId", ComboBox.SelectedValueProperty, this._currModel, BindingMode.TwoWay, null, null, UpdateSourceTrigger.LostFocus);
                        _txtInfo.AddBinding("Info", TextBox.TextProperty, _currModel, BindingMode.TwoWay, null);
                        _chkConfirmed.AddBinding("Confirmed", CheckBox.IsCheckedProperty, _currModel, BindingMode.TwoWay, null);
                        _chkClose.AddBinding("Closed", CheckBox.IsCheckedProperty, _currModel, BindingMode.TwoWay, null);
                        _txtTotalRow.AddBinding("TotalRow", TextBox.TextProperty, _currModel, BindingMode.TwoWay, null);
                        _txtTotal.AddBinding("Total", TextBox.TextProperty, _currModel, BindingMode.TwoWay, null, Common.StringFormat.LR_StringFormat.Currency);
                        this._btnSave.AddBinding("Confirmed", UIElement.VisibilityProperty, this._currModel, BindingMode.OneWay, new BindConvBoolToVisibility(true));
                        this._btnDelete.AddBinding("Confirmed", UIElement.VisibilityProperty, this._currModel, BindingMode.OneWay, new BindConvBoolToVisibility(true));
                        this._btnConfirm.AddBinding("Confirmed", UIElement.VisibilityProperty, this._currModel, BindingMode.OneWay, new BindConvBoolToVisibility(true));

                        _currModel.DataChanged();
                        // The change flags on the header and on each line are cleared, so Close
                        // can leave without asking to save.
                        _currModel.IsChanged = false;


                        _currModel.DocLinesModel.ToList().ForEach(f => f.IsChanged = false);


                        // The saved document no longer needs its pending autosave.
                        ClearAutosave();
                    }
                    else
                    {
                        new PopUp(TypePopUp.WARNING, LanguageResource.ErrorValidation, null, TextBlockDictionary.CENTERED).ShowEx();
                        return false;
                    }


                    // The success message shows only after a completed save; each failure has
                    // returned above.
                    new PopUp(TypePopUp.INFORMATION, LanguageResource.SaveDone, null, TextBlockDictionary.CENTERED).ShowEx();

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





        #endregion

        #region Exportar El documento
        /// <summary>
        /// Builds report data from the model's lines, not the grid, and opens the report window.
        /// When every line is a transfer line, the transfer layout is used with the source and
        /// destination names; otherwise the adjustment layout is used with only the source. With no
        /// lines, All is true, so the transfer branch is taken.
        /// </summary>
        private void export_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ReportsLayout reporLayout = ReportsLayout.JalbetecWorkSwapEntries;
                List<ReportDataSource> reportDataSourceList = new List<ReportDataSource>();

                List<ReportManager.ReportModel.ReportModel.DocumentsReportModel> documentsReportModel = new List<ReportManager.ReportModel.ReportModel.DocumentsReportModel>();
                List<ReportManager.ReportModel.ReportModel.DocumentLinesReportModel> documentLinesReportModel = new List<ReportManager.ReportModel.ReportModel.DocumentLinesReportModel>();

                documentsReportModel.Add(new ReportManager.ReportModel.ReportModel.DocumentsReportModel(_currModel));

                foreach (var item in _currModel.DocLinesModel)
                {
                    documentLinesReportModel.Add(new ReportManager.ReportModel.ReportModel.DocumentLinesReportModel(item, reporLayout));
                }

                if (documentsReportModel == null || documentsReportModel.Count == 0)
                    return;

                List<ReportParameter> reportParameter = new List<ReportParameter>();
                if (_currModel.DocLinesModel.All(a => a.DocLineType == DocumentLineType.TransferAdjPositive))
                {
                    reporLayout = ReportsLayout.WarehouseTransAdj;
                    reportParameter.Add(new ReportParameter("Header", LanguageResource.WarehouseTransAdj));
                    reportParameter.Add(new ReportParameter("Warehouse", _currModel.Warehouse.Warehouse));
                    reportParameter.Add(new ReportParameter("Destination", _currModel.WarehouseDestination.Warehouse));
                }
                else
                {
                    reportParameter.Add(new ReportParameter("Header", LanguageResource.WarehouseAdj));
                    reportParameter.Add(new ReportParameter("Warehouse", _currModel.Warehouse.Warehouse));
                }


                reportDataSourceList.Add(new ReportDataSource(Datasets.ReportsDataDocumentsReportModel.ToString(), documentsReportModel));
                reportDataSourceList.Add(new ReportDataSource(Datasets.ReportsDataDocumentLinesReportModel.ToString(), documentLinesReportModel));




                ReportManager.ReportForm form = new ReportManager.ReportForm(reporLayout, reportParameter, reportDataSourceList.ToArray());
                form.Show();
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }
        #endregion

        #region Eliminar el Documento

        /// <summary>
        /// Confirmed or closed documents are refused first, then the user is asked. Only an
        /// explicit No stops the delete, so a prompt closed without an answer goes on. A document
        /// never saved (ID 0) is not sent to the server, and the page just closes. A server failure
        /// keeps the page open.
        /// </summary>
        private void delete_Click(object sender, RoutedEventArgs e)
        {
            if (_currModel.Confirmed || _currModel.Closed)
            {
                PopUp popUp = new PopUp(TypePopUp.WARNING, LanguageResource.DocumentConfirmedOrCloseYet);
                popUp.ShowEx();
                return;
            }

            PopUp popUpq = new PopUp(TypePopUp.YESNO, LanguageResource.ConfirmDeleteDoc, this);
            popUpq.ShowEx();
            if (popUpq.DialogResult == false)
                return;

            if (this._currModel.ID != 0 && !_service.DeleteDocuments(new long[] { this._currModel.ID }).Result)
            {
                new PopUp(TypePopUp.ERROR, LanguageResource.DeleteError).ShowEx();
                return;
            }

            this.Close();
        }
        #endregion

        #region Save o Modificar
        private void save_Click(object sender, RoutedEventArgs e)
        {
            save();
        }
        #endregion

        #region Confirm the Document
        /// <summary>
        /// Asks, then validates and sends the model as it stands to ConfirmDoc. Only an explicit No
        /// at the prompt stops it. A failed confirm keeps the page open. A successful confirm
        /// closes the page, and so does a document that is already both confirmed and closed.
        /// </summary>
        private void btnConferm_Click(object sender, RoutedEventArgs e)
        {
            PopUp popUp = new PopUp(TypePopUp.YESNO, LanguageResource.WantConfirmDocument, null, TextBlockDictionary.CENTERED);
            popUp.ShowEx();
            if (popUp.DialogResult == false)
                return;

            if (!_currModel.Confirmed || !_currModel.Closed)
            {
                if (this.Validate())
                {
                    if (!_service.ConfirmDoc(this._currModel).Result)
                    {
                        new PopUp(TypePopUp.ERROR, LanguageResource.ConfirmError).ShowEx();
                        return;
                    }
                    else
                        new PopUp(TypePopUp.INFORMATION, LanguageResource.ConfirmDone).ShowEx();
                }
                else
                {
                    new PopUp(TypePopUp.WARNING, LanguageResource.ErrorValidation, null, TextBlockDictionary.CENTERED).ShowEx();
                    return;
                }
            }
            this.Close();
        }
        #endregion

        #region Close
        /// <summary>
        /// For an unconfirmed document with header or line changes, asks to save first. Yes, or
        /// closing the prompt without an answer, runs save, and the page stays open if save fails.
        /// No closes without saving. Confirmed documents close at once.
        /// </summary>
        private void _btnClose_Click(object sender, RoutedEventArgs e)
        {
            if (!_currModel.Confirmed)
            {
                if (_currModel.IsChanged || _currModel.DocLinesModel.Any(w => w.IsChanged))
                {
                    PopUp popUp = new PopUp(TypePopUp.YESNO, LanguageResource.SavingBeforeClose, null, TextBlockDictionary.CENTERED);
                    popUp.ShowEx();
                    if ((popUp.DialogResult ?? true) && !save())
                    {
                        return;
                    }
                }
            }

            this.Close();
        }
        #endregion

        #region ContextMenu Events

        /// <summary>
        /// Context menu for the item code column, with one entry that opens the same item search as
        /// F1.
        /// </summary>
        private IEnumerable<MenuItem> builderContextMenuItemRef()
        {

            List<MenuItem> res = new List<MenuItem>();

            MenuItem searchItem = new MenuItem();

            searchItem.Header = LanguageResource.DiscoveryItems;
            searchItem.Click += delegate (object sender, RoutedEventArgs e)
            {
                this.searchAndPopulateFromItem();

            };


            res.Add(searchItem);


            return res;
        }

        #endregion

        #region Button LoadBuffers
        /// <summary>
        /// Picks one imported mobile document and loads its buffered records in a progress worker.
        /// The work and completion handlers are attached before StartWorker is called. Closing the
        /// picker without a choice shows the failure message.
        /// </summary>
        private void btnLoadFromBuffer_Click(object sender, RoutedEventArgs e)
        {
            DiscoveryImportMobile form = new DiscoveryImportMobile(System.Windows.Controls.SelectionMode.Single, this._client, Common.Enum.ImportType.ImportedWizarWarehouseAdj);
            form.ShowEx();
            if (form.SelectedItem != null)
            {
                _importDocumentModel = form.SelectedItem;
                _progressBarRole = new PopUpProgressBar(LanguageResource.LoadFromImported, LanguageResource.LoadDocLine_Img.ToBitmap());
                _progressBarRole.DoWork += progressBarDoWorkFromBuffer;
                _progressBarRole.RunWorkerCompleted += progressBarRole_RunWorkerCompleted;
                _progressBarRole.StartWorker(null);
            }
            else
            {
                new PopUp(TypePopUp.ERROR, LanguageResource.OperationFailed, null, TextBlockDictionary.CENTERED).ShowEx();
            }
        }
        /// <summary>
        /// Runs as the progress worker. It reads the buffered records for the chosen document
        /// number and turns each ImportDocumentModel into a line. The failure flag and the error
        /// list are reset at the start, so an earlier run does not affect this run's completion
        /// handler.
        /// </summary>
        private void progressBarDoWorkFromBuffer(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            try
            {
                _bufferLoadFailed = false;
                Common.Model.Imports.ImportModel[] resp = _service.GetImportedBuffers(new ImportModelFilter(Common.Enum.ImportType.ImportedWizarWarehouseAdj, false, true) { DocumentCode = _importDocumentModel.DocumentNumber });
                if (resp.Length == 0)
                    new PopUp(TypePopUp.WARNING, LanguageResource.OperationFailed, this, TextBlockDictionary.CENTERED).ShowEx();
                // Each record moves the bar by an equal share: 4 records give 25 each, and with no
                // records the share is 100.
                double percent = resp.Length == 0 ? 100 : (100d / resp.Length);


                MessageDictonaryManager manager = MessageDictonaryManager.Instance();
                List<DocumentLinesModel> docLines = new List<DocumentLinesModel>();
                _errors = new List<string>();
                foreach (var model in resp)
                {

                    if (model is Common.Model.Imports.ImportDocumentModel importDocumentModel)
                    {
                        if (!_progressBarRole.CancellationPending)
                        {
                            var itemText = importDocumentModel.Barcode + " - " + importDocumentModel.Description;

                            var item = new Common.Model.DocumentLinesModel();
                            // A positive quantity makes a positive adjustment, and zero or less a
                            // negative one. The line stores the absolute quantity, so the sign is
                            // carried by the type. Example: -3 becomes a negative line of 3, and
                            // updateRow then makes its totals negative.
                            bool isEntry = importDocumentModel.Quantity > 0;
                            item.DocLineType = isEntry ? DocumentLineType.WarehouseAdjPositive : DocumentLineType.WarehouseAdjNegative;

                            item.Lot = importDocumentModel.Lot;
                            item.Expiration = importDocumentModel.Expiration;
                            // Items are found by barcode with the current price group. A barcode
                            // with no item is recorded in _errors and produces no line.
                            var itm = _service.GetViewItem(null, null, importDocumentModel.Barcode, priceGroupId());
                            if (itm != null)
                            {
                                updateLineFromItem(item, itm, Math.Abs(importDocumentModel.Quantity));
                                updateRow(item);
                                docLines.Add(item);
                            }
                            else
                            {
                                _errors.Add(itemText);
                            }

                            _progressBarRole.Inc(percent, itemText);
                        }
                        else
                        {
                            // After cancellation the loop still walks the remaining records but
                            // builds none of them. The lines made so far are still appended below.
                            e.Cancel = true;
                        }
                    }
                }

                // Grid and model are changed only on the UI thread, through Dispatcher.Invoke.
                // Imported lines are appended to the model's list, the grid shows that list, and
                // updateHeader recomputes the totals.
                Dispatcher.Invoke(new Action(() =>
                {
                    _currModel.DocLinesModel = _currModel.DocLinesModel.Concat(docLines).ToList();
                    this._dtgLine.ItemsSource = _currModel.DocLinesModel;
                    _currModel.DataChanged();
                    this.updateHeader();
                }));
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                _bufferLoadFailed = true;
                e.Cancel = true;
            }

        }

        /// <summary>
        /// Set by the worker when it throws, and read by the completion handler to show a failure
        /// and skip the rest.
        /// </summary>
        private bool _bufferLoadFailed;

        /// <summary>
        /// Runs after the worker ends. On failure it shows an error and returns before anything
        /// else. Otherwise it reports the result, offers to save the not-found list to a text file,
        /// and then offers to delete the imported records for the same document number.
        /// </summary>
        private void progressBarRole_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            try
            {
                if (_bufferLoadFailed)
                {
                    new PopUp(TypePopUp.ERROR, LanguageResource.OperationFailed, this).ShowEx();
                    return;
                }

                if (_errors.Any())
                {
                    new PopUp(TypePopUp.WARNING, LanguageResource.OperationCompletedWithErrors, this).ShowEx();
                    PopUp popUp = new PopUp(TypePopUp.YESNO, LanguageResource.DoYouWantSaveErrors, this);
                    popUp.ShowEx();
                    if (popUp.DialogResult.GetValueOrDefault())
                    {
                        using (System.Windows.Forms.SaveFileDialog saveFile = new System.Windows.Forms.SaveFileDialog())
                        {
                            saveFile.Filter = "Text (*.txt)|*.txt; |All files (*.*)|*.*";
                            saveFile.RestoreDirectory = false;
                            saveFile.FileName = "Errors";

                            if (saveFile.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                            {
                                // Writes one not-found record per line, each as barcode, dash and
                                // description.
                                System.IO.File.WriteAllLines(saveFile.FileName, this._errors);
                            }
                        }

                        new PopUp(TypePopUp.INFORMATION, LanguageResource.OperationDone, this).ShowEx();
                    }


                }
                else
                {
                    new PopUp(TypePopUp.INFORMATION, LanguageResource.OperationDone, this).ShowEx();
                }

                if (_importDocumentModel != null)
                {
                    PopUp popUp = new PopUp(TypePopUp.YESNO, LanguageResource.DoYouWantDeleteImport, this);
                    popUp.ShowEx();
                    if (popUp.DialogResult.GetValueOrDefault())
                    {
                        if (_service.DeleteImportedBuffersFromFilter(new ImportModelFilter(Common.Enum.ImportType.ImportedWizarWarehouseAdj, false, false) { DocumentCode = _importDocumentModel.DocumentNumber }))
                        {
                            new PopUp(TypePopUp.INFORMATION, LanguageResource.OperationDone, this).ShowEx();
                        }
                        else
                        {
                            new PopUp(TypePopUp.ERROR, LanguageResource.OperationFailed, this).ShowEx();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                new PopUp(TypePopUp.ERROR, LanguageResource.OperationFailed, this).ShowEx();
                Logger.Error(ex);
            }

        }

        #endregion
        #endregion
        #endregion

        #region Events OnCallDestroy and OnCallFinalize
        protected override void OnDispose()
        { }
        protected override void OnFinalize()
        { }
        #endregion
    }
}
