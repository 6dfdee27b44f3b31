/*
 * Edits one inventory document: a header bound to a DocumentsModel and a grid of
 * DocumentLinesModel rows, each row an item with a quantity and a unit cost. Rows are added by
 * typing an item code or barcode, by item search (F1 or the context menu), or in bulk from a CSV
 * file, an Xlsm workbook, a .cis file, a device export file or a server import buffer. The bulk
 * paths run in a PopUpProgressBar worker, and a completion handler then rebinds the grid and
 * refreshes totals. updateRow keeps each line total at Quantity × UnitPrice, and updateHeader sums
 * the grid's list into the header and copies it back into the model. save validates, sends the
 * model to the service, replaces _currModel with the returned copy and reattaches every header
 * binding to it; Confirm goes through ConfirmDoc and closes the page.
 */
using Client.Modules._Items.Wizard;
using Client.Services;
using ClientModule.CS_ObjectProviders.Discovery;
using Common;
using Common.BindingConverter;
using Common.Enum;
using Common.Helper;
using Common.Helper.Extention;
using Common.Model;
using Common.Model.Filter;
using Common.MessageDictionary;
using Common.Service.ServiceHelper;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Common.GlobalProperties;
using Common.StringFormat;
using SolteRel.Utility;
using Client.ObjectProviders;
using VisualApplicationFramework;
using VisualApplicationFramework.Progress_Bar;
using Common.Model.Imports;
using Common.Service.ServiceModel.Documents;
using Microsoft.Reporting.WinForms;
using System.Windows.Data;
using System.Collections;
using ReportManager.Enum;
using ReportManager.ReportModel.ReportModel;
using Common.Model.View;
using VisualApplicationFramework.Controls.CustomControl.CustomDateColums;
using VisualApplicationFramework.Controls.CustomControl;
using NPOI.XSSF.UserModel;
using NPOI.Util;
using NPOI.SS.UserModel;
using System.Windows.Controls.Primitives;

namespace Client.Modules._Documents.Wizard
{
    /// <summary>
    /// Interaction logic for Wizard_Inventory.xaml
    /// </summary>
    public partial class Wizard_Inventory : PageAncestralHeaderDetail
    {
        #region Private Property

        /// <summary>
        /// Lines rejected by the CSV, Xlsm and device imports; each of those workers resets it, and
        /// the shared completion handler reads it to choose between the error popup and the success
        /// popup.
        /// </summary>
        int _errorCount = 0;
        /// <summary>
        /// Lines added by the CSV, Xlsm and device imports; shown in the ImportDone message when no
        /// line failed.
        /// </summary>
        int _lineImported = 0;
        /// <summary>
        /// Rejected lines from the same imports: the raw text for CSV and device rows, a
        /// barcode_qty_code_id string for Xlsm rows; the completion handler offers to write them to
        /// a file.
        /// </summary>
        List<string> _errorLine;
        readonly Services.Service _service;
        /// <summary>
        /// The document being edited and the source of every header binding. save() replaces it
        /// with the service's returned copy, which is why save() reattaches each binding to the new
        /// instance.
        /// </summary>
        DocumentsModel _currModel;
        /// <summary>
        /// Passed on to the item wizard, the discovery dialogs and the variant lookup in
        /// colOnLostFocus.
        /// </summary>
        readonly CR_ClientManagerService.ClientManagerService _client;
        /// <summary>
        /// Path chosen by the last import dialog. The CSV import may join several paths with '|',
        /// so the import worker reads the extension of the first segment only.
        /// </summary>
        string _importFilePath;

        #region Control private

        /// <summary>
        /// Header and grid controls, created in DrawingHeader, DrawingDetail and CreateButton
        /// rather than in XAML, and kept in fields so later handlers can read, lock or rebind them.
        /// </summary>
        CheckBox _chkPartialInventory;
        CheckBox _chkConfirmed;
        CheckBox _chkClose;
        private Button _btnTakeCode;

        /// <summary>
        /// Its ItemsSource is usually a separate List built with ToList, so rows added or removed
        /// in the grid reach _currModel.DocLinesModel only when updateHeader or Validate copy the
        /// list back.
        /// </summary>
        DataGridCustom _dtgLine;
        TextBox _txtInventoryCode;
        DatePicker _dtpDate;
        ComboBox _cmbWarehouse;
        TextBox _txtTotalItem;
        TextBox _txtTotalRow;
        TextBox _txtTotalValue;
        TextBox _txtInfo;
        TabItem _tabGeneral;
        TabItem _tabRows;

        Button _btnImportFile;
        Button _btnLoadFromDevice;
        Button _btnLoadBuffer;
        Button _btnConfirm;
        DataGridTextColumnCustom _colItemCode;
        DataGridTextColumnCustom _colDescription;
        DataGridTextColumnCustom _colQuantity;
        DataGridTextColumnCustom _colDiff;
        DataGridTextColumnCustom _colDiffV;
        DataGridTextColumnCustom _colUnitPrice;
        DataGridTextColumnCustom _colTotCost;
        DataGridCheckBoxColumnCustom _colConfirmed;
        DataGridCheckBoxColumnCustom _colClosed;
        DataGridColumnButtonCustom _deleteBtn;
        DataGridColumnButtonCustom _btnGoItem;

        /// <summary>
        /// Progress dialog of the import currently running; each import creates a new one, and the
        /// workers poll its CancellationPending between rows.
        /// </summary>
        private PopUpProgressBar _progressBarRole;


        /// <summary>
        /// Re-entry guard for the warehouse SelectionChanged handler: restoring the old selection
        /// raises the event again, and the flag makes that nested call skip the check.
        /// </summary>
        bool _handleSelection;
        #endregion
        /// <summary>
        /// Filled by the background task in AfterLoad; only DefaultWarehouse is read from it here.
        /// </summary>
        ServerConfigModel _serverConfigModel;

        /// <summary>
        /// Descriptions of buffer rows whose barcode matched no item, written by
        /// progressBarDoWorkFromBuffer and read by its completion handler.
        /// </summary>
        List<string> _errors;
        /// <summary>
        /// Buffer chosen in btnLoadFromBuffer_Click; its DocumentNumber filters both the load and
        /// the optional deletion afterwards.
        /// </summary>
        ImportDocumentModel _importDocumentModel;

        /// <summary>
        /// Pairs parsed from a .cis file; the key is used as an item code and the value as a
        /// quantity.
        /// </summary>
        List<KeyValuePair<string, double>> _cisRows;
        /// <summary>
        /// Rows of the .cis file that ReadCisInventory rejected; counted in the summary and
        /// included in the error file.
        /// </summary>
        List<string> _cisInvalidRows;
        /// <summary>
        /// "code;quantity" entries for .cis rows whose code matched no item.
        /// </summary>
        List<string> _cisNotFound;
        /// <summary>
        /// Warehouse captured when the .cis import starts, so cost lookups in the completion
        /// handler use that warehouse even if the combo box changes meanwhile.
        /// </summary>
        long _cisWarehouseId;

        #endregion
        
        #region Public Property

        /// <summary>
        /// Returns the current value of _currModel, so after save() it gives the service's copy,
        /// not the instance passed to the constructor.
        /// </summary>
        protected override Models CurrentModel
        {
            get
            {
                return _currModel;
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Builds the page around the given document. An unconfirmed document goes through
        /// StartAutosaveAndCheckPending, and the instance it returns becomes the edited model; the
        /// lambda reads the field, so it sees any later replacement by save(). Header and detail
        /// are drawn last, because their bindings capture whichever instance _currModel holds at
        /// that moment.
        /// </summary>
        public Wizard_Inventory(string name, DocumentsModel inventoryModel, string title, System.Drawing.Bitmap logo, CR_ClientManagerService.ClientManagerService client, Services.Service service) : base(title, logo, name)
        {
            InitializeComponent();
            // ClosedConfirm is the inverse of the document's Confirmed flag.
            ClosedConfirm = !inventoryModel.Confirmed;
            this._currModel = inventoryModel;
            this._client = client;
            this._service = service;
            Topmost = false;
            _handleSelection = true;

            // Confirmed documents skip the autosave step and keep the instance that was passed in.
            if (!_currModel.Confirmed)
            {
                _currModel = StartAutosaveAndCheckPending<DocumentsModel>(() => _currModel);
            }

            DrawingHeader();
            DrawingDetail();
        }


        #endregion

        #region Ancestor Method

        /// <summary>
        /// Runs after the page has loaded: puts focus on the code box, clears the change flag, then
        /// fills defaults for a new document in the background.
        /// </summary>
        protected override void AfterLoad(object sender, EventArgs e)
        {
            base.AfterLoad(sender, e);
            _txtInventoryCode.Focus();
            // Cleared after the initial bindings have run, so btnClose_Click asks about saving
            // only for edits made from here on.
            _currModel.IsChanged = false;
            // The service calls run off the UI thread; the model is changed on that thread, and a
            // single DataChanged call at the end publishes the changes.
            Task.Run(() =>
            {

                bool changed = false;
                _serverConfigModel = _service.GetServerConfig(new ServerConfigFilter(false, false));
                // Only a new document (ID 0) that has no warehouse yet takes the server default;
                // for example, DefaultWarehouse 3 sets _warehouseId to 3.
                if (_currModel.ID == 0 && _currModel._warehouseId == 0)
                {
                    if (_serverConfigModel.DefaultWarehouse.HasValue)
                    {
                        _currModel._warehouseId = _serverConfigModel.DefaultWarehouse.Value;
                        changed = true;
                    }
                }

                // A code is pulled from the default inventory numeration only while DocumentCode
                // is empty; NumerationID records which numeration produced it.
                if (_currModel.DocumentCode.IsNullOrEmpties())
                {
                    var numResponse = _service.GetDefaultNumerationDefault(NumerationType.Inventary);
                    if (numResponse.Result && numResponse.NumerationsModel != null)
                    {
                        _currModel.DocumentCode = numResponse.NumerationsModel.GetNumerationCode();
                        _currModel.NumerationID = numResponse.NumerationsModel.ID;
                        changed = true;
                    }
                }

                if (changed)
                {
                    _currModel.DataChanged();
                }

            });
        }

        protected override void DrawingHeader()
        {
            
            #region TAB GENERAL

            // General tab: code, date and warehouse on the first row, info and flags on the
            // second, read-only totals on the third.
            _tabGeneral = _tabHeader.AddTabItem(CynerenLabels._Labels.Labels.General, TabItemDictionary.HeaderSingleColumnLight);


            StackPanel generalStackPanel = _tabGeneral.AddDockPanel().AddScrollView().AddStackPanel(StackPanelDictionary.Header);
            var line1 = generalStackPanel.AddWrapPanel();

            #region Row 1

            var col1 = line1.AddStackPanel(StackPanelDictionary.ControlTpWrapPanelWithPreviousNext);

            _txtInventoryCode = col1.AddTextBox(CynerenLabels._Labels.Labels.DocumentCode, TextBoxDictionary.H2ReadOnly, LabelDictionary.ControlNumbering);
            _txtInventoryCode.AddBinding("DocumentCode", TextBox.TextProperty, _currModel);
            // While the code comes from a numeration, the first key pressed in the box asks
            // whether to drop the link. Yes clears NumerationID, so later keys pass without a
            // prompt; No marks the key handled, so the text stays as it is.
            _txtInventoryCode.PreviewKeyDown += delegate (object sender, KeyEventArgs e)
            {
                if (_currModel.NumerationID != null)
                {
                    PopUp pop = new PopUp(TypePopUp.YesOrNo, CynerenLabels._Labels.Labels.DoYouWantRemoveNumeration, this);

                    pop.ShowEx();
                    if (pop.DialogResult.GetValueOrDefault())
                    {
                        _currModel.NumerationID = null;
                    }
                    else
                        e.Handled = true;
                    return;
                }
            };


            // Picks a numeration and takes a fresh code from it; see btnTakeCodeClick.
            _btnTakeCode = col1.AddButton("", CynerenLabels._Labels.Labels.Prefix_Img, ButtonDictionary.NumberingDef, ImageDictionary.H3OnButton);
            _btnTakeCode.Click += btnTakeCodeClick;

            // Data
            _dtpDate = line1.AddDatePicker(CynerenLabels._Labels.Labels.Date, LabelDictionary.ControlNumbering);
            _dtpDate.AddBinding("Date", DatePicker.SelectedDateProperty, _currModel);

            //Warehouse
            _cmbWarehouse = line1.AddVirtualComboBox(CynerenLabels._Labels.Labels.Warehouse, new WarehousesProvider(_service, getFilterWarehouse), 20, nameof(WarehouseModel.Warehouse), nameof(WarehouseModel.ID), style: LabelDictionary.ControlNumbering);
            // The warehouse id is written to the model when the combo box loses focus, not at each
            // selection change.
            _cmbWarehouse.AddBinding(nameof(DocumentsModel._warehouseId), Selector.SelectedValueProperty, _currModel, BindingMode.TwoWay, null, null, UpdateSourceTrigger.LostFocus);
            // Once the grid lists more than one entry, a change of warehouse is undone by setting
            // SelectedValue back to the removed item's ID. That assignment raises this handler
            // again; with _handleSelection false the nested call only resets the flag. Otherwise
            // the selected WarehouseModel is copied into the model.
            _cmbWarehouse.SelectionChanged += (sender, e) =>
            {
                if (_handleSelection)
                {
                    _handleSelection = false;

                    if (_dtgLine != null && _dtgLine.Items.Count > 1 && e.RemovedItems.Count > 0)
                    {
                        (sender as System.Windows.Controls.ComboBox).SelectedValue = ((e.RemovedItems[0] as WarehouseModel)).ID;
                        return;
                    }
                    else if (_cmbWarehouse.SelectedItem is WarehouseModel warehouse)
                    {
                        // update model for convinience.
                        _currModel.Warehouse = warehouse;
                    }
                }
                // Reached on every call that does not return early, so the guard is armed again
                // for the next user selection.
                _handleSelection = true;

            };


            #endregion

            line1 = generalStackPanel.AddWrapPanel();

            #region Row 2

            _txtInfo = line1.AddTextBox(CynerenLabels._Labels.Labels.Info, TextBoxDictionary.H10, LabelDictionary.ControlNumbering);
            _txtInfo.AddBinding(nameof(_currModel.Info), TextBox.TextProperty, _currModel);
            _chkPartialInventory = line1.AddCheckBox(CynerenLabels._Labels.Labels.PartialInventory, LabelDictionary.ControlNumbering);
            // The user can't cycle the box to the indeterminate state, but a null PartialInventory
            // in the model still shows as unset, and btnConfermClick refuses to confirm in that
            // case.
            _chkPartialInventory.IsThreeState = false;
            _chkPartialInventory.AddBinding(nameof(_currModel.PartialInventory), ToggleButton.IsCheckedProperty, _currModel);

            
            _chkConfirmed = line1.AddCheckBox(CynerenLabels._Labels.Labels.Confirmed, LabelDictionary.ControlNumbering);
            // Confirmed and Closed are display-only here; they change through ConfirmDoc or the
            // model returned by save().
            _chkConfirmed.IsEnabled = false;
            _chkConfirmed.AddBinding(nameof(_currModel.Confirmed), ToggleButton.IsCheckedProperty, _currModel);

            _chkClose = line1.AddCheckBox(CynerenLabels._Labels.Labels.Close, LabelDictionary.ControlNumbering);
            _chkClose.IsEnabled = false;
            _chkClose.AddBinding(nameof(_currModel.Closed), ToggleButton.IsCheckedProperty, _currModel);
            #endregion

            line1 = generalStackPanel.AddWrapPanel();

            #region Row 3

            // Totali
            _txtTotalItem = line1.AddTextBox(CynerenLabels._Labels.Labels.TotalItem, TextBoxDictionary.H10, LabelDictionary.ControlNumbering);
            // Totals are filled by updateHeader from the grid rows and are never typed in.
            _txtTotalItem.IsReadOnly = true;
            _txtTotalItem.AddBinding(nameof(_currModel.TotalItems), TextBox.TextProperty, _currModel);

            _txtTotalRow = line1.AddTextBox(CynerenLabels._Labels.Labels.TotalRow, TextBoxDictionary.H10, LabelDictionary.ControlNumbering);
            _txtTotalRow.IsReadOnly = true;
            _txtTotalRow.AddBinding(nameof(_currModel.TotalRow), TextBox.TextProperty, _currModel);

            _txtTotalValue = line1.AddTextBox(CynerenLabels._Labels.Labels.TotalValue, TextBoxDictionary.H10, LabelDictionary.ControlNumbering);
            _txtTotalValue.IsReadOnly = true;
            // Total is shown with the Currency format; the binding is TwoWay, but the box is
            // read-only.
            _txtTotalValue.AddBinding(nameof(_currModel.Total), TextBox.TextProperty, _currModel, BindingMode.TwoWay, null, LR_StringFormat.Currency);

            // For a saved document the warehouse selection is set explicitly, and a confirmed or
            // closed document gets its header fields locked.
            if (_currModel != null && _currModel.ID != 0)
            {
                _cmbWarehouse.SelectedValue = _currModel.Warehouse.ID;
                if (_currModel.Confirmed || _currModel.Closed)
                {
                    _txtInventoryCode.IsReadOnly = true;
                    _dtpDate.IsEnabled = false;
                    _cmbWarehouse.IsReadOnly = true;
                    _chkConfirmed.IsEnabled = false;
                    _chkClose.IsEnabled = false;
                    _txtTotalItem.IsReadOnly = true;
                    _txtTotalRow.IsReadOnly = true;
                    _txtTotalValue.IsReadOnly = true;
                }
            }

            #endregion
            // Raised once, after all header bindings exist, so every control reads the current
            // model values.
            _currModel.DataChanged();
            #endregion
        }

        /// <summary>
        /// Rows tab: builds the grid columns, the row buttons and the handlers that keep line and
        /// header totals up to date.
        /// </summary>
        protected override void DrawingDetail()
        {
            #region TAB RIGHE

            _tabRows = _tabDetail.AddTabItem(CynerenLabels._Labels.Labels.Line, TabItemDictionary.DetailStandard);

            _dtgLine = _tabRows.AddDataGrid(DataGridDictionary.DetailStandard);

            // Item code is the only editable text column besides quantity and price; its context
            // menu offers the item search, and leaving the cell looks the typed text up
            // (colOnLostFocus).
            _colItemCode = new DataGridTextColumnCustom(nameof(DocumentLinesModel.ItemCode), CynerenLabels._Labels.Labels.ItemCode, new DataGridLength(2, DataGridLengthUnitType.Star), _dtgLine, filterFunction: (t, s) => (object f) => Common.Helper.FilterHelper.FilterCust((f as DocumentLinesModel).ItemCode, t, s),
                                          isReadOnly: false, colBindMode: BindingMode.TwoWay, updateSourceTrigger: UpdateSourceTrigger.PropertyChanged, builderContextMenu: builderContextMenuItemRef);
            _colItemCode.Order = 10;
            _colItemCode.OnLostFocus += colOnLostFocus;
            _dtgLine.Columns.Add(_colItemCode);

            _colDescription = new DataGridTextColumnCustom(nameof(DocumentLinesModel.Description), CynerenLabels._Labels.Labels.Description, new DataGridLength(5, DataGridLengthUnitType.Star), _dtgLine, filterFunction: (t, s) => (object f) => Common.Helper.FilterHelper.FilterCust((f as DocumentLinesModel).Description, t, s),
                                          isReadOnly: true, colBindMode: BindingMode.TwoWay, updateSourceTrigger: UpdateSourceTrigger.PropertyChanged);
            _dtgLine.Columns.Add(_colDescription);

            // Quantity is pushed to the line on LostFocus through a Numeric_0_00 converter; the
            // same event runs updateRow, which rounds and clamps it.
            _colQuantity = new DataGridTextColumnCustom(nameof(DocumentLinesModel.Quantity), CynerenLabels._Labels.Labels.Quantity, new DataGridLength(1, DataGridLengthUnitType.Star), _dtgLine, filterNumericFunc: (t, s) => (object f) => Common.Helper.FilterHelper.FilterCust((f as DocumentLinesModel).Quantity, t, s),
                                          isReadOnly: false, colBindMode: BindingMode.TwoWay, updateSourceTrigger: UpdateSourceTrigger.LostFocus, stringConv: new BindConvTextToDouble(LR_StringFormat.Numeric_0_00));
            _colQuantity.Order = 20;
            _colQuantity.OnLostFocus += onTextChanged;
            _dtgLine.Columns.Add(_colQuantity);

            // Difference is read-only and is created without the grid or a filter, unlike most of
            // the other columns.
            _colDiff = new DataGridTextColumnCustom(nameof(DocumentLinesModel.InventaryDifference), CynerenLabels._Labels.Labels.Difference, new DataGridLength(1, DataGridLengthUnitType.Star),
                                          isReadOnly: true, colBindMode: BindingMode.TwoWay, updateSourceTrigger: UpdateSourceTrigger.PropertyChanged, stringConv: new BindConvTextToDouble(LR_StringFormat.Numeric_0_00));
            _colDiff.Order = 25;
            _dtgLine.Columns.Add(_colDiff);

            // Unit price is parsed by BindConvTextToDoubleEval and pushed on LostFocus; updateRow
            // then clamps it and recomputes the line totals.
            _colUnitPrice = new DataGridTextColumnCustom(nameof(DocumentLinesModel.UnitPrice), CynerenLabels._Labels.Labels.UnitValue, new DataGridLength(2, DataGridLengthUnitType.Star), _dtgLine, filterNumericFunc: (t, s) => (object f) => Common.Helper.FilterHelper.FilterCust((f as DocumentLinesModel).UnitPrice, t, s),
                                          stringFormat: LR_StringFormat.CurrencyDateGridColumn, colBindMode: BindingMode.TwoWay, updateSourceTrigger: UpdateSourceTrigger.LostFocus, stringConv: new BindConvTextToDoubleEval());
            _colUnitPrice.Order = 30;
            _colUnitPrice.OnLostFocus += Col_OnLostFocus;
            _dtgLine.Columns.Add(_colUnitPrice);

            // Shows TotalLineVat under the total value label; in this page it is set to Quantity ×
            // UnitPrice wherever it is computed.
            _colTotCost = new DataGridTextColumnCustom(nameof(DocumentLinesModel.TotalLineVat), CynerenLabels._Labels.Labels.TotalValue, new DataGridLength(2, DataGridLengthUnitType.Star), _dtgLine, filterNumericFunc: (t, s) => (object f) => Common.Helper.FilterHelper.FilterCust((f as DocumentLinesModel).TotalLineVat, t, s),
                                          stringFormat: LR_StringFormat.CurrencyDateGridColumn, isReadOnly: true, colBindMode: BindingMode.TwoWay, updateSourceTrigger: UpdateSourceTrigger.LostFocus);
            _dtgLine.Columns.Add(_colTotCost);

            _colDiffV = new DataGridTextColumnCustom(nameof(DocumentLinesModel.InventaryDifferenceValue), CynerenLabels._Labels.Labels.DifferenceValue, new DataGridLength(1, DataGridLengthUnitType.Star), _dtgLine, filterNumericFunc: (t, s) => (object f) => Common.Helper.FilterHelper.FilterCust((f as DocumentLinesModel).InventaryDifferenceValue, t, s),
                                          isReadOnly: true, colBindMode: BindingMode.TwoWay, updateSourceTrigger: UpdateSourceTrigger.PropertyChanged, stringConv: new BindConvTextToDouble(LR_StringFormat.CurrencyToString));
            _colDiffV.Order = 35;
            _dtgLine.Columns.Add(_colDiffV);
            _colConfirmed = new DataGridCheckBoxColumnCustom(nameof(DocumentLinesModel.Confirmed), CynerenLabels._Labels.Labels.Confirmed, new DataGridLength(1, DataGridLengthUnitType.Star), _dtgLine, filterBool: t => (object f) => Common.Helper.FilterHelper.FilterCust((f as DocumentLinesModel).Confirmed, t),
                                          isReadOnly: true, gridView: _dtgLine);
            _dtgLine.Columns.Add(_colConfirmed);

            _colClosed = new DataGridCheckBoxColumnCustom(nameof(DocumentLinesModel.Closed), CynerenLabels._Labels.Labels.Closed, new DataGridLength(1, DataGridLengthUnitType.Star), _dtgLine, filterBool: t => (object f) => Common.Helper.FilterHelper.FilterCust((f as DocumentLinesModel).Closed, t),
                                          isReadOnly: true, gridView: _dtgLine);
            _dtgLine.Columns.Add(_colClosed);

            // Opens the selected line's item in the item wizard; on the new-row placeholder it
            // creates a new item instead.
            _btnGoItem = new DataGridColumnButtonCustom(CynerenLabels._Labels.Labels.Zoom_Img, new DataGridLength(50, DataGridLengthUnitType.Pixel), buttonDictionary: ButtonDictionary.Grid);
            _dtgLine.Columns.Add(_btnGoItem);
            _btnGoItem.OnClick += _btnGoItem_OnClick;

            _deleteBtn = new DataGridColumnButtonCustom(CynerenLabels._Labels.Labels.Delete_Img, new DataGridLength(50, DataGridLengthUnitType.Pixel), buttonDictionary: ButtonDictionary.Grid);
            _dtgLine.Columns.Add(_deleteBtn);

            // Row deletion is hidden for confirmed documents; the click handler checks Confirmed
            // again as well.
            if (_currModel.Confirmed)
            {
                _deleteBtn.Visibility = Visibility.Hidden;
            }
            else
            {
                _deleteBtn.Visibility = Visibility.Visible;
            }

            // Rows typed in by the user become DocumentLine rows, the type columnsEnabledChange
            // treats as editable.
            _dtgLine.InitializingNewItem += (object sender, InitializingNewItemEventArgs e) =>
            {
                if (e.NewItem is DocumentLinesModel documentLinesModel)
                {
                    documentLinesModel.DocLineType = DocumentLineType.DocumentLine;
                }
            };
            // Each change of selected cell re-evaluates whether the grid is editable for the
            // selected line.
            _dtgLine.SelectedCellsChanged += (sender, e) => columnsEnabledChange();

            // Deletion builds a new list without the selected row and assigns it as ItemsSource,
            // instead of removing from the bound list; updateHeader then copies that list into the
            // model and refreshes the totals.
            _deleteBtn.OnClick += (object sender, RoutedEventArgs e) =>
            {
                if (_dtgLine.SelectedItem != null && !_currModel.Confirmed && _dtgLine.SelectedItem != CollectionView.NewItemPlaceholder)
                {
                    _dtgLine.ItemsSource = _dtgLine.ItemsSource.Cast<DocumentLinesModel>().Where(t => t != _dtgLine.SelectedItem).ToList();
                    updateHeader();
                }
            };

           
            _dtgLine.RowEditEnding += dtgLineRowEditEnding;

            _dtgLine.KeyDown += dtgLineKeyDown;

            // The grid gets a copy of the model's lines; the list is new, but its elements are the
            // same line objects, so edits to a row reach the model while additions and removals do
            // not until copied back.
            if (_currModel != null)
            {
                _dtgLine.ItemsSource = _currModel.DocLinesModel.ToList();
                if (_currModel.Confirmed || _currModel.Closed)
                {
                    _dtgLine.IsReadOnly = true;
                }
            }
            // Only confirmed documents are coloured: rows not closed get one brush, rows both
            // closed and confirmed another; a closed but unconfirmed row keeps the default
            // background.
            _dtgLine.LoadingRow += delegate (object sender, DataGridRowEventArgs e)
            {
                if (_currModel.Confirmed)
                {
                    if (e.Row.Item is DocumentLinesModel row)
                    {
                        if (row.Closed == false)
                        {
                            e.Row.Background = (System.Windows.Media.Brush)GlobalProperty.Instance().LineConfirmNotClose;
                        }
                        else if (row.Closed && row.Confirmed)
                        {
                            e.Row.Background = (System.Windows.Media.Brush)GlobalProperty.Instance().LineConfirmedAndClose;
                        }
                    }
                }
            };
            #endregion

        }

        /// <summary>
        /// Save, Delete, Confirm and Import bind their Visibility to Confirmed through
        /// BindConvBoolToVisibility(true); Reports, the two load buttons and Close are always
        /// shown.
        /// </summary>
        protected override void CreateButton(WrapPanel wrapPanel)
        {
            _btnSave = wrapPanel.AddButton(CynerenLabels._Labels.Labels.Save, CynerenLabels._Labels.Labels.Save_Img, ButtonDictionary.DefaultMark, ImageDictionary.DefaultMark);
            _btnSave.Click += saveClick;
            _btnSave.AddBinding("Confirmed", UIElement.VisibilityProperty, _currModel, BindingMode.OneWay, new BindConvBoolToVisibility(true));

            _btnDelete = wrapPanel.AddButton(CynerenLabels._Labels.Labels.Delete, CynerenLabels._Labels.Labels.Delete_Img, ButtonDictionary.DefaultMark, ImageDictionary.DefaultMark);
            _btnDelete.Click += deleteClick;
            _btnDelete.AddBinding("Confirmed", UIElement.VisibilityProperty, _currModel, BindingMode.OneWay, new BindConvBoolToVisibility(true));

            _btnReport = wrapPanel.AddButton(CynerenLabels._Labels.Labels.Reports, CynerenLabels._Labels.Labels.Report_Img, ButtonDictionary.DefaultMark, ImageDictionary.DefaultMark);
            _btnReport.Click += reportClick;

            _btnConfirm = wrapPanel.AddButton(CynerenLabels._Labels.Labels.Confirm, CynerenLabels._Labels.Labels.Confirm_Img, ButtonDictionary.DefaultMark, ImageDictionary.DefaultMark);
            _btnConfirm.Click += btnConfermClick;
            _btnConfirm.AddBinding("Confirmed", UIElement.VisibilityProperty, _currModel, BindingMode.OneWay, new BindConvBoolToVisibility(true));

            _btnImportFile = wrapPanel.AddButton(CynerenLabels._Labels.Labels.ImportFromFile, CynerenLabels._Labels.Labels.Import_Img, ButtonDictionary.DefaultMark, ImageDictionary.DefaultMark);
            _btnImportFile.Click += btnImportFileClick;
            _btnImportFile.AddBinding("Confirmed", UIElement.VisibilityProperty, _currModel, BindingMode.OneWay, new BindConvBoolToVisibility(true));

            _btnLoadFromDevice = wrapPanel.AddButton(CynerenLabels._Labels.Labels.LoadFromDevice, CynerenLabels._Labels.Labels.LoadFromDevice_Img, ButtonDictionary.DefaultMark, ImageDictionary.DefaultMark);
            _btnLoadFromDevice.Click += btnLoadFromDevice_Click;

            _btnLoadBuffer = wrapPanel.AddButton(CynerenLabels._Labels.Labels.LoadFromImported, CynerenLabels._Labels.Labels.LoadDocLine_Img, ButtonDictionary.DefaultMark, ImageDictionary.DefaultMark);
            _btnLoadBuffer.Click += btnLoadFromBuffer_Click;

            _btnClose = wrapPanel.AddButton(CynerenLabels._Labels.Labels.Close, CynerenLabels._Labels.Labels.Close_Img, ButtonDictionary.DefaultMark, ImageDictionary.DefaultMark);
            _btnClose.Click += btnClose_Click;
        }

        #endregion

        #region Private Method

        /// <summary>
        /// Checks the header (code, date, warehouse) and then every line, stops at the first
        /// failure with a warning, and returns false on any exception after logging it. Between the
        /// two groups it stamps UpdateBy and UpdateDate and copies the grid's list into the model,
        /// so a failure on a line still leaves those changes on the model.
        /// </summary>
        public bool Validate()
        {
            try
            {
                // The grid's filter is cleared before the checks run.
                _dtgLine.ClearFilter();
                if (_txtInventoryCode.Text.IsNullOrEmpties())
                {

                    new PopUp(TypePopUp.Warning, CynerenLabels._Labels.Labels.DocumentCodeNotValid).ShowEx();
                    return false;
                }

                if (_dtpDate.SelectedDate == null)
                {

                    new PopUp(TypePopUp.Warning, CynerenLabels._Labels.Labels.DocumentDateNotValid).ShowEx();
                    return false;
                }

                // A warehouse must be selected and its value must not convert to 0.
                if (_cmbWarehouse.SelectedValue == null || _cmbWarehouse.SelectedValue.ToInt() == 0)
                {

                    new PopUp(TypePopUp.Warning, CynerenLabels._Labels.Labels.WarehouseNotValid).ShowEx();
                    return false;
                }


                
               _currModel.UpdateBy = Common.GlobalProperties.GlobalProperty.Instance().User;
               _currModel.UpdateDate = DateTime.Now;
               _currModel.DocLinesModel = ((IEnumerable)_dtgLine.ItemsSource).Cast<DocumentLinesModel>().ToList();

                // Every line needs an item; quantity and unit price may be zero here but not
                // negative, while dtgLineRowEditEnding already refuses a quantity of zero or less
                // when a row is committed.
                if (_currModel.DocLinesModel.Any(a => !a.ItemId.HasValue))
                {

                    new PopUp(TypePopUp.Warning, CynerenLabels._Labels.Labels.ItemNotValid).ShowEx();
                    return false;
                }

                if (_currModel.DocLinesModel.Any(a => a.Quantity < 0))
                {

                    new PopUp(TypePopUp.Warning, CynerenLabels._Labels.Labels.QuantityNotValid).ShowEx();
                    return false;
                }

                if (_currModel.DocLinesModel.Any(a => a.UnitPrice < 0))
                {

                    new PopUp(TypePopUp.Warning, CynerenLabels._Labels.Labels.UnitValueNotValid).ShowEx();
                    return false;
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
        /// Called by the warehouse provider to build its search; while the combo box does not exist
        /// yet, the filter carries no text.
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
        /// For an existing line: loads its item, opens the item wizard, and on OK saves the item
        /// and copies the refreshed view back into the line. On the new-row placeholder it creates
        /// a new item without touching the grid.
        /// </summary>
        private void _btnGoItem_OnClick(object sender, RoutedEventArgs e)
        {
            if (_dtgLine.SelectedItem != null)
            {
                if (_dtgLine.SelectedItem != CollectionView.NewItemPlaceholder && (_dtgLine.SelectedItem as DocumentLinesModel) is DocumentLinesModel documentLines)
                {
                    // A line without an item asks for ID 0 through GetValueOrDefault.
                    var itemResp = _service.GetItem(documentLines.ItemId.GetValueOrDefault(), new ItemsFilter(false, false, true));

                    if (itemResp.ItemModel != null)
                    {
                        ItemModel item = itemResp.ItemModel;
                        Wizard_Item dialog = new Wizard_Item(item, item.ItemCode + " - " + item.ShortDescription, _client, _service);
                        PageWizard pageWizard = new PageWizard(this, dialog, CynerenLabels._Labels.Labels.Items, CynerenLabels._Labels.Labels.Items_Img, UtilityModules.CanSave, false);
                        if (pageWizard.ShowDialog().Value)
                        {
                            if (pageWizard.TryGetModel(out item) && _service.AddOrUpdateItem(item).Result)
                            {
                                // The line is refreshed from the view item, looked up by ID with
                                // empty code and barcode.
                                var viewItem = _service.GetViewItem(item.ID, "", "");

                                if (viewItem != null)
                                {
                                    documentLines.Description = viewItem.Description;
                                    documentLines.ItemId = viewItem.ID;
                                    documentLines.ItemCode = viewItem.ItemCode;

                                    if (viewItem.Price.HasValue)
                                    {
                                        documentLines._sellPrice = viewItem.Price.Value;
                                    }

                                    // VAT and the line totals are refreshed only while the
                                    // document is neither confirmed nor closed; updateRow() acts
                                    // on the grid's SelectedItem, which is this line.
                                    if (!_currModel.Confirmed && !_currModel.Closed)
                                    {
                                        if (viewItem.VatValue != null)
                                        {
                                            documentLines.VatValue = viewItem.VatValue.Value;
                                        }
                                        updateRow();
                                    }
                                }
                                documentLines.DataChanged();
                            }
                            else
                            {
                                new PopUp(TypePopUp.AcceptOnly, CynerenLabels._Labels.Labels.AddOrUpdateError, this, TextBlockDictionary.H1_Standard).ShowEx();
                            }
                        }
                    }

                }
                else
                {
                    // Reached when the selected entry is the placeholder or not a
                    // DocumentLinesModel; the new item is saved but no line is filled from it.
                    Wizard_Item dialog = new Wizard_Item(new ItemModel(), CynerenLabels._Labels.Labels.NewItem, _client, _service);
                    PageWizard pageWizard = new PageWizard(this, dialog, CynerenLabels._Labels.Labels.Items, CynerenLabels._Labels.Labels.Items_Img, UtilityModules.CanSave, false);
                    if (pageWizard.ShowDialog().Value && pageWizard.TryGetModel(out ItemModel item))
                    {
                        if (!_service.AddOrUpdateItem(item).Result)
                        {
                            new PopUp(TypePopUp.AcceptOnly, CynerenLabels._Labels.Labels.AddOrUpdateError, this, TextBlockDictionary.H1_Standard).ShowEx();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// For an unconfirmed document, lists the open inventory numerations, lets the user pick
        /// one in a popup, and takes the next code from it through TakeNewItemCode; the code and
        /// NumerationID go into the model. Closing the popup without a choice changes nothing.
        /// </summary>
        private void btnTakeCodeClick(object sender, RoutedEventArgs e)
        {

            try
            {
                if (!_currModel.Confirmed)
                {
                    var numerationResponse = _service.GetItemPrefix(new NumerationsFilter(NumerationType.Inventary, "", "", null, false, false) { Closed = false });
                    if (numerationResponse.Result)
                    {
                        PopUp popUp = new PopUp(TypePopUp.AcceptDataTextReadOnly, CynerenLabels._Labels.Labels.ChooseNumeration);

                        ComboBox cmbPrefix = popUp.ControlWrapPanel.AddStackPanel(StackPanelDictionary.ControlLbPopUp).AddComboBox(CynerenLabels._Labels.Labels.Numerations, LabelDictionary.ControlNumbering, ComboboxDictionary.DefaultMark);
                        cmbPrefix.AddSource(numerationResponse.NumerationsModels, "ID", "PrefixSuffix");

                        popUp.ShowEx();

                        if (cmbPrefix.SelectedValue == null || cmbPrefix.SelectedItem == null)
                        {
                            return;
                        }

                        var response = _service.TakeNewItemCode(cmbPrefix.SelectedItem as NumerationsModel);
                        if (response.Result)
                        {
                            _currModel.DocumentCode = response.NumerationsModel.GetNumerationCode();
                            _currModel.NumerationID = response.NumerationsModel.ID;
                            _currModel.DataChanged();
                        }
                        else
                        {
                            new PopUp(TypePopUp.AcceptOnly, CynerenLabels._Labels.Labels.GetInfoError).ShowEx();
                        }
                    }
                    else
                    {
                        new PopUp(TypePopUp.AcceptOnly, CynerenLabels._Labels.Labels.GetInfoError).ShowEx();
                    }
                }

            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// Makes the whole grid editable when the selected line is a DocumentLine and read-only for
        /// any other line type; with no line selected the current state is kept.
        /// </summary>
        private void columnsEnabledChange()
        {
            DocumentLinesModel model = _dtgLine.SelectedItem as DocumentLinesModel;

            if (model != null)
            {
                _dtgLine.IsReadOnly = false;
                if (model.DocLineType != DocumentLineType.DocumentLine)
                {
                    _dtgLine.IsReadOnly = true;
                }
            }
        }

        /// <summary>
        /// Resolves text typed in the item code cell. It looks first by barcode, then by item code
        /// with the full text, and stops silently when neither matches. The variant step must
        /// succeed before the line is filled from a view built for the document's warehouse.
        /// </summary>
        private void colOnLostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                if (sender is TextBox textBox && !textBox.Text.IsNullOrEmpties())
                {
                    var txt = textBox.Text.Trim();

                    if (_dtgLine.CurrentItem is DocumentLinesModel lineItem)
                    {
                        // Text that starts with "2" is cut to its first 7 characters for the
                        // barcode search: "2001234005678" searches barcode "2001234"; the item
                        // code fallback still uses the whole text.
                        var item = _service.GetItem(new ItemsFilter(false, false) { WithItemCost = true, WithPricingInfo = true, Barcode = txt.StartsWith("2") ? txt.Left(7) : txt })?.ItemModel;

                        if (item == null)
                        {
                            item = _service.GetItem(new ItemsFilter(false, false) { WithItemCost = true, WithPricingInfo = true, ItemCode = txt })?.ItemModel;
                        }

                        if (item == null)
                        {
                            return;
                        }

                        // When the first element of the result is true, the second goes into the
                        // ViewItemModel that fills the line.
                        var res = item.GetItemVariants(_service, _client, true);
                        if (res.Item1)
                        {
                            updateLineFromItem(lineItem, new ViewItemModel(item, _currModel._warehouseId, res.Item2));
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
        /// Copies item data into a line, or clears it when no view is given. Unit cost comes from
        /// AvgCost and becomes 0 when that is missing. The quantity is kept, and the total is
        /// recomputed from it: 4 × 2.50 = 10.
        /// </summary>
        private void updateLineFromItem(DocumentLinesModel line, ViewItemModel viewItem)
        {
            if (viewItem != null)
            {
                line.ItemId = viewItem.ID;
                line.ItemCode = viewItem.ItemCode;
                line.Description = viewItem.Description;
                line.UnitPrice = viewItem.AvgCost.GetValueOrDefault();
                line.UM = viewItem.UM;
                line.VatValue = viewItem.VatValue.GetValueOrDefault();
                line.Variant1 = viewItem.SelectedVariant?.ItemVariantLine1ID;
                line.Variant2 = viewItem.SelectedVariant?.ItemVariantLine2ID;
            }
            else
            {
                line.ItemId = null;
                line.ItemCode = null;
                line.Description = "";
                line.UnitPrice = 0;
                line.UM = null;
                line.VatValue = 0;
                line.Variant1 = null;
                line.Variant2 = null;
            }

            line.TotalLineVat = line.Quantity * line.UnitPrice;

            line.DataChanged();
        }

        /// <summary>
        /// F1 in the grid opens the item search for the selected line; the key is marked handled
        /// before the search runs.
        /// </summary>
        private void dtgLineKeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if(e.Key == Key.F1)
                {
                    // F1 sulla griglia apre la ricerca dell'articolo.
                    e.Handled = true;
                    if (sender is DataGrid)
                    {
                        searchAndPopulateFromItem();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// Opens the item search for the selected line when its type is marked as an items type,
        /// starting from the line's code and the document's warehouse. On OK the line is filled
        /// with updateLineFromItem and focus moves on, as with Tab.
        /// </summary>
        private void searchAndPopulateFromItem()
        {
            if (_dtgLine.SelectedItem is DocumentLinesModel line && EnumHelper.GetUDocLineTypesAtt(line.DocLineType).IsItemsType)
            {
                var frm = new DiscoveryItem(System.Windows.Controls.SelectionMode.Single, _client, line.ItemCode, warehouseId: _currModel._warehouseId);
                frm.ShowEx();

                if (frm == null)
                {
                    return;
                }

                if (frm.DialogResult.GetValueOrDefault())
                {
                    updateLineFromItem(line, frm.SelectedItem);

                    // passare il focus alla cella seguente. Funzionamento simile al tasto tab.
                    var request = new TraversalRequest(FocusNavigationDirection.Next);
                    UIElement keyboard = Keyboard.FocusedElement as UIElement;
                    keyboard?.MoveFocus(request);
                    if (keyboard != null)
                        keyboard.MoveFocus(request);
                    (Keyboard.FocusedElement as UIElement)?.MoveFocus(request);
                }
            }
        }

        /// <summary>
        /// Quantity column LostFocus: recomputes the selected line.
        /// </summary>
        private void onTextChanged(object sender, RoutedEventArgs e)
        {
            updateRow();
        }

        /// <summary>
        /// Unit price column LostFocus: recomputes the selected line.
        /// </summary>
        private void Col_OnLostFocus(object sender, RoutedEventArgs e)
        {
            updateRow();
        }

        /// <summary>
        /// Acts on the grid's SelectedItem, not on the cell that raised the event; logs and ignores
        /// any exception.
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
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// Normalizes one line and recomputes its totals. Unless the line's unit is marked
        /// IsBalanceWeight, the quantity is rounded to an integer with Math.Round's default to-even
        /// rule (2.5 → 2, 3.5 → 4); a null unit skips rounding. Quantity, price and VAT outside
        /// 0..100000 become 0, so a price of 150000 becomes 0. TotalCost and TotalLineVat both
        /// become Quantity × UnitPrice: 3 × 12.40 = 37.20.
        /// </summary>
        private void updateRow(DocumentLinesModel line)
        {
            try
            {
                if (line.UM != null)
                {
                    if (!EnumHelper.GetUMsAttribute(line.UM.Value).IsBalanceWeight)
                    {
                        line.Quantity = Math.Round(line.Quantity);
                    }
                }

                if (line.Quantity < 0 || line.Quantity > 100000)
                {
                    line.Quantity = 0;
                }

                if (line.UnitPrice < 0 || line.UnitPrice > 100000)
                {
                    line.UnitPrice = 0;
                }

                if (line.VatValue < 0 || line.VatValue > 100000)
                {
                    line.VatValue = 0;
                }

                line.TotalCost = line.Quantity * line.UnitPrice;
                line.TotalLineVat = line.Quantity * line.UnitPrice;

                line.DataChanged();
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// Recomputes the header from the grid's list and copies that list into the model. Only
        /// DocumentLinesModel entries are counted. TotalItems adds each quantity after ToInt, and
        /// both Total and TotalCost receive the sum of TotalLineVat: rows of 10 and 37.20 give
        /// 47.20.
        /// </summary>
        private void updateHeader()
        {
            double tCost = 0;
            int rows = 0;
            int qty = 0;
            foreach (var item in _dtgLine.ItemsSource)
            {
                if (item is DocumentLinesModel row)
                {
                    tCost = tCost + row.TotalLineVat;
                    rows++;
                    qty += row.Quantity.ToInt();
                }
            }

            _currModel.TotalItems = qty;
            _currModel.TotalRow = rows;
            _currModel.TotalCost = tCost;
            _currModel.Total = tCost;
            _currModel.DocLinesModel = ((IEnumerable)_dtgLine.ItemsSource).Cast<DocumentLinesModel>().ToList();

            _currModel.DataChanged();
        }

        /// <summary>
        /// A committed row with no item, item 0, or a quantity of zero or less has its commit
        /// cancelled, so the row stays in edit mode and the header is not refreshed. Other commits
        /// set the line total, and cancelled edits also reach updateHeader.
        /// </summary>
        private void dtgLineRowEditEnding(object sender, DataGridRowEditEndingEventArgs e)
        {
            if (e.EditAction == DataGridEditAction.Commit)
            {
                if (e.Row.Item is DocumentLinesModel line)
                {
                    if (line.ItemId == null || line.ItemId == 0 || line.Quantity <= 0)
                    {
                        e.Cancel = true;
                        return;
                    }
                    
                    line.TotalLineVat = line.Quantity * line.UnitPrice;
                }
            }

            updateHeader();
        }

        /// <summary>
        /// Pulls the grid rows into the model with updateHeader, then validates and sends the
        /// document to the service with a wait cursor. On success the returned document replaces
        /// _currModel, every header binding is attached to it again, the grid is reloaded, change
        /// flags are cleared and the autosave data is dropped. Returns false when validation or the
        /// service fails, or on an exception.
        /// </summary>
        private bool save()
        {
            try
            {
                updateHeader();

                // The block is skipped only when the document is both confirmed and closed; in
                // that case the method returns true without calling the service.
                if (!_currModel.Confirmed || !_currModel.Closed)
                {
                    if (this.Validate())
                    {
                        GlobalStaticMethods.MouseStateWait();
                        var response = _service.AddOrUpdateDocument(_currModel);

                        GlobalStaticMethods.MouseStateArrow();
                        // A failed response shows the text mapped from its MessageCode, or the
                        // generic error when the code is Nothing.
                        if (response?.Result != true)
                        {

                            if (response.MessageCode != MessageCode.Nothing)
                            {
                                new PopUp(TypePopUp.AcceptOnly, MessageDictonaryManager.Instance().GetMessage(response.MessageCode, response.MessageParams)).ShowEx();
                            }
                            else
                            {
                                new PopUp(TypePopUp.AcceptOnly, CynerenLabels._Labels.Labels.AddOrUpdateError).ShowEx();
                            }

                            return false;
                        }

                        // From here on the page edits the service's copy; the AddBinding calls
                        // below move each control off the old instance.
                        _currModel = response.DocumentsModel;
                        _txtInventoryCode.AddBinding("DocumentCode", TextBox.TextProperty, _currModel);
                        _dtpDate.AddBinding("Date", DatePicker.SelectedDateProperty, _currModel);
                        _cmbWarehouse.AddBinding(nameof(DocumentsModel._warehouseId), Selector.SelectedValueProperty, _currModel, BindingMode.TwoWay, null, null, UpdateSourceTrigger.LostFocus);
                        _txtInfo.AddBinding(nameof(_currModel.Info), TextBox.TextProperty, _currModel);
                        _chkPartialInventory.AddBinding(nameof(_currModel.PartialInventory), ToggleButton.IsCheckedProperty, _currModel);
                        _chkConfirmed.AddBinding(nameof(_currModel.Confirmed), ToggleButton.IsCheckedProperty, _currModel);
                        _chkClose.AddBinding(nameof(_currModel.Closed), ToggleButton.IsCheckedProperty, _currModel);
                        _txtTotalItem.AddBinding(nameof(_currModel.TotalItems), TextBox.TextProperty, _currModel);
                        _txtTotalRow.AddBinding(nameof(_currModel.TotalRow), TextBox.TextProperty, _currModel);
                        _txtTotalValue.AddBinding(nameof(_currModel.Total), TextBox.TextProperty, _currModel, BindingMode.TwoWay, null, LR_StringFormat.Currency);
                        // The grid gets a fresh copy of the returned lines, so rows carry any
                        // values the service set, such as IDs.
                        _dtgLine.ItemsSource = _currModel.DocLinesModel.ToList();
                        _currModel.DataChanged();
                        // Both the document flag and each line flag are cleared, so btnClose_Click
                        // finds nothing to save right after a save.
                        _currModel.IsChanged = false;
                        foreach (var d in _currModel.DocLinesModel.ToList()) d.IsChanged = false;
                        ClearAutosave();
                    }
                    else
                    {
                        new PopUp(TypePopUp.Warning, CynerenLabels._Labels.Labels.ErrorValidation, textBlockDictionary: TextBlockDictionary.H1_Standard).ShowEx();
                        return false;
                    }

                    new PopUp(TypePopUp.MessageOfLowImportance, CynerenLabels._Labels.Labels.SaveDone, textBlockDictionary: TextBlockDictionary.H1_Standard).ShowEx();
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
        /// Opens the WarehouseAdjustment report for the current document: one header record, one
        /// record per line in _currModel.DocLinesModel, and the Header and Warehouse parameters.
        /// The lines are those last copied from the grid by updateHeader, Validate or save.
        /// </summary>
        private void reportClick(object sender, RoutedEventArgs e)
        {
            try
            {

                // A zero Total is replaced by TotalCost before the header record is built.
                if (_currModel.Total == 0)
                {
                    _currModel.Total = _currModel.TotalCost;
                }
                ReportsLayout report = ReportsLayout.WarehouseAdjustment;

                var reportDataSources = new List<ReportDataSource>();

                var docReportModels = new List<DocumentsReportModel>();
                var docLineReportModels = new List<DocumentLinesReportModel>();

                docReportModels.Add(new DocumentsReportModel(_currModel));

                foreach (var l in _currModel.DocLinesModel)
                {
                    docLineReportModels.Add(new DocumentLinesReportModel(l, report));
                }

                if (docReportModels == null || docReportModels?.Count == 0) return;
                var reportParams = new List<ReportParameter>();
                reportParams.Add(new ReportParameter("Header", CynerenLabels._Labels.Labels.WarehouseAdj));
                reportParams.Add(new ReportParameter("Warehouse", _currModel.Warehouse.Warehouse));

                reportDataSources.Add(new ReportDataSource(Datasets.DSDocuments.ToString(), docReportModels));
                reportDataSources.Add(new ReportDataSource(Datasets.DSDocumentLines.ToString(), docLineReportModels));

                var reportForm = new ReportManager.ReportForm(report, reportParams, reportDataSources.ToArray());
                // The report form opens non-modally, so the page stays usable behind it.
                reportForm.Show();

            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// Refuses for a confirmed or closed document, then asks for confirmation. A document never
        /// saved (ID 0) just closes; a saved one is deleted on the server first, and the page stays
        /// open if that delete fails.
        /// </summary>
        private void deleteClick(object sender, RoutedEventArgs e)
        {
            if (_currModel.Confirmed || _currModel.Closed)
            {
                new PopUp(TypePopUp.Warning, CynerenLabels._Labels.Labels.DocumentConfirmedOrCloseYet).ShowEx();
                return;
            }

            PopUp popUp = new PopUp(TypePopUp.YesOrNo, CynerenLabels._Labels.Labels.ConfirmDeleteDoc, this);
            popUp.ShowEx();
            // Only an explicit "yes" deletes; "no" or a popup closed without an answer cancels.
            if (popUp.DialogResult != true)
            {
                return;
            }

            if (_currModel.ID != 0)
            {
                if (!_service.DeleteDocuments(_currModel.ID).Result)
                {
                    new PopUp(TypePopUp.AcceptOnly, CynerenLabels._Labels.Labels.DeleteError).ShowEx();
                    return;
                }
            }

            Close();
        }

        private void saveClick(object sender, RoutedEventArgs e)
        {
            save();
        }

        /// <summary>
        /// Confirms the document on the server after a yes/no question. The partial inventory
        /// choice is read from the check box first and must not be null. Validate copies the grid
        /// rows into the model before ConfirmDoc; the header totals are those last computed by
        /// updateHeader. On success the page closes.
        /// </summary>
        private void btnConfermClick(object sender, RoutedEventArgs e)
        {

            _currModel.PartialInventory = _chkPartialInventory.IsChecked;

            if (_currModel.PartialInventory == null)
            {
                new PopUp(TypePopUp.Warning, CynerenLabels._Labels.Labels.PartialInventoryNotChosen, textBlockDictionary: TextBlockDictionary.H1_Standard).ShowEx();
                return;
            }

            PopUp popUp = new PopUp(TypePopUp.YesOrNo, CynerenLabels._Labels.Labels.WantConfirmDocument, textBlockDictionary: TextBlockDictionary.H1_Standard);
            popUp.ShowEx();
            // The confirmation stops when the dialog returns false.
            if (popUp.DialogResult == false)
            {
                return;
            }

            
            // Same guard as save(): only a document both confirmed and closed skips validation and
            // the service call and goes straight to Close.
            if (!_currModel.Confirmed || !_currModel.Closed)
            {
                if (this.Validate())
                {
                    var response = _service.ConfirmDoc(_currModel);

                    if (!response.Result)
                    {
                        new PopUp(TypePopUp.AcceptOnly, CynerenLabels._Labels.Labels.ConfirmError).ShowEx();
                        return;
                    }
                    new PopUp(TypePopUp.MessageOfLowImportance, CynerenLabels._Labels.Labels.ConfirmDone).ShowEx();
                }
                else
                {
                    new PopUp(TypePopUp.Warning, CynerenLabels._Labels.Labels.ErrorValidation, textBlockDictionary: TextBlockDictionary.H1_Standard).ShowEx();
                    return;
                }
            }

            Close();
        }

        /// <summary>
        /// For an unconfirmed document with changes on the model or on any line, asks whether to
        /// save before closing; a failed save keeps the page open. Confirmed documents close at
        /// once.
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            if (!_currModel.Confirmed)
            {
                if (_currModel.IsChanged || _currModel.DocLinesModel?.Any(w => w.IsChanged) == true)
                {
                    PopUp pop = new PopUp(TypePopUp.YesOrNo, CynerenLabels._Labels.Labels.SavingBeforeClose, textBlockDictionary: TextBlockDictionary.H1_Standard);
                    pop.ShowEx();
                    // GetValueOrDefault(true) treats a dialog closed without an answer as yes, so
                    // it saves.
                    if ((bool)pop.DialogResult.GetValueOrDefault(true))
                    {
                        if (!save())
                        {
                            return;
                        }
                    }
                }
            }
            Close();
        }

        /// <summary>
        /// Empty handler with the CancelEventHandler signature.
        /// </summary>
        private void wizardOrderClosing(object sender, CancelEventArgs e)
        {
        }

        #endregion

        #region Import from file

        /// <summary>
        /// Yes on the first question builds a template: the bundled Inventary.Xlsm is copied to a
        /// chosen path and its "Items" sheet is filled with the server's inventory items. No picks
        /// an Xlsm file and starts the import worker, which reads the "Inventary" sheet. On an
        /// exception the progress popup is closed and a failure message is shown.
        /// </summary>
        private void btnImportXlsmClick(object sender, RoutedEventArgs e)
        {
            PopUp progress = null;

            try
            {
                PopUp message = new PopUp(TypePopUp.YesOrNo, CynerenLabels._Labels.Labels.CreateTemplate, textBlockDictionary: TextBlockDictionary.H1_Standard);
                message.ShowEx();

                // Template source inside the Resources folder.
                var location = new Common.Helper.Folder(FolderType.Resources).Path + "\\Resources\\Inventary.Xlsm";

                if (message.DialogResult == true)
                {
                    progress = (new PopUp(TypePopUp.ProgressIndeterminateWithText, CynerenLabels._Labels.Labels.OperationLoaded));
                    progress.Show();

                    using (System.Windows.Forms.SaveFileDialog saveFileDialog = new System.Windows.Forms.SaveFileDialog())
                    {
                        saveFileDialog.Filter = "Xlsm files (*.Xlsm)|*.xlsm; |All files (*.*)|*.*";
                        saveFileDialog.RestoreDirectory = false;
                        saveFileDialog.FileName = "InventaryMask";

                        if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            // File.Copy without the overwrite flag throws when the target exists,
                            // so an existing file is deleted first.
                            if (File.Exists(saveFileDialog.FileName))
                            {
                                File.Delete(saveFileDialog.FileName);
                            }

                            File.Copy(location, saveFileDialog.FileName);
                        }
                        else
                        {
                            progress.Close();
                            return;
                        }



                        var response = _service.GetInventaryItems();

                        // The workbook is read from the copy just made, then written back to the
                        // same path.
                        FileStream file = new FileStream(saveFileDialog.FileName, FileMode.Open, FileAccess.Read);

                        //Create new Excel workbook
                        IWorkbook workbook = new XSSFWorkbook(new FileInputStream(file), false);

                        //Create new Excel sheet
                        ISheet sheet = workbook.GetSheet("Items");


                        // Item i goes to sheet row i + 1, so the first item lands on row 1 and row
                        // 0 stays as in the template; columns hold barcode, description, item code
                        // and ID.
                        for (int i = 0; i < response.InventaryItems.Length; i++)
                        {
                            InventaryItems ii = response.InventaryItems[i];

                            IRow r1 = sheet.CreateRow(i + 1);
                            r1.CreateCell(0).SetCellValue(ii.Barcode);
                            r1.CreateCell(1).SetCellValue(ii.Description);
                            r1.CreateCell(2).SetCellValue(ii.ItemCode);
                            r1.CreateCell(3).SetCellValue(ii.ID);
                        }


                        using (var stream = new FileStream(saveFileDialog.FileName, FileMode.Create, FileAccess.Write))
                        {
                            workbook.Write(stream);
                        }

                        workbook.Close();

                        progress.Close();

                        new PopUp(TypePopUp.MessageOfLowImportance, CynerenLabels._Labels.Labels.OperationComplete).ShowEx();
                    }
                }
                else
                {

                    // The import path takes a single file, which processXlsm opens as one
                    // workbook.
                    using (System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog())
                    {
                        openFileDialog.Filter = "Xlsm files (*.Xlsm)|*.xlsm; |All files (*.*)|*.*";
                        openFileDialog.FilterIndex = 1;
                        openFileDialog.RestoreDirectory = false;
                        openFileDialog.Multiselect = false;

                        if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            // processXlsm opens one workbook, so one file is picked.
                            _importFilePath = openFileDialog.FileName;
                        }
                        else
                        {
                            return;
                        }
                    }

                    // The same import worker and completion handler serve the CSV and Xlsm
                    // imports; DoWork chooses the parser from the file extension.
                    _progressBarRole = new PopUpProgressBar(CynerenLabels._Labels.Labels.ImportItems, ((byte[])CynerenLabels._Labels.Labels.Import_Img).ToBitmap(), true, true, false);
                    _progressBarRole.DoWork += _progressBarRoleImportInventory_DoWork;
                    _progressBarRole.RunWorkerCompleted += _progressBarRoleImportInventory_RunWorkerCompleted;
                    _progressBarRole.StartWorker();
                }
            }
            catch (Exception ex)
            {
                progress?.Close();
                Logger.Error(ex);
                new PopUp(TypePopUp.AcceptOnly, CynerenLabels._Labels.Labels.OperationFailed).ShowEx();
            }
        }

        /// <summary>
        /// Yes on the first question writes a CSV template made of the header line only. No lets
        /// the user pick one or more CSV files and starts the import worker.
        /// </summary>
        private void btnImportClick(object sender, RoutedEventArgs e)
        {
            try
            {
                PopUp message = new PopUp(TypePopUp.YesOrNo, CynerenLabels._Labels.Labels.CreateTemplate, textBlockDictionary: TextBlockDictionary.H1_Standard);
                message.ShowEx();

                if (message.DialogResult == true)
                {

                    using (System.Windows.Forms.SaveFileDialog saveFileDialog = new System.Windows.Forms.SaveFileDialog())
                    {
                        saveFileDialog.Filter = "csv files (*.csv)|*.csv; |All files (*.*)|*.*";
                        saveFileDialog.RestoreDirectory = false;
                        saveFileDialog.FileName = "TemplateInventary";

                        if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            // The header order matches what processCsv reads: code in column 0,
                            // quantity in column 2, price in column 3; the description column is
                            // not read.
                            string line = "";

                            line += "ItemCode;";
                            line += "Description;";
                            line += "Quantity[0.00];";
                            line += "Price[0.00];";

                            File.WriteAllText(saveFileDialog.FileName, line);
                        }
                    }
                }
                else
                {
                    using (System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog())
                    {
                        openFileDialog.Filter = "csv files (*.csv)|*.csv; |All files (*.*)|*.*";
                        openFileDialog.FilterIndex = 1;
                        openFileDialog.RestoreDirectory = false;
                        openFileDialog.Multiselect = true;

                        if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            // Several files are joined with '|' into one string; DoWork and
                            // FileHelper.ReadImportFiles take it apart again.
                            _importFilePath = string.Join("|", openFileDialog.FileNames);
                        }
                        else
                        {
                            return;
                        }
                    }

                    _progressBarRole = new PopUpProgressBar(CynerenLabels._Labels.Labels.ImportItems, ((byte[])CynerenLabels._Labels.Labels.Import_Img).ToBitmap(), true, true, false);
                    _progressBarRole.DoWork += _progressBarRoleImportInventory_DoWork;
                    _progressBarRole.RunWorkerCompleted += _progressBarRoleImportInventory_RunWorkerCompleted;
                    _progressBarRole.StartWorker();
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// Completion handler shared by the CSV, Xlsm and device imports. On the UI thread it
        /// reloads the grid from the model's lines, refreshes the totals, then reports the number
        /// of failed lines and offers to save them, or reports the number of imported lines.
        /// </summary>
        private void _progressBarRoleImportInventory_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            Dispatcher?.Invoke(() =>
            {
                // The grid gets a new copy of the model's lines, which the workers appended to.
                _dtgLine.ItemsSource = null;
                _dtgLine.ItemsSource = _currModel.DocLinesModel.ToList();

                updateHeader();

                if (_errorCount > 0)
                {
                    new PopUp(TypePopUp.Warning, string.Format(CynerenLabels._Labels.Labels.ErrorImportInLine, _errorCount), textBlockDictionary: TextBlockDictionary.H1_Standard).ShowEx();

                    // choise the save patch
                    using (System.Windows.Forms.SaveFileDialog saveFileDialog = new System.Windows.Forms.SaveFileDialog())
                    {
                        saveFileDialog.Filter = "csv files (*.csv)|*.csv; |All files (*.*)|*.*";
                        saveFileDialog.RestoreDirectory = false;
                        saveFileDialog.FileName = "ErrorList";

                        if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            File.WriteAllLines(saveFileDialog.FileName, _errorLine);
                        }
                    }
                }
                else
                {
                    // Shown only when _errorCount is 0, with the count kept in _lineImported.
                    new PopUp(TypePopUp.MessageOfLowImportance, string.Format(CynerenLabels._Labels.Labels.ImportDone, _lineImported.ToString()), textBlockDictionary: TextBlockDictionary.H1_Standard).ShowEx();
                }
            });
        }

        /// <summary>
        /// Chooses the parser from the extension of the first path, compared in lower case without
        /// the dot: "C:\in\A.CSV|C:\in\b.csv" gives "csv". Any other extension cancels the work.
        /// </summary>
        private void _progressBarRoleImportInventory_DoWork(object sender, DoWorkEventArgs e)
        {

            switch (new FileInfo(_importFilePath.Split('|')[0]).Extension.ToLower().Replace(".", ""))
            {
                case "csv":
                    processCsv(sender, e);
                    break;
                case "xlsm":
                    processXlsm(sender, e);
                    break;
                default:
                    e.Cancel = true;
                    return;
            }
        }

        /// <summary>
        /// Reads the CSV rows on the worker thread and appends a line to _currModel.DocLinesModel
        /// for each row whose code, quantity and cost parse and whose code matches an item. Any
        /// other row goes into _errorLine with the count raised.
        /// </summary>
        private void processCsv(object sender, DoWorkEventArgs e)
        {
            // _importFilePath holds the selected files joined with '|'; only the first file's
            // header is kept, for the skip below.
            string[] lines = FileHelper.ReadImportFiles(_importFilePath);

            int index = -1;
            // Progress advances by 100 / number of lines per line: 50 lines give 2 per line; with
            // no lines the step is 100.
            double step = lines.Length == 0 ? 100 : 100d / (double)lines.Length;

            _errorCount = 0;
            _errorLine = new List<string>();
            _lineImported = 0;

            foreach (string line in lines)
            {
                index++;
                if (index == 0)
                    continue; // la prima riga è di intestazione

                // Rows are split on ';'; a row with fewer than four fields throws on the index and
                // is counted as an error by the catch below.
                var info = line.Split(';');

                // verifico la validità e la corretezza dei dati
                try
                {
                    string itemCode = info[0];
                    double? qty = info[2].ToDoubleOrNull();
                    double? cost = info[3].ToDoubleOrNull();
                    if (itemCode == null || qty == null || cost == null)
                    {
                        _errorLine.Add(line);
                        _errorCount++;
                        continue;
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error(ex);
                    _errorLine.Add(line);
                    _errorCount++;
                    continue;
                }


                // Once cancellation is pending, each remaining row sets e.Cancel and is skipped,
                // but the loop still runs to the end and moves the bar.
                if (!_progressBarRole.CancellationPending)
                {

                    try
                    {
                        // The first item whose code matches is taken; the file's description is
                        // not used.
                        var item = _service.GetItems(new ItemsFilter(false, false) { ItemCode = info[0], WithItemCost = true }).ItemModels.FirstOrDefault();

                        if (item == null)
                        {
                            _errorLine.Add(line);
                            _errorCount++;
                            continue;
                        }

                        _lineImported++;

                        DocumentLinesModel dl = new DocumentLinesModel()
                        {
                            DocLineType = DocumentLineType.DocumentLine,
                            DocumentId = _currModel.ID,
                            Description = item.Description,
                            ItemId = item.ID,
                            ItemCode = item.ItemCode,
                            Quantity = info[2].ToDoubleOrNull().Value,
                            UnitPrice = item.ItemCost.FirstOrDefault(t => t.Warehouse.ID == _currModel.Warehouse.ID)?.LastCost ?? 0
                        };
                        // The unit price is the LastCost recorded for the header's warehouse; when
                        // there is none, or it is 0, the price from column 3 is used instead.
                        if (dl.UnitPrice == 0)
                        {
                            dl.UnitPrice = info[3].ToDoubleOrNull().Value;
                        }
                        dl.TotalLineVat = dl.Quantity * dl.UnitPrice;
                        // Added to the model's list, not the grid's; the completion handler
                        // reloads the grid afterwards.
                        _currModel.DocLinesModel.Add(dl);
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex);
                        _errorLine.Add(line);
                        _errorCount++;
                    }
                }
                else
                {
                    e.Cancel = true;
                }

                // The progress text shows the row index, counting the header as row 0.
                _progressBarRole.Inc(step);
                _progressBarRole.CurrentOperation = string.Format(CynerenLabels._Labels.Labels.CurrentOperation, index.ToString());
            }
        }

        /// <summary>
        /// Reads the "Inventary" sheet from row 1 onward and appends a line for each row that has
        /// an item code, a quantity and a barcode and whose code matches an item. Rows missing one
        /// of the three are skipped without being counted as errors. The unit price is the AvgCost
        /// of the header's warehouse id, or 0.
        /// </summary>
        private void processXlsm(object sender, DoWorkEventArgs e)
        {
            var excelWorkbook = new XSSFWorkbook(_importFilePath);
            var sheet = excelWorkbook.GetSheet("Inventary");

            _errorCount = 0;
            _errorLine = new List<string>();
            _lineImported = 0;

            // Progress step is 100 / PhysicalNumberOfRows: 101 rows give about 0.99 per row.
            double step = sheet.PhysicalNumberOfRows == 0 ? 100 : 100d / sheet.PhysicalNumberOfRows;


            // Starts at 1, so row 0 is treated as the header.
            for (int i = 1; i < sheet.PhysicalNumberOfRows; i++)
            {

                string barcode = null;
                double? qty = null;
                string itemId = null;
                string itemCode = null;

                try
                {
                    IRow row = sheet.GetRow(i);
                    // Reads a cell as text: formula cells are judged by their cached result type,
                    // numeric values are turned into strings (12 becomes "12"), and anything else
                    // uses StringCellValue; a missing cell gives null.
                    Func<ICell, string> text = c => c == null ? null : (c.CellType == CellType.Formula ? c.CachedFormulaResultType : c.CellType) == CellType.Numeric ? c.NumericCellValue.ToString() : c.StringCellValue;
                    barcode = text(row.GetCell(2));
                    // The quantity must be numeric; a missing cell leaves it null and the row
                    // fails the check below.
                    qty = row.GetCell(3)?.NumericCellValue;
                    itemId = text(row.GetCell(4));
                    itemCode = text(row.GetCell(5));
                }
                catch { }


                // Reading errors from the try above leave these values null, so such a row also
                // falls out here.
                if (!itemCode.IsNullOrEmpties() && qty != null && !barcode.IsNullOrEmpties())
                {

                    if (!_progressBarRole.CancellationPending)
                    {
                        try
                        {
                            var item = _service.GetItems(new ItemsFilter(false, false) { WithItemCost = true, ItemCode = itemCode }).ItemModels.FirstOrDefault();

                            if (item == null)
                            {
                                // Error entries join the four values with '_': barcode "800123",
                                // quantity 5, code "A01", id "17" give "800123_5_A01_17".
                                _errorLine.Add($"{barcode}_{qty}_{itemCode}_{itemId}");
                                _errorCount++;
                                continue;
                            }

                            _lineImported++;

                            DocumentLinesModel dl = new DocumentLinesModel()
                            {
                                DocLineType = DocumentLineType.DocumentLine,
                                DocumentId = _currModel.ID,
                                Description = item.Description,
                                ItemId = item.ID,
                                ItemCode = item.ItemCode,
                                Quantity = qty.Value,
                                UnitPrice = item.ItemCost.FirstOrDefault(t => t.Warehouse.ID == _currModel._warehouseId)?.AvgCost ?? 0
                            };

                            dl.TotalLineVat = dl.Quantity * dl.UnitPrice;
                            _currModel.DocLinesModel.Add(dl);
                        }
                        catch (Exception ex)
                        {
                            Logger.Error(ex);
                            _errorLine.Add($"{barcode}_{qty}_{itemCode}_{itemId}");
                            _errorCount++;
                        }
                    }
                    else
                    {
                        e.Cancel = true;
                    }

                    // The bar moves only for rows that passed the check above, so skipped rows
                    // leave it short of 100.
                    _progressBarRole.Inc(step);
                    _progressBarRole.CurrentOperation = string.Format(CynerenLabels._Labels.Labels.CurrentOperation, itemId);
                }
            }
        }

        #endregion

        #region Context Menues Grid

        /// <summary>
        /// The item code column's context menu; its one entry runs the same item search as F1.
        /// </summary>
        private IEnumerable<MenuItem> builderContextMenuItemRef()
        {
            List<MenuItem> m = new List<MenuItem>();

            #region Search from discovery

            MenuItem m1 = new MenuItem
            {
                Header = CynerenLabels._Labels.Labels.DiscoveryItems,
            };
            m1.Click += delegate
            {
                searchAndPopulateFromItem();
            };
            m.Add(m1);
            #endregion

            return m;
        }

        #endregion

        /// <summary>
        /// Shows a popup with one button per import type; the CIS import is offered only when
        /// CeDiType is pda. A button stores its handler in the local import and closes the popup.
        /// After the modal popup returns, the chosen handler runs with the original sender; Close
        /// leaves import null, so nothing runs.
        /// </summary>
        private void btnImportFileClick(object sender, RoutedEventArgs e)
        {

            try
            {
                RoutedEventHandler import = null;

                PopUp popUp = new PopUp(TypePopUp.Info, CynerenLabels._Labels.Labels.ChooseImportFileType, this, TextBlockDictionary.H1_Standard, img: CynerenLabels._Labels.Labels.Import_Img);

                void action(string text, RoutedEventHandler handler)
                {
                    var btn = popUp.ControlWrapPanel.AddButtonPopUp(text, ((byte[])CynerenLabels._Labels.Labels.Import_Img).ToBitmap());
                    btn.Click += delegate (object s, RoutedEventArgs ee)
                    {
                        import = handler;
                        popUp.Close();
                    };
                }

                action(CynerenLabels._Labels.Labels.ImportCsv, btnImportClick);
                action(CynerenLabels._Labels.Labels.ImportXlsm, btnImportXlsmClick);

                if (GlobalProperty.Instance().CeDiType == CeDiType.pda)
                {
                    action(CynerenLabels._Labels.Labels.ImportCis, btnImportCisClick);
                }

                ButtonPopUp buttonPopUpClose = popUp.ButtonStackPanel.AddButtonPopUp(CynerenLabels._Labels.Labels.Close, ((byte[])CynerenLabels._Labels.Labels.Close_Img).ToBitmap());
                buttonPopUpClose.Click += delegate (object s, RoutedEventArgs ee)
                {
                    popUp.Close();
                };

                // ShowEx blocks until the popup closes, which is why the chosen handler runs after
                // it.
                popUp.ShowEx();

                import?.Invoke(sender, e);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// Needs a warehouse and captures its id for the later cost lookup, reads the chosen .cis
        /// file through DeviceHelper.ReadCisInventory, and starts the lookup worker. A file with no
        /// valid rows stops with a warning before any worker starts.
        /// </summary>
        private void btnImportCisClick(object sender, RoutedEventArgs e)
        {
            try
            {
                if (_cmbWarehouse.SelectedValue == null || _cmbWarehouse.SelectedValue.ToLong() == 0)
                {
                    new PopUp(TypePopUp.Warning, CynerenLabels._Labels.Labels.WarehouseNotValid, textBlockDictionary: TextBlockDictionary.H1_Standard).ShowEx();

                    return;
                }
                _cisWarehouseId = _cmbWarehouse.SelectedValue.ToLong();

                using (System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog())
                {
                    openFileDialog.Filter = "Cis files (*.cis)|*.cis|All files (*.*)|*.*";
                    openFileDialog.FilterIndex = 1;
                    openFileDialog.RestoreDirectory = false;

                    if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        _importFilePath = openFileDialog.FileName;
                    }
                    else
                    {
                        return;
                    }
                }

                _cisInvalidRows = new List<string>();
                _cisNotFound = new List<string>();
                // ReadCisInventory returns the valid pairs and adds rejected rows to
                // _cisInvalidRows.
                _cisRows = DeviceHelper.ReadCisInventory(File.ReadAllLines(_importFilePath), _cisInvalidRows);
                if (_cisRows.Count == 0)
                {
                    new PopUp(TypePopUp.Warning, CynerenLabels._Labels.Labels.CisFileNotValid, textBlockDictionary: TextBlockDictionary.H1_Standard).ShowEx();
                    return;
                }

                _progressBarRole = new PopUpProgressBar(CynerenLabels._Labels.Labels.ImportCis, ((byte[])CynerenLabels._Labels.Labels.Import_Img).ToBitmap(), true, false, false);
                _progressBarRole.DoWork += this.progressBarDoWorkCis;
                _progressBarRole.RunWorkerCompleted += this.progressBarRoleCis_RunWorkerCompleted;
                _progressBarRole.StartWorker();
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                new PopUp(TypePopUp.AcceptOnly, CynerenLabels._Labels.Labels.OperationFailed).ShowEx();
            }
        }

        /// <summary>
        /// Looks up each .cis code on the worker thread and returns the found (item, quantity)
        /// pairs in e.Result; codes with no item go to _cisNotFound as "code;quantity". On
        /// cancellation it returns at once with e.Cancel set, so no lines are merged.
        /// </summary>
        private void progressBarDoWorkCis(object sender, DoWorkEventArgs e)
        {
            List<(ItemModel, double)> itemData = new List<(ItemModel, double)>();

            // _cisRows is never empty here, because btnImportCisClick stops on an empty list; 4
            // rows give 25 per row.
            double step = 100d / _cisRows.Count;

            foreach (var kvp in _cisRows)
            {
                if (_progressBarRole.CancellationPending)
                {
                    e.Cancel = true;
                    return;
                }

                ItemModel item = null;
                try
                {
                    // A lookup that throws is logged and treated as not found.
                    item = _service.GetItem(new ItemsFilter(false, false) { ItemCode = kvp.Key, WithItemCost = true })?.ItemModel;
                }
                catch (Exception ex)
                {
                    Logger.Error(ex);
                }

                if (item != null)
                {
                    itemData.Add((item, kvp.Value));
                }
                else
                {
                    _cisNotFound.Add($"{kvp.Key};{kvp.Value}");
                }

                _progressBarRole.Inc(step, $"{kvp.Key} {kvp.Value}");
            }

            e.Result = itemData;
        }

        /// <summary>
        /// Merges the found pairs into a copy of the grid's lines and reports the counts. An item
        /// already present on a line without variants has the quantity added; otherwise a new line
        /// is created with the AvgCost of the captured warehouse. A code appearing twice with 1 and
        /// 2 and no existing line gives one line of 3, and the merged count becomes 1.
        /// </summary>
        private void progressBarRoleCis_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                // A cancelled run merges nothing and shows no message.
                if (e.Cancelled)
                    return;

                // A worker exception or a result of another type shows the failure message.
                if (e.Error != null || (!(e.Result is List<(ItemModel, double)> itemData)))
                {
                    if (e.Error != null)
                    {
                        Logger.Error(e.Error);
                    }
                    new PopUp(TypePopUp.AcceptOnly, CynerenLabels._Labels.Labels.OperationFailed).ShowEx();
                    return;
                }

                List<DocumentLinesModel> docLines = ((IEnumerable)_dtgLine.ItemsSource).Cast<DocumentLinesModel>().ToList();

                int actuDoc = 0;
                foreach (var kvp in itemData)
                {
                    DocumentLinesModel dl = docLines.FirstOrDefault(l => l.ItemId == kvp.Item1.ID && l.Variant1 == null && l.Variant2 == null);

                    if (dl != null)
                    {
                        // The sum is rounded to 3 decimals: 2.5 + 1.25 = 3.75.
                        dl.Quantity = Math.Round(dl.Quantity + kvp.Item2, 3);
                        actuDoc += 1;
                    }
                    else
                    {
                        dl = new DocumentLinesModel { DocLineType = DocumentLineType.DocumentLine, DocumentId = _currModel.ID, Description = kvp.Item1.Description, ItemId = kvp.Item1.ID, ItemCode = kvp.Item1.ItemCode };
                        dl.UnitPrice = kvp.Item1.ItemCost?.FirstOrDefault(t => t.Warehouse?.ID == _cisWarehouseId)?.AvgCost ?? 0;
                        dl.Quantity = kvp.Item2;
                        docLines.Add(dl);
                    }

                    dl.TotalCost = dl.Quantity * dl.UnitPrice;
                    dl.TotalLineVat = dl.Quantity * dl.UnitPrice;
                    dl.DataChanged();
                }

                // Model and grid get the same list instance here, so later grid changes reach the
                // model directly.
                _currModel.DocLinesModel = docLines;
                _dtgLine.ItemsSource = docLines;

                updateHeader();

                // The summary gives the found pairs, how many were merged into existing lines, the
                // codes not found and the invalid rows; any not found or invalid row turns it into
                // a warning.
                int errorLines = _cisNotFound.Count + _cisInvalidRows.Count;
                new PopUp(errorLines > 0 ? TypePopUp.Warning : TypePopUp.MessageOfLowImportance, string.Format(CynerenLabels._Labels.Labels.CisImportResult, itemData.Count, actuDoc, _cisNotFound.Count, _cisInvalidRows.Count), textBlockDictionary: TextBlockDictionary.H1_Standard).ShowEx();

                if (errorLines > 0)
                {
                    PopUp popUp = new PopUp(TypePopUp.YesOrNo, CynerenLabels._Labels.Labels.DoYouWantSaveErrors, textBlockDictionary: TextBlockDictionary.H1_Standard);
                    popUp.ShowEx();
                    if (popUp.DialogResult == true)
                    {
                        using (var saveFileDialog = new System.Windows.Forms.SaveFileDialog())
                        {
                            saveFileDialog.Filter = "csv files (*.csv)|*.csv|All files (*.*)|*.*";
                            saveFileDialog.RestoreDirectory = false;
                            saveFileDialog.FileName = "ErrorList";

                            if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                            {
                                File.WriteAllLines(saveFileDialog.FileName, _cisNotFound.Concat(_cisInvalidRows));
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                new PopUp(TypePopUp.AcceptOnly, CynerenLabels._Labels.Labels.OperationFailed).ShowEx();
            }
        }

        /// <summary>
        /// When a device import command is configured, it must exist and run successfully before
        /// the file is read; an empty setting skips straight to reading. The worker then reuses the
        /// CSV/Xlsm completion handler for reloading and reporting.
        /// </summary>
        private void btnLoadFromDevice_Click(object sender, RoutedEventArgs e)
        {
            string importCommand = ConfigurationSetup.Instance().DeviceImportCommandPath;
            if (!importCommand.IsNullOrEmpties())
            {
                if (!File.Exists(importCommand))
                {
                    new PopUp(TypePopUp.Warning, CynerenLabels._Labels.Labels.DeviceImportCommandNotFound, this, TextBlockDictionary.H1_Standard).ShowEx();
                    return;
                }
                if (!ProcessHelper.ExecuteBatch(importCommand))
                {
                    new PopUp(TypePopUp.Warning, CynerenLabels._Labels.Labels.LoadFromDeviceFailed, textBlockDictionary: TextBlockDictionary.H1_Standard).ShowEx();
                    return;
                }
            }

            _progressBarRole = new PopUpProgressBar(CynerenLabels._Labels.Labels.LoadFromDevice, ((byte[])CynerenLabels._Labels.Labels.LoadFromDevice_Img).ToBitmap(), false, true, false);
            _progressBarRole.DoWork += this.progressBarDoWork;
            _progressBarRole.RunWorkerCompleted += this._progressBarRoleImportInventory_RunWorkerCompleted;
            _progressBarRole.StartWorker();
        }

        private void progressBarDoWork(object sender, DoWorkEventArgs e)
        {
            string path = ConfigurationSetup.Instance().DeviceImportFilePath;
            var deviceType = ConfigurationSetup.Instance().DeviceImportType;

            // The counters are reset before either return, so the shared completion handler,
            // which still runs after a cancel, reports this run and not the previous one.
            _errorCount = 0;
            _errorLine = new List<string>();
            _lineImported = 0;
            // A missing or unconfigured file cancels the run; the warning is shown through the
            // Dispatcher because this runs on the worker thread.
            if (path.IsNullOrEmpties() || (!File.Exists(path)))
            {
                e.Cancel = true;
                Dispatcher?.Invoke(() => new PopUp(TypePopUp.Warning, CynerenLabels._Labels.Labels.DeviceImportFileNotFound, this, TextBlockDictionary.H1_Standard).ShowEx());
                return;
            }

            string[] lines = File.ReadAllLines(path);
            List<ItemListLineModel> rows = new List<ItemListLineModel>();

            // An empty file returns with zero counts, so the completion handler reports 0 imported
            // lines.
            if (lines.Length == 0)
                return;

            double step = lines.Length == 0 ? 100 : 100d / lines.Length;
            var msgDictionary = MessageDictonaryManager.Instance();

            foreach (string line in lines)
            {
                try
                {
                    string barcode = "";
                    string qty = "";

                    bool cancellationPending = false;
                    // The cancellation flag is read through Dispatcher.Invoke. After a cancel each
                    // remaining line sets e.Cancel and is skipped, but the loop continues.
                    Dispatcher.Invoke(() => cancellationPending = _progressBarRole.CancellationPending);
                    if (!cancellationPending)
                    {
                        // Blank lines count as errors and still move the bar.
                        if (line.IsNullOrEmpties())
                        {
                            _errorCount++;
                            _errorLine.Add(line);
                            Dispatcher.Invoke(() => _progressBarRole.Inc(step));
                            continue;
                        }

                        barcode = DeviceHelper.GetBarcode(line, deviceType);
                        qty = DeviceHelper.GetQuantity(line, deviceType).ToString();

                        ItemListLineModel irm = new ItemListLineModel();

                        // For the CeDi device type the value read from the line is looked up as an
                        // item code; for the other types as a barcode.
                        ItemsFilter itemFilter = new ItemsFilter(false, false) { Barcode = deviceType == DeviceImportType.CeDi ? null : barcode, ItemCode = deviceType == DeviceImportType.CeDi ? barcode : null, WithItemCost = true };
                        var item = _service.GetItem(itemFilter)?.ItemModel;
                        if (item != null)
                        {
                            var currDoc = new DocumentLinesModel { DocLineType = DocumentLineType.DocumentLine, DocumentId = _currModel.ID, Description = item.Description, ItemId = item.ID, ItemCode = item.ItemCode };

                            currDoc.UnitPrice = item.ItemCost.FirstOrDefault(t => t.Warehouse.ID == _currModel.Warehouse.ID)?.AvgCost ?? 0;
                            // A quantity that does not parse becomes 1, so such a line counts as
                            // one piece.
                            currDoc.Quantity = qty.ToDoubleOrNull().GetValueOrDefault(1);
                            currDoc.TotalLineVat = currDoc.Quantity * currDoc.UnitPrice;
                            // Appended to the model's list; the grid is reloaded at the end of
                            // this method and again by the completion handler.
                            _currModel.DocLinesModel.Add(currDoc);
                            _lineImported++;
                        }
                        else
                        {
                            _errorCount++;
                            _errorLine.Add(line);
                        }
                    }
                    else
                    {
                        e.Cancel = true;
                    }

                    Dispatcher.Invoke(() => _progressBarRole.Inc(step, barcode + " " + qty));
                }
                catch (Exception ex)
                {
                    _errorCount++;
                    _errorLine.Add(line);
                    Logger.Error(ex);
                }
            }
            Dispatcher.Invoke(() =>
            {
                _dtgLine.ItemsSource = null;
                _dtgLine.ItemsSource = _currModel.DocLinesModel.ToList();

                updateHeader();
            });
        }

        /// <summary>
        /// Lets the user pick an imported buffer and loads its rows in a worker. When nothing is
        /// selected, including when the dialog is just closed, it shows the failure message.
        /// </summary>
        private void btnLoadFromBuffer_Click(object sender, RoutedEventArgs e)
        {
            DiscoveryImportMobile frm = new DiscoveryImportMobile(System.Windows.Controls.SelectionMode.Single, _client, ImportType.ConsignmentAccountingBuffer);
            frm.ShowEx();

            if (frm.SelectedItem != null)
            {
                _importDocumentModel = (ImportDocumentModel)frm.SelectedItem;
                _progressBarRole = new PopUpProgressBar(CynerenLabels._Labels.Labels.LoadFromImported, ((byte[])CynerenLabels._Labels.Labels.LoadDocLine_Img).ToBitmap(), false, true, false);
                _progressBarRole.DoWork += this.progressBarDoWorkFromBuffer;
                _progressBarRole.RunWorkerCompleted += this.progressBarRole_RunWorkerCompleted;
                _progressBarRole.StartWorker();
            }
            else
            {
                new PopUp(TypePopUp.AcceptOnly, CynerenLabels._Labels.Labels.OperationFailed, textBlockDictionary: TextBlockDictionary.H1_Standard).ShowEx();
            }
        }

        /// <summary>
        /// Loads the buffer rows that share the chosen document number. Each row's barcode is
        /// resolved to a view item, which fills a new DocumentLine with that quantity, normalized
        /// by updateRow. Unmatched rows are listed in _errors. On the UI thread the new lines are
        /// appended to the model's lines and the grid is bound to that same list. Any exception
        /// sets _bufferLoadFailed and cancels the run.
        /// </summary>
        private void progressBarDoWorkFromBuffer(object sender, DoWorkEventArgs e)
        {
            ImportModel[] model = null;
            try
            {
                // Reset at the start, so a failure from an earlier load is not reported again.
                _bufferLoadFailed = false;
                model = this._service.GetImportedBuffers(new ImportModelFilter(ImportType.ConsignmentAccountingBuffer, false, true) { DocumentCode = _importDocumentModel.DocumentNumber });

                if (model.Length == 0)
                {
                    new PopUp(TypePopUp.Warning, CynerenLabels._Labels.Labels.OperationFailed, this, TextBlockDictionary.H1_Standard).ShowEx();
                }

                double step = model.Length == 0 ? 100 : 100d / model.Length;

                var msgDictionary = MessageDictonaryManager.Instance();

                var items = new List<DocumentLinesModel>();

                _errors = new List<string>();

                foreach (var c in model)
                {
                    // Rows that are not ImportDocumentModel are ignored without an error entry.
                    if (c is ImportDocumentModel il)
                    {
                        if (!_progressBarRole.CancellationPending)
                        {
                            string err = $"{il.Barcode} - {il.Description}";

                            DocumentLinesModel dlm = new DocumentLinesModel();
                            dlm.DocLineType = DocumentLineType.DocumentLine;

                            // The view item is looked up by barcode alone, with ID and code passed
                            // as null.
                            var item = _service.GetViewItem(null, null, il.Barcode);

                            if (item != null)
                            {
                                updateLineFromItem(dlm, item);
                                // The imported quantity is set before the line is normalized, so
                                // the quantity is rounded and clamped, and the total reflects it.
                                dlm.Quantity = il.Quantity;
                                updateRow(dlm);

                                items.Add(dlm);
                            }
                            else
                            {
                                _errors.Add(err);
                            }

                            _progressBarRole.Inc(step, err);
                        }
                        else
                        {
                            e.Cancel = true;
                        }
                    }
                }

                Dispatcher.Invoke(() =>
                {
                    // New lines go after the model's current lines, which are those last copied
                    // from the grid by updateHeader, Validate or save.
                    _currModel.DocLinesModel = _currModel.DocLinesModel.Concat(items).ToList();

                    _dtgLine.ItemsSource = _currModel.DocLinesModel;

                    _currModel.DataChanged();

                    updateHeader();
                });
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                _bufferLoadFailed = true;
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Set by progressBarDoWorkFromBuffer when it throws and read by its completion handler,
        /// which checks this flag rather than e.Cancelled.
        /// </summary>
        private bool _bufferLoadFailed;

        /// <summary>
        /// Reports the buffer load: failure, success, or success with unmatched rows that can be
        /// saved to a text file. It then offers to delete the server buffer rows with the same
        /// document number used for the load.
        /// </summary>
        private void progressBarRole_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                if (_bufferLoadFailed)
                {
                    new PopUp(TypePopUp.AcceptOnly, CynerenLabels._Labels.Labels.OperationFailed, this).ShowEx();
                    return;
                }

                // _errors is filled by the worker of this run; a run that threw never reaches this
                // point, because of the check above.
                if (_errors.Any())
                {
                    new PopUp(TypePopUp.Warning, CynerenLabels._Labels.Labels.OperationCompletedWithErrors, this).ShowEx();

                    PopUp popUp = new PopUp(TypePopUp.YesOrNo, CynerenLabels._Labels.Labels.DoYouWantSaveErrors, this);
                    popUp.ShowEx();

                    if (popUp.DialogResult == true)
                    {
                        using (var saveFileDialog = new System.Windows.Forms.SaveFileDialog())
                        {
                            saveFileDialog.Filter = "Text (*.txt)|*.txt; |All files (*.*)|*.*";
                            saveFileDialog.RestoreDirectory = false;
                            saveFileDialog.FileName = "Errors";

                            if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                            {
                                File.WriteAllLines(saveFileDialog.FileName, _errors);
                            }
                        }


                        new PopUp(TypePopUp.MessageOfLowImportance, CynerenLabels._Labels.Labels.OperationDone, this).ShowEx();
                    }
                }
                else
                {
                    new PopUp(TypePopUp.MessageOfLowImportance, CynerenLabels._Labels.Labels.OperationDone, this).ShowEx();
                }

                if (_importDocumentModel != null)
                {
                    PopUp popUp = new PopUp(TypePopUp.YesOrNo, CynerenLabels._Labels.Labels.DoYouWantDeleteImport, this);
                    popUp.ShowEx();

                    if (popUp.DialogResult == true)
                    {
                        // The filter uses the same type and document number as the load.
                        if (_service.DeleteImportedBuffersFromFilter(new ImportModelFilter(ImportType.ConsignmentAccountingBuffer, false, false) { DocumentCode = _importDocumentModel.DocumentNumber }))
                        {
                            new PopUp(TypePopUp.MessageOfLowImportance, CynerenLabels._Labels.Labels.OperationDone, this).ShowEx();
                        }
                        else
                        {
                            new PopUp(TypePopUp.AcceptOnly, CynerenLabels._Labels.Labels.OperationFailed, this).ShowEx();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                new PopUp(TypePopUp.AcceptOnly, CynerenLabels._Labels.Labels.OperationFailed, this).ShowEx();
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
