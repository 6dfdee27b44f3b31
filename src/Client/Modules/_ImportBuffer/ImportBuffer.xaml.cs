/*
 * Shows the import buffer rows of one import type in an editable grid and writes the user's
 * changes back through the service; the user can filter, edit, delete and change the state of
 * rows. The import type given to the constructor decides which filter controls CreateFastTabFilter
 * builds and which columns InitColumnsBinding adds. GetFilter and ClearFieldFilter then read or
 * reset whichever of those controls exist. AfterLoad fills a Repeater with a first load filtered
 * only by import type, and search, delete and save refill it from GetFilter. Grid edits, row
 * commits and the change-state dialog all add rows to a shared pending list; save sends that list
 * to UpdateImportedBuffers and clears it only on success.
 */
using Client.Modules._ImportBuffer;
using Client.Services;
using Common;
using Common.BindingConverter;
using Common.Enum;
using Common.GlobalProperties;
using Common.Helper;
using Common.Helper.Extention;
using Common.Model;
using Common.Model.Filter;
using Common.Model.Imports;
using Common.Service.ServiceHelper;
using Common.StringFormat;
using CR_ClientManagerService;
using SolteRel.Utility;
using CynerenLabels._Labels;
using _Labels = CynerenLabels._Labels;
using StandardHelper.Enum;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using VisualApplicationFramework;
using VisualApplicationFramework.Controls.CustomControl;
using VisualApplicationFramework.Controls.CustomControl.CustomDateColums;
using Xceed.Wpf.Toolkit.Primitives;
using static Common.Helper.FilterHelper;

namespace Client.Modules._ImportBuffer
{
    /// <summary>
    /// Logique d'interaction pour ImportBuffer.xaml
    /// </summary>
    public partial class ImportBuffer : PageAncestralNavigator
    {
        #region Attributes


        /// <summary>
        /// Filter controls. CreateFastTabFilter creates the import-state combo and both import-date
        /// pickers for every import type. It creates the rest only for particular types, and they
        /// stay null otherwise, which is why GetFilter and ClearFieldFilter test each one before
        /// use.
        /// </summary>
        private ComboBox _cmbImportState;
        private ComboBox _cmbPromoType;
        private ComboBox _cmbImportItemType;
        private Xceed.Wpf.Toolkit.CheckComboBox _cmbDepartment;
        /// <summary>
        /// Built in the constructor around _client. Every data call on this page goes through it:
        /// buffers, departments, items, item saves, updates and deletes.
        /// </summary>
        private Service _service;
        /// <summary>
        /// Kept alongside _service because the item wizard opened from the Promos zoom button is
        /// given both the client and the service.
        /// </summary>
        private ClientManagerService _client;

        /// <summary>
        /// Rows of the first load in AfterLoad and the list the Repeater starts from. Later
        /// searches hand the Repeater new lists instead of changing this one.
        /// </summary>
        private List<ImportModel> _importModels;
        /// <summary>
        /// Fixed for the page's lifetime. It chooses the filter controls and the grid columns, and
        /// it is the type sent in every ImportModelFilter.
        /// </summary>
        private ImportType _importType;

        private Button _btnClose;
        private Button _btnDelete;
        private Button _btnSave;
        private Button _btnChangeState;
        /// <summary>
        /// Holds the grid of rows. GetSelectedRow supplies the rows for delete and change state,
        /// and Refresh replaces the rows after search, clear, delete and save.
        /// </summary>
        private Repeater<ImportModel> _repeater;
        private DataGridColumnButtonCustom _deleteBtn;
        private DatePicker _dtpFrom;
        private DatePicker _dtpTo;
        private DatePicker _dtpDateDoc;
        private TextBox _txtItemCode;
        private TextBox _txtBarcode;
        private TextBox _txtDescription;
        private TextBox _txtDocumentCode;
        private TextBox _txtPromoCode;

        /// <summary>
        /// Rows edited since the last successful save or delete, with no duplicates because
        /// markToUpdate checks before adding. The save and close handlers look at its count, and
        /// only a successful save or delete empties it.
        /// </summary>
        private List<ImportModel> _listToUpdate;
        /// <summary>
        /// The grid handed to InitColumnsBinding, kept so save can commit an open row edit before
        /// sending updates. It is null until InitColumnsBinding has run.
        /// </summary>
        private DataGridCustom _dataGridLine;
        #endregion

        #region Constructors

        /// <summary>
        /// Stores the client and import type and builds the service. The pending list is created
        /// here so the edit handlers and the save and close buttons can use it from the first event
        /// on. The base receives the title, logo, page name and the add and delete permission
        /// delegates.
        /// </summary>
        public ImportBuffer(string namePage, ClientManagerService client, ImportType importType, string pageTitle, Bitmap pageLogo) : 
            base(pageTitle, pageLogo, namePage, new CanAdd(UtilityModules.CanAdd), new CanDelete(UtilityModules.CanDelete))
        {
            InitializeComponent();
            this._client = client;
            this._service = new Service(_client);
            this._importType = importType;
            _listToUpdate = new List<ImportModel>();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Loads the buffers of this import type with a filter built from the type alone, ignoring
        /// the filter controls. It then wraps the rows in a Repeater and adds it to DetailBlock.
        /// InitColumnsBinding is passed to the Repeater as the delegate that sets up the columns of
        /// the grid it shows.
        /// </summary>
        protected override void AfterLoad(object sender, EventArgs e)
        {
            base.AfterLoad(sender, e);
            _importModels = new List<ImportModel>(_service.GetImportedBuffers(new ImportModelFilter(_importType, false, false)));
            _repeater = new Repeater<ImportModel>(_importModels, InitColumnsBinding);
            DetailBlock.Children.Add(_repeater);

        }
        #region CreateButton

        /// <summary>
        /// Adds the six toolbar buttons in display order: search, clear, save, delete, change state
        /// and close. _btnSearch and _btnClear are inherited fields, and the other four are this
        /// page's own. All six use the same button, image and label dictionaries.
        /// </summary>
        protected override void CreateButton(WrapPanel wrapPanel)
        {
            _btnSearch = CiD.AddButton(wrapPanel, _Labels.Labels.Search, _Labels.Labels.Search_Img, ButtonDictionary.PageAccounting,
                ImageDictionary.PageImportBufferAncestralNavigator, LabelDictionary.PageRestoAncestralNavigator);
            _btnSearch.Click += btnSearchClick;
            // As the WPF default button, search is triggered by Enter anywhere on the page.
            _btnSearch.IsDefault = true;

            _btnClear = CiD.AddButton(wrapPanel, _Labels.Labels.Clear, _Labels.Labels.Clear_Img, ButtonDictionary.PageAccounting,
                ImageDictionary.PageImportBufferAncestralNavigator, LabelDictionary.PageRestoAncestralNavigator);
            _btnClear.Click += btnClearClick;



            _btnSave = CiD.AddButton(wrapPanel, _Labels.Labels.Save, _Labels.Labels.Save_Img, ButtonDictionary.PageAccounting,
                ImageDictionary.PageImportBufferAncestralNavigator, LabelDictionary.PageRestoAncestralNavigator);
            _btnSave.Click += btnSaveClick;

            _btnDelete = CiD.AddButton(wrapPanel, _Labels.Labels.Delete, _Labels.Labels.Delete_Img, ButtonDictionary.PageAccounting,
                ImageDictionary.PageImportBufferAncestralNavigator, LabelDictionary.PageRestoAncestralNavigator);
            _btnDelete.Click += btnDeleteTopClick;

            _btnChangeState = CiD.AddButton(wrapPanel, _Labels.Labels.ChangeStatus, _Labels.Labels.ChangeStatus_Img,
                ButtonDictionary.PageAccounting, ImageDictionary.PageImportBufferAncestralNavigator,
                LabelDictionary.PageRestoAncestralNavigator);
            _btnChangeState.Click += btnChangeStateClick;

            _btnClose = CiD.AddButton(wrapPanel, _Labels.Labels.Close, _Labels.Labels.Close_Img, ButtonDictionary.PageAccounting,
                ImageDictionary.PageImportBufferAncestralNavigator, LabelDictionary.PageRestoAncestralNavigator);
            _btnClose.Click += btnCloseClick;

        }
        #endregion
        #region CreateFastTabFilter
        /// <summary>
        /// Builds the filter bar. The import-state combo and the from and to import dates are added
        /// for every type, and each branch then adds the controls that fit its rows. Types without
        /// a branch, such as the terminal types, get only these three shared controls. A control
        /// reused across branches always feeds the same filter field in GetFilter, whatever its
        /// caption says.
        /// </summary>
        protected override void CreateFastTabFilter(WrapPanel wrapPanel)
        {
            _cmbImportState = CiD.AddComboBox(wrapPanel, _Labels.Labels.ImportState,
      LabelDictionary.PageAccounting20, ComboboxDictionary.PageAccounting);
            CiD.AddSourceEnum(_cmbImportState, typeof(ImportState));

            _dtpFrom = CiD.AddDatePicker(wrapPanel, _Labels.Labels.FromDate,
                LabelDictionary.PageAccounting20, DatePickerDictionary.PageAccounting);
            _dtpTo = CiD.AddDatePicker(wrapPanel, _Labels.Labels.ToDate,
                LabelDictionary.PageAccounting20, DatePickerDictionary.PageAccounting);
            if (_importType == ImportType.Items)
            {
                // Departments are fetched only for Items, before the controls are laid out. The
                // list feeds the department check combo, whose selected items GetFilter later
                // reads as DepartmentModel.
                var departments = _service.GetDepartments(new DepartmentFilter("", null, false, false));
                _txtItemCode = CiD.AddTextBox(wrapPanel, _Labels.Labels.ItemCode, TextBoxDictionary.PageAccounting,
                  LabelDictionary.PageAccounting20);
                _txtDescription = CiD.AddTextBox(wrapPanel, _Labels.Labels.Description, TextBoxDictionary.PageAccounting,
                    LabelDictionary.PageAccounting20);
                _cmbDepartment = CiD.AddCheckComboBox(wrapPanel, _Labels.Labels.Department,
                   LabelDictionary.PageAccounting20, CiD.CheckComboBoxDictionary.PageAccounting);
                CiD.AddSource(_cmbDepartment, departments, "ID", "Department");
                _cmbImportItemType = CiD.AddComboBox(wrapPanel, _Labels.Labels.ImportType,
                                                   LabelDictionary.PageAccounting20, ComboboxDictionary.PageAccounting);
                // The import item type combo is filled from the ImportItemType enum, and GetFilter
                // sends its pick as filter.ImportItemType.
                CiD.AddSourceEnum(_cmbImportItemType, typeof(ImportItemType));

            }
            else if (_importType == ImportType.Barcodes)
            {

                // Barcodes adds a barcode box between item code and description; the barcode box
                // is the only source of filter.Barcode.
                _txtItemCode = CiD.AddTextBox(wrapPanel, _Labels.Labels.ItemCode, TextBoxDictionary.PageAccounting,
                  LabelDictionary.PageAccounting20);
                _txtBarcode = CiD.AddTextBox(wrapPanel, _Labels.Labels.Barcode, TextBoxDictionary.PageAccounting,
                               LabelDictionary.PageAccounting20);
                _txtDescription = CiD.AddTextBox(wrapPanel, _Labels.Labels.Description, TextBoxDictionary.PageAccounting,
                    LabelDictionary.PageAccounting20);
            }

            else if (_importType == ImportType.Documents)
            {
                // For Documents the item-code box is captioned Reference, but GetFilter still puts
                // its text in filter.ItemCode.
                _txtItemCode = CiD.AddTextBox(wrapPanel, _Labels.Labels.Reference, TextBoxDictionary.PageAccounting,
                  LabelDictionary.PageAccounting20);
                _txtDescription = CiD.AddTextBox(wrapPanel, _Labels.Labels.Description, TextBoxDictionary.PageAccounting,
                     LabelDictionary.PageAccounting20);
                // _dtpDateDoc exists only for Documents, and GetFilter sends its date as
                // filter.DateDoc.
                _dtpDateDoc = CiD.AddDatePicker(wrapPanel, _Labels.Labels.DateDoc,
                 LabelDictionary.PageAccounting20, DatePickerDictionary.PageAccounting);
                _txtDocumentCode = CiD.AddTextBox(wrapPanel, _Labels.Labels.DocumentCode, TextBoxDictionary.PageAccounting,
            LabelDictionary.PageAccounting20);
            }
            else if (_importType == ImportType.Promos)
            {
                // Promos adds a promo code box and a promo type combo filled from the PromoType
                // enum, read into PromoCode and PromoType.
                _txtPromoCode = CiD.AddTextBox(wrapPanel, _Labels.Labels.PromoCode, TextBoxDictionary.PageAccounting,
          LabelDictionary.PageAccounting20);
                _cmbPromoType = CiD.AddComboBox(wrapPanel, _Labels.Labels.PromoType,
                                                  LabelDictionary.PageAccounting20, ComboboxDictionary.PageAccounting);
                CiD.AddSourceEnum(_cmbPromoType, typeof(PromoType));

            }
        }
        #endregion
        #region CreateVirtualNavigator
        /// <summary>
        /// Left empty because this page has no virtual navigator; GetVirtualNavigator returns null
        /// to match.
        /// </summary>
        protected override void CreateVirtualNavigator()
        {

        }
        #endregion


        #region InitColumnsBinding
        /// <summary>
        /// Sets up the grid for the page's import type. Every type gets a selection check box, the
        /// import date and the import type, and each branch then adds the columns of its row
        /// subtype. Most columns get a filter factory of the form t =&gt; q =&gt; FilterCust(...).
        /// Given the column's filter parameters in t, the factory returns a predicate over one row,
        /// casting that row to the subtype the branch expects. After the columns, the method hooks
        /// the events that fill the pending list and the row colouring.
        /// </summary>
        protected override void InitColumnsBinding(DataGridCustom gridView)
        {
            // Stored so save can commit an open row edit on this grid before sending updates.
            _dataGridLine = gridView;
            var messageDictonaryManager = global::Common.MessageDictionary.MessageDictonaryManager.Instance();
            // The first column binds Selected as a 30-pixel check box and hands it the base page's
            // SelectorHandler.
            gridView.Columns.Add(new DataGridCheckBoxColumnCustom("Selected", "",new DataGridLength(30, DataGridLengthUnitType.Pixel), false, true, gridView, base.SelectorHandler, 0, null, null, false));
            gridView.Columns.Add(new DataGridColumnTxt("DateImport", _Labels.Labels.EntryDate,
         new DataGridLength(1, DataGridLengthUnitType.Star), true, Common.StringFormat.LR_StringFormat.YearMonthDay, BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged));
            // Enum columns compare the row's enum as an int, through ToInt, with the filter
            // values. This matches the Display/Value source built from the same enum.
            gridView.Columns.Add(new DataGridComboBoxColumnCustom("ImportType", _Labels.Labels.ImportType,
                CiD.GetSourceEnum(typeof(ImportType)), "Display", "Value",
                new DataGridLength(1, DataGridLengthUnitType.Star), true, new BindConvKeyValueCmb(typeof(ImportType)),
                 BindingMode.TwoWay, 0, UpdateSourceTrigger.PropertyChanged, gridView, t =>
                         q => FilterCust(((q as ImportModel).ImportType).ToInt(), t.Item1, t.Item2), typeof(ImportType)));
            // Items rows are ImportItemModel. Description, Price, PxC and VatValue are two-way
            // with LostFocus, so a typed value reaches the model when the cell loses focus. The
            // import-state combo further down uses PropertyChanged, so each pick reaches the model
            // at once.
            if (_importType == ImportType.Items)
            {
                gridView.Columns.Add(new DataGridColumnTxt("Reference", _Labels.Labels.Reference,
                    new DataGridLength(1, DataGridLengthUnitType.Star), gridView, t =>
                             q => FilterCust((q as ImportItemModel).Reference, t.Item1, t.Item2)));
                gridView.Columns.Add(new DataGridColumnTxt("Description", _Labels.Labels.Description,
                    new DataGridLength(2, DataGridLengthUnitType.Star), gridView, t =>
                             q => FilterCust((q as ImportItemModel).Description, t.Item1, t.Item2),
                    false, null, BindingMode.TwoWay, UpdateSourceTrigger.LostFocus));


                gridView.Columns.Add(new DataGridColumnTxt("Price", _Labels.Labels.Price,
                              new DataGridLength(0.8, DataGridLengthUnitType.Star), gridView, t =>
                                      q => FilterCust((q as ImportItemModel).Price, t.Item1, t.Item2),
                              false, LR_StringFormat.CurrencyDateGridColumn, BindingMode.TwoWay, UpdateSourceTrigger.LostFocus));

                // OldPrice is bound two-way with no trigger and carries true where Price carries
                // false. The same true flag appears on Department, LastCost and MarginPerc.
                gridView.Columns.Add(new DataGridColumnTxt("OldPrice", _Labels.Labels.OldPrice,
                              new DataGridLength(0.8, DataGridLengthUnitType.Star), gridView, t =>
                                      q => FilterCust((q as ImportItemModel).OldPrice, t.Item1, t.Item2),
                              true, LR_StringFormat.CurrencyDateGridColumn, BindingMode.TwoWay));

                gridView.Columns.Add(new DataGridColumnTxt("PxC", _Labels.Labels.PxC,
                    new DataGridLength(0.5, DataGridLengthUnitType.Star), gridView, t =>
                            q => FilterCust((q as ImportItemModel).PxC, t.Item1, t.Item2),
                    false, null, BindingMode.TwoWay, UpdateSourceTrigger.LostFocus));

                gridView.Columns.Add(new DataGridColumnTxt("UM", _Labels.Labels.UM,
                    new DataGridLength(0.5, DataGridLengthUnitType.Star)));

                // VatValue is shown with the Percentage format and bound through
                // BindConvPercToDouble. The Documents branch sets up its VatValue column the same
                // way.
                gridView.Columns.Add(new DataGridColumnTxt("VatValue", _Labels.Labels.VatValue,
                    new DataGridLength(0.5, DataGridLengthUnitType.Star), gridView, t =>
                            q => FilterCust((q as ImportItemModel).VatValue, t.Item1, t.Item2),
                             false, LR_StringFormat.Percentage, BindingMode.TwoWay, UpdateSourceTrigger.LostFocus, converter: new BindConvPercToDouble()));
                gridView.Columns.Add(new DataGridColumnTxt("Department", _Labels.Labels.Department,
                    new DataGridLength(0.5, DataGridLengthUnitType.Star), gridView, t =>
                            q => FilterCust((q as ImportItemModel).Department, t.Item1, t.Item2), true));
                gridView.Columns.Add(new DataGridColumnTxt("LastCost", _Labels.Labels.LastCost,
                    new DataGridLength(0.8, DataGridLengthUnitType.Star), gridView, t =>
                            q => FilterCust((q as ImportItemModel).LastCost, t.Item1, t.Item2),
                    true, LR_StringFormat.CurrencyDateGridColumn));
                gridView.Columns.Add(new DataGridColumnTxt("MarginPerc", _Labels.Labels.MarginPerc,
                    new DataGridLength(0.8, DataGridLengthUnitType.Star), gridView, t =>
                            q => FilterCust((q as ImportItemModel).MarginPerc, t.Item1, t.Item2),
                    true, LR_StringFormat.Percentage));

                // The import-state combo has no filter factory. It and the ErrorCount and
                // ErrorMessage columns close the column sets of the Items, Barcodes, Documents and
                // Promos branches.
                gridView.Columns.Add(new DataGridComboBoxColumnCustom("ImportState", _Labels.Labels.ImportState,
                    CiD.GetSourceEnum(typeof(ImportState)), "Display", "Value",
                    new DataGridLength(1, DataGridLengthUnitType.Star), false, new BindConvKeyValueCmb(typeof(ImportState)),
                    BindingMode.TwoWay, 0, UpdateSourceTrigger.PropertyChanged));
                gridView.Columns.Add(new DataGridColumnTxt("ErrorCount", _Labels.Labels.ErrorCount,
                      new DataGridLength(1, DataGridLengthUnitType.Star), true));
                gridView.Columns.Add(new DataGridColumnTxt("ErrorMessage", _Labels.Labels.ErrorMessage,
                       new DataGridLength(1, DataGridLengthUnitType.Star), true));
            }
            else if (_importType == ImportType.Barcodes)
            {
                // Barcodes rows are ImportBarcodeModel. Only Barcode has a two-way LostFocus
                // binding, and Multiplier is shown under the PxC caption.
                gridView.Columns.Add(new DataGridColumnTxt("Barcode", _Labels.Labels.Barcode,
                    new DataGridLength(1, DataGridLengthUnitType.Star), gridView, t =>
                          q => FilterCust((q as ImportBarcodeModel).Barcode, t.Item1, t.Item2),
                    false, null, BindingMode.TwoWay, UpdateSourceTrigger.LostFocus));
                gridView.Columns.Add(new DataGridColumnTxt("Reference", _Labels.Labels.Reference,
                    new DataGridLength(1, DataGridLengthUnitType.Star), gridView, t =>
                          q => FilterCust((q as ImportBarcodeModel).Reference, t.Item1, t.Item2)));
                gridView.Columns.Add(new DataGridColumnTxt("Description", _Labels.Labels.Description,
                    new DataGridLength(2, DataGridLengthUnitType.Star), gridView, t =>
                          q => FilterCust((q as ImportBarcodeModel).Description, t.Item1, t.Item2)));
                gridView.Columns.Add(new DataGridColumnTxt("Multiplier", _Labels.Labels.PxC,
                    new DataGridLength(0.5, DataGridLengthUnitType.Star), gridView, t =>
                         q => FilterCust((q as ImportBarcodeModel).Multiplier, t.Item1, t.Item2)));


                gridView.Columns.Add(new DataGridColumnTxt("UM", _Labels.Labels.UM,
                   new DataGridLength(0.5, DataGridLengthUnitType.Star)));
                gridView.Columns.Add(new DataGridComboBoxColumnCustom("ImportState", _Labels.Labels.ImportState,
     CiD.GetSourceEnum(typeof(ImportState)), "Display", "Value",
     new DataGridLength(1, DataGridLengthUnitType.Star), false, new BindConvKeyValueCmb(typeof(ImportState)),
              BindingMode.TwoWay, 0, UpdateSourceTrigger.PropertyChanged));
                gridView.Columns.Add(new DataGridColumnTxt("ErrorCount", _Labels.Labels.ErrorCount,
                      new DataGridLength(1, DataGridLengthUnitType.Star), true));
                gridView.Columns.Add(new DataGridColumnTxt("ErrorMessage", _Labels.Labels.ErrorMessage,
                       new DataGridLength(1, DataGridLengthUnitType.Star), true));
            }
            else if (_importType == ImportType.Documents)
            {
                // Date columns pass a third filter parameter, t.Item3, to FilterCust, which text
                // and number columns do not. Expiration here, the Promos FromDate and ToDate, and
                // the TerminalReceipt Expiration follow the same pattern.
                gridView.Columns.Add(new DataGridColumnTxt("DateDocument", _Labels.Labels.Date,
                       new DataGridLength(0.8, DataGridLengthUnitType.Star), gridView,
                    t => q => FilterCust((q as ImportDocumentModel).DateDocument, t.Item1, t.Item2, t.Item3)
        ,
                    true, LR_StringFormat.YearMonthDay));


                gridView.Columns.Add(new DataGridColumnTxt("DocumentNumber", _Labels.Labels.DocumentCode,
                    new DataGridLength(1, DataGridLengthUnitType.Star), gridView, t =>
                       q => FilterCust((q as ImportDocumentModel).DocumentNumber, t.Item1, t.Item2)));

                gridView.Columns.Add(new DataGridColumnTxt("Reference", _Labels.Labels.Reference,
        new DataGridLength(1, DataGridLengthUnitType.Star), gridView, t =>
              q => FilterCust((q as ImportDocumentModel).Reference, t.Item1, t.Item2)));
                gridView.Columns.Add(new DataGridColumnTxt("Description", _Labels.Labels.Description,
                    new DataGridLength(2, DataGridLengthUnitType.Star), gridView, t =>
                          q => FilterCust((q as ImportDocumentModel).Description, t.Item1, t.Item2)));

                gridView.Columns.Add(new DataGridColumnTxt("PxC", _Labels.Labels.PxC,
                    new DataGridLength(0.5, DataGridLengthUnitType.Star), gridView, t =>
                         q => FilterCust((q as ImportDocumentModel).PxC, t.Item1, t.Item2)));

                gridView.Columns.Add(new DataGridColumnTxt("Price", _Labels.Labels.Price,
                   new DataGridLength(0.5, DataGridLengthUnitType.Star), gridView, t =>
                      q => FilterCust((q as ImportDocumentModel).Price, t.Item1, t.Item2),
                   false, LR_StringFormat.CurrencyDateGridColumn, BindingMode.TwoWay, UpdateSourceTrigger.LostFocus));

                gridView.Columns.Add(new DataGridColumnTxt("VatValue", _Labels.Labels.VatValue,
                   new DataGridLength(0.5, DataGridLengthUnitType.Star), gridView, t =>
                      q => FilterCust((q as ImportDocumentModel).VatValue, t.Item1, t.Item2),
                             false, LR_StringFormat.Percentage, BindingMode.TwoWay, UpdateSourceTrigger.LostFocus, converter: new BindConvPercToDouble()));

                gridView.Columns.Add(new DataGridColumnTxt("Quantity", _Labels.Labels.Quantity,
                   new DataGridLength(0.5, DataGridLengthUnitType.Star), gridView, t =>
                      q => FilterCust((q as ImportDocumentModel).Quantity, t.Item1, t.Item2),
                     false, null, BindingMode.TwoWay, UpdateSourceTrigger.LostFocus));

                // In Documents, UM is bound two-way with LostFocus. The Items and Barcodes
                // branches give UM only a name, caption and width.
                gridView.Columns.Add(new DataGridColumnTxt("UM", _Labels.Labels.UM,
                   new DataGridLength(0.5, DataGridLengthUnitType.Star), false, null, BindingMode.TwoWay, UpdateSourceTrigger.LostFocus));

                gridView.Columns.Add(new DataGridColumnTxt("Lot", _Labels.Labels.Lot,
                  new DataGridLength(1, DataGridLengthUnitType.Star), gridView, t =>
                         q => FilterCust((q as ImportDocumentModel).Lot, t.Item1, t.Item2)));

                gridView.Columns.Add(new DataGridColumnTxt("Expiration", _Labels.Labels.Expiration,
                    new DataGridLength(1, DataGridLengthUnitType.Star),
                    gridView, t =>
                           q => FilterCust((q as ImportDocumentModel).Expiration, t.Item1, t.Item2, t.Item3),
                      false, LR_StringFormat.YearMonthDay, BindingMode.TwoWay, UpdateSourceTrigger.LostFocus));


                gridView.Columns.Add(new DataGridComboBoxColumnCustom("ImportState", _Labels.Labels.ImportState,
     CiD.GetSourceEnum(typeof(ImportState)), "Display", "Value",
     new DataGridLength(1, DataGridLengthUnitType.Star), false, new BindConvKeyValueCmb(typeof(ImportState)),
              BindingMode.TwoWay, 0, UpdateSourceTrigger.PropertyChanged));

                gridView.Columns.Add(new DataGridColumnTxt("ErrorCount", _Labels.Labels.ErrorCount,
                     new DataGridLength(1, DataGridLengthUnitType.Star), true));
                gridView.Columns.Add(new DataGridColumnTxt("ErrorMessage", _Labels.Labels.ErrorMessage,
                      new DataGridLength(1, DataGridLengthUnitType.Star), true));
            }
            else if (_importType == ImportType.Promos)
            {
                // Promos rows are ImportPromoModel. PromoType gets an enum filter built like the
                // ImportType one, while PromoCategory is an enum combo with no filter factory.
                gridView.Columns.Add(new DataGridComboBoxColumnCustom("PromoType", _Labels.Labels.Type,
              CiD.GetSourceEnum(typeof(PromoType)), "Display", "Value",
              new DataGridLength(0.8, DataGridLengthUnitType.Star), true, new BindConvKeyValueCmb(typeof(PromoType)),
              BindingMode.TwoWay, 0, UpdateSourceTrigger.PropertyChanged, gridView, t =>
                      q => FilterCust(((q as ImportPromoModel).PromoType).ToInt(), t.Item1, t.Item2), typeof(PromoType)));
                gridView.Columns.Add(new DataGridComboBoxColumnCustom("PromoCategory", _Labels.Labels.PromoCategory,
           CiD.GetSourceEnum(typeof(PromoCategory)), "Display", "Value",
           new DataGridLength(0.8, DataGridLengthUnitType.Star), true, new BindConvKeyValueCmb(typeof(PromoCategory)),
           BindingMode.TwoWay, 0, UpdateSourceTrigger.PropertyChanged));

                gridView.Columns.Add(new DataGridColumnTxt("Reference", _Labels.Labels.Reference,
                    new DataGridLength(1, DataGridLengthUnitType.Star), gridView, t =>
                          q => FilterCust((q as ImportPromoModel).Reference, t.Item1, t.Item2)));

                gridView.Columns.Add(new DataGridColumnTxt("Description", _Labels.Labels.Description,
                    new DataGridLength(2, DataGridLengthUnitType.Star), gridView, t =>
                          q => FilterCust((q as ImportPromoModel).Description, t.Item1, t.Item2)));

                gridView.Columns.Add(new DataGridColumnTxt("FromDate", _Labels.Labels.FromDate,
                                  new DataGridLength(0.8, DataGridLengthUnitType.Star),
                                  gridView, t =>
                                         q => FilterCust((q as ImportPromoModel).FromDate, t.Item1, t.Item2, t.Item3),
                                    true, LR_StringFormat.YearMonthDay));
                gridView.Columns.Add(new DataGridColumnTxt("ToDate", _Labels.Labels.ToDate,
                                  new DataGridLength(0.8, DataGridLengthUnitType.Star),
                                  gridView, t =>
                                         q => FilterCust((q as ImportPromoModel).ToDate, t.Item1, t.Item2, t.Item3),
                                    true, LR_StringFormat.YearMonthDay));

                // Price is two-way with LostFocus, while PricePromo gets only a display format and
                // the true flag.
                gridView.Columns.Add(new DataGridColumnTxt("Price", _Labels.Labels.Price,
                  new DataGridLength(0.8, DataGridLengthUnitType.Star), gridView, t =>
                      q => FilterCust((q as ImportPromoModel).Price, t.Item1, t.Item2),
                      false, LR_StringFormat.CurrencyDateGridColumn, BindingMode.TwoWay, UpdateSourceTrigger.LostFocus));

                gridView.Columns.Add(new DataGridColumnTxt("PricePromo", _Labels.Labels.PricePromo,
                  new DataGridLength(0.8, DataGridLengthUnitType.Star), gridView, t =>
                      q => FilterCust((q as ImportPromoModel).PricePromo, t.Item1, t.Item2),
                      true, LR_StringFormat.CurrencyDateGridColumn));

                // The PromoCode column is captioned SellPromoCode.
                gridView.Columns.Add(new DataGridColumnTxt("PromoCode", _Labels.Labels.SellPromoCode,
                     new DataGridLength(0.5, DataGridLengthUnitType.Star), gridView, t =>
                         q => FilterCust((q as ImportPromoModel).PromoCode, t.Item1, t.Item2)));


                gridView.Columns.Add(new DataGridColumnTxt("Take", _Labels.Labels.Take,
                   new DataGridLength(0.5, DataGridLengthUnitType.Star), gridView, t =>
                      q => FilterCust((q as ImportPromoModel).Take, t.Item1, t.Item2)));
                gridView.Columns.Add(new DataGridColumnTxt("Buy", _Labels.Labels.Buy,
                   new DataGridLength(0.5, DataGridLengthUnitType.Star), gridView, t =>
                      q => FilterCust((q as ImportPromoModel).Buy, t.Item1, t.Item2)));
                gridView.Columns.Add(new DataGridColumnTxt("ExtraPoint", _Labels.Labels.ExtraPoint,
                   new DataGridLength(0.5, DataGridLengthUnitType.Star), gridView, t =>
                       q => FilterCust((q as ImportPromoModel).ExtraPoint, t.Item1, t.Item2)));




                gridView.Columns.Add(new DataGridComboBoxColumnCustom("ImportState", _Labels.Labels.ImportState,
                    CiD.GetSourceEnum(typeof(ImportState)), "Display", "Value",
                    new DataGridLength(1, DataGridLengthUnitType.Star), false, new BindConvKeyValueCmb(typeof(ImportState)),
                    BindingMode.TwoWay, 0, UpdateSourceTrigger.PropertyChanged));

                gridView.Columns.Add(new DataGridColumnTxt("ErrorCount", _Labels.Labels.ErrorCount,
                      new DataGridLength(1, DataGridLengthUnitType.Star), true));
                gridView.Columns.Add(new DataGridColumnTxt("ErrorMessage", _Labels.Labels.ErrorMessage,
                       new DataGridLength(1, DataGridLengthUnitType.Star), true));


                // A 50-pixel zoom button column, added only for Promos, opens the item wizard for
                // the line in gridView.SelectedItem.
                var zoomBtn = new DataGridColumnButtonCustom(_Labels.Labels.Zoom_Img, new DataGridLength(50, DataGridLengthUnitType.Pixel),
    ButtonDictionary.PageDatagridAncestralNavigator, false, null);
                gridView.Columns.Add(zoomBtn);
                // With a promo line selected, the handler searches items by the line's supplier id
                // and reference and takes the first match, or null. A match opens the wizard on
                // that item, and no match calls zoomNewItem prefilled from the line. If no promo
                // line is selected, zoomNewItem opens a blank item.
                zoomBtn.OnClick += delegate
                {
                    if (gridView.SelectedItem is ImportPromoModel currLine)
                    {

                        var item = _service.GetItems(new ItemsFilter(false, false, true)
                        { SuppID = currLine.SupplierId, Reference = currLine.Reference }).ItemModels.FirstOrDefault();
                        if (item != null)
                        {
                            // The wizard title joins the item code and short description with " -
                            // ". For example, code A12 and description Milk 1L give "A12 - Milk
                            // 1L".
                            var newItem = new _Items.Wizard.Wizard_Item(item, item.ItemCode + " - " + item.ShortDescription, _client, _service);
                            var pageEditItem = new PageWizard(this, newItem, _Labels.Labels.Items, _Labels.Labels.Items_Img, new CanSave(UtilityModules.CanSave),
                                false, WindowsDictionary.PageSimpleItemWizard);
                            // ShowDialog returns a nullable bool and Value reads it directly. Only
                            // a true result goes on to save.
                            if (pageEditItem.ShowDialog().Value)
                            {
                                // When TryGetModel succeeds, item is overwritten with the wizard's
                                // model. A false AddOrUpdateItem result shows an error popup, and
                                // the grid is not refreshed either way.
                                if (pageEditItem.TryGetModel<ItemModel>(out item))
                                {
                                    ResponseModel rm = _service.AddOrUpdateItem(item);
                                    if (!rm.Result)
                                    {
                                        new PopUp(TypePopUp.Error, _Labels.Labels.AddOrUpdateError, this).ShowEx();
                                    }
                                }
                            }
                        }
                        else
                        {
                            zoomNewItem(currLine);
                        }
                    }
                    else
                    {
                        zoomNewItem(null);
                    }

                };
            }
            else if (_importType == ImportType.TerminalReceipt)
            {
                // TerminalReceipt rows are read as ImportDocumentModel and get no import-state,
                // error or zoom columns. Only Description has a two-way LostFocus binding.
                gridView.Columns.Add(new DataGridColumnTxt("DocumentNumber", _Labels.Labels.Code,
                    new DataGridLength(1, DataGridLengthUnitType.Star), gridView, t =>
                       q => FilterCust((q as ImportDocumentModel).DocumentNumber, t.Item1, t.Item2)));
                gridView.Columns.Add(new DataGridColumnTxt("Barcode", _Labels.Labels.Barcode,
                    new DataGridLength(1, DataGridLengthUnitType.Star), gridView, t =>
                       q => FilterCust((q as ImportDocumentModel).Barcode, t.Item1, t.Item2)));
                gridView.Columns.Add(new DataGridColumnTxt("Reference", _Labels.Labels.Reference,
                    new DataGridLength(1, DataGridLengthUnitType.Star), gridView, t =>
                       q => FilterCust((q as ImportDocumentModel).Reference, t.Item1, t.Item2)));
                gridView.Columns.Add(new DataGridColumnTxt("Description", _Labels.Labels.Description,
                    new DataGridLength(2, DataGridLengthUnitType.Star), gridView, t =>
                       q => FilterCust((q as ImportDocumentModel).Description, t.Item1, t.Item2),
                    false, null, BindingMode.TwoWay, UpdateSourceTrigger.LostFocus));
                gridView.Columns.Add(new DataGridColumnTxt("Quantity", _Labels.Labels.Quantity,
                    new DataGridLength(0.5, DataGridLengthUnitType.Star), gridView, t =>
                       q => FilterCust((q as ImportDocumentModel).Quantity, t.Item1, t.Item2)));
                gridView.Columns.Add(new DataGridColumnTxt("Lot", _Labels.Labels.Lot,
                    new DataGridLength(1, DataGridLengthUnitType.Star), gridView, t =>
                       q => FilterCust((q as ImportDocumentModel).Lot, t.Item1, t.Item2)));
                gridView.Columns.Add(new DataGridColumnTxt("Expiration", _Labels.Labels.Expiration,
                    new DataGridLength(1, DataGridLengthUnitType.Star), gridView, t =>
                       q => FilterCust((q as ImportDocumentModel).Expiration, t.Item1, t.Item2, t.Item3),
                    true, LR_StringFormat.YearMonthDay));
                gridView.Columns.Add(new DataGridColumnTxt("CreatedBy", _Labels.Labels.CreateBy,
                    new DataGridLength(1, DataGridLengthUnitType.Star), gridView, t =>
                       q => FilterCust((q as ImportDocumentModel).CreatedBy, t.Item1, t.Item2)));
            }
            else if (_importType == ImportType.TerminalInventory
                || _importType == ImportType.TerminalTransfer
                || _importType == ImportType.TerminalOrder)
            {
                // Terminal inventory, transfer and order share one column set: the receipt set
                // without Lot and Expiration.
                gridView.Columns.Add(new DataGridColumnTxt("DocumentNumber", _Labels.Labels.Code,
                    new DataGridLength(1, DataGridLengthUnitType.Star), gridView, t =>
                       q => FilterCust((q as ImportDocumentModel).DocumentNumber, t.Item1, t.Item2)));
                gridView.Columns.Add(new DataGridColumnTxt("Barcode", _Labels.Labels.Barcode,
                    new DataGridLength(1, DataGridLengthUnitType.Star), gridView, t =>
                       q => FilterCust((q as ImportDocumentModel).Barcode, t.Item1, t.Item2)));
                gridView.Columns.Add(new DataGridColumnTxt("Reference", _Labels.Labels.Reference,
                    new DataGridLength(1, DataGridLengthUnitType.Star), gridView, t =>
                       q => FilterCust((q as ImportDocumentModel).Reference, t.Item1, t.Item2)));
                gridView.Columns.Add(new DataGridColumnTxt("Description", _Labels.Labels.Description,
                    new DataGridLength(2, DataGridLengthUnitType.Star), gridView, t =>
                       q => FilterCust((q as ImportDocumentModel).Description, t.Item1, t.Item2),
                    false, null, BindingMode.TwoWay, UpdateSourceTrigger.LostFocus));
                gridView.Columns.Add(new DataGridColumnTxt("Quantity", _Labels.Labels.Quantity,
                    new DataGridLength(0.5, DataGridLengthUnitType.Star), gridView, t =>
                       q => FilterCust((q as ImportDocumentModel).Quantity, t.Item1, t.Item2)));
                gridView.Columns.Add(new DataGridColumnTxt("CreatedBy", _Labels.Labels.CreateBy,
                    new DataGridLength(1, DataGridLengthUnitType.Star), gridView, t =>
                       q => FilterCust((q as ImportDocumentModel).CreatedBy, t.Item1, t.Item2)));
            }

            // Two routes mark a row for saving: RowEditEnding when a row edit ends, and
            // Binding.SourceUpdated when a binding inside the grid writes to its source. WPF
            // raises SourceUpdated only for bindings with NotifyOnSourceUpdated set, so
            // RowEditEnding also catches edits that do not raise it. markToUpdate drops the
            // duplicate when both fire for the same row.
            gridView.RowEditEnding += gridView_RowEditEnding;
            gridView.AddHandler(Binding.SourceUpdatedEvent, new EventHandler<DataTransferEventArgs>(gridView_SourceUpdated));

            // gl is read once and captured by the LoadingRow handler below, which takes its
            // IncreasePrice and LineConfirmNotClose brushes from it.
            GlobalProperty gl = GlobalProperty.Instance();

            // Colours Items rows by price movement. For example, OldPrice 2.50 and Price 2.80
            // gives the IncreasePrice brush; 2.80 to 2.50 gives LineConfirmNotClose; equal prices
            // give WhiteSmoke. Each branch returns so only one colour applies. The background is
            // cleared first, so rows with no OldPrice, and rows of other import types, get the
            // grid's default background instead of a recycled row's colour.
            gridView.LoadingRow += new EventHandler<DataGridRowEventArgs>((object ss, DataGridRowEventArgs ee) =>
            {
                ee.Row.ClearValue(Control.BackgroundProperty);
                if (ee.Row.Item is ImportItemModel itI)
                {

                    if (itI.OldPrice != null)
                    {
                        // With a null Price, both lifted comparisons are false, so such a row
                        // falls through to WhiteSmoke.
                        if (itI.OldPrice < itI.Price)
                        {
                            ee.Row.Background = gl.IncreasePrice;
                            return;
                        }
                        if (itI.OldPrice > itI.Price)
                        {
                            ee.Row.Background = gl.LineConfirmNotClose;
                            return;
                        }

                        ee.Row.Background = new SolidColorBrush(Colors.WhiteSmoke);
                        return;
                    }
                }
            });
        }

        /// <summary>
        /// Opens the item wizard on a new ItemModel titled NewItem. With a promo line, Reference
        /// fills both the item code and the single supplier reference, whose supplier id comes from
        /// the line, and Description fills both description fields. With null the model is empty.
        /// Confirming the wizard and getting a model back sends it to AddOrUpdateItem, and a false
        /// result shows an error popup.
        /// </summary>
        private void zoomNewItem(ImportPromoModel currLine)
        {
            ItemModel item;
            if (currLine != null)
            {
                item = new ItemModel()
                {
                    ItemCode = currLine.Reference,
                    Description = currLine.Description,
                    ShortDescription = currLine.Description,
                    SupplierReferences = new SupplierReferenceModel[]
                    {
                        new SupplierReferenceModel()
                        {
                         Reference = currLine.Reference,
                         SupplierId = currLine.SupplierId
                        }
                    }
                };


            }
            else
            {
                item = new ItemModel();


            }
            var newItem = new _Items.Wizard.Wizard_Item(item, _Labels.Labels.NewItem, _client, _service);
            var pageEditItem = new PageWizard(this, newItem, _Labels.Labels.Items, _Labels.Labels.Items_Img, new CanSave(UtilityModules.CanSave),
                false, WindowsDictionary.PageSimpleItemWizard);
            if (pageEditItem.ShowDialog().Value)
            {
                if (pageEditItem.TryGetModel<ItemModel>(out item))
                {
                    ResponseModel rm = _service.AddOrUpdateItem(item);
                    if (!rm.Result)
                    {
                        new PopUp(TypePopUp.Error, _Labels.Labels.AddOrUpdateError, this).ShowEx();

                    }


                }

            }
        }
        #endregion
        #region GetFilter
        /// <summary>
        /// Builds the search filter from the filter bar. Dispatcher.Invoke runs the body on the UI
        /// thread and blocks the caller until it returns, so the controls can be read from any
        /// thread. Each criterion is set only when its control exists and holds a value, and unset
        /// fields keep what the ImportModelFilter constructor gave them. The third constructor
        /// argument is true here but false in the first load in AfterLoad.
        /// </summary>
        protected override GenericFilter GetFilter()
        {
            return this.Dispatcher.Invoke(() =>
            {
                ImportModelFilter filter = new ImportModelFilter(_importType, false, true);
                if (_cmbImportState.SelectedValue != null)
                {
                    // A chosen state becomes a one-element array, so picking Ready gives {
                    // ImportState.Ready }. The selected value goes through ToInt and then ToEnum.
                    filter.ImportState = new ImportState[1]
                        { _cmbImportState.SelectedValue.ToInt().ToEnum<ImportState>() };
                }


                // Dates narrow the search only when picked. With only From set, filter.ToImport
                // stays as the constructor left it.
                if (_dtpFrom.SelectedDate.HasValue)
                {
                    filter.FromImport = _dtpFrom.SelectedDate;
                }

                if (_dtpTo.SelectedDate.HasValue)
                {
                    filter.ToImport = _dtpTo.SelectedDate;
                }

                // IsNullOrEmpties decides whether a box counts. The text is passed on unchanged,
                // without trimming.
                if (_txtBarcode != null
                && !_txtBarcode.Text.IsNullOrEmpties())
                {
                    filter.Barcode = _txtBarcode.Text;

                }
                if (_txtDescription != null
                   && !_txtDescription.Text.IsNullOrEmpties())
                {
                    filter.Description = _txtDescription.Text;

                }

                if (_txtItemCode != null
                   && !_txtItemCode.Text.IsNullOrEmpties())
                {
                    filter.ItemCode = _txtItemCode.Text;

                }

                if (_txtDocumentCode != null
                  && !_txtDocumentCode.Text.IsNullOrEmpties())
                {
                    filter.DocumentCode = _txtDocumentCode.Text;

                }
                if (_dtpDateDoc != null)
                {
                    if (_dtpDateDoc.SelectedDate.HasValue)
                    {
                        filter.DateDoc = _dtpDateDoc.SelectedDate;
                    }
                }
                if (_txtPromoCode != null
                  && !_txtPromoCode.Text.IsNullOrEmpties())
                {
                    filter.PromoCode = _txtPromoCode.Text;

                }
                // SelectedValue is already tested for null, so the ?. on the next line never
                // short-circuits.
                if (_cmbPromoType != null && _cmbPromoType.SelectedValue != null)
                {
                    filter.PromoType = _cmbPromoType.SelectedValue?.ToInt().ToEnum<PromoType>();
                }
                if (_cmbDepartment != null &&
                    _cmbDepartment.SelectedItems != null
                    && _cmbDepartment.SelectedItems.Count > 0)
                {
                    // Department ids come from the checked items cast to DepartmentModel. With
                    // none checked, Departments is left unset instead of getting an empty array.
                    filter.Departments = _cmbDepartment.SelectedItems.Cast<DepartmentModel>().Select(s => s.DepartmentID).ToArray();

                }
                if (_cmbImportItemType != null && _cmbImportItemType.SelectedValue != null)
                {
                    filter.ImportItemType = _cmbImportItemType.SelectedValue?.ToInt().ToEnum<ImportItemType>();
                }

                return filter;
            });

        }
        #endregion
        /// <summary>
        /// Disables search and clear, fetches the buffers that match GetFilter, gives the Repeater
        /// a new list and re-enables the buttons. If the service call throws, the error is logged,
        /// the buttons are re-enabled and the Repeater keeps its former rows. _listToUpdate is not
        /// touched.
        /// </summary>
        protected override void Search()
        {
            try
            {
                ButtonEnable(false);

                _repeater.Refresh(new List<ImportModel>(_service.GetImportedBuffers((ImportModelFilter)GetFilter())));

                ButtonEnable(true);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                ButtonEnable(true);
            }

        }
        #region ButtonEnable
        /// <summary>
        /// Queues the change on the dispatcher with BeginInvoke and returns without waiting, so it
        /// can be called from any thread. Queued calls run in the order they were made.
        /// CreateButton here does not add _btnExport, hence the null check.
        /// </summary>
        protected override void ButtonEnable(bool enable)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                _btnSearch.IsEnabled = enable;
                _btnClear.IsEnabled = enable;
                if (_btnExport != null)
                    _btnExport.IsEnabled = enable;
            }), new object[] { });
        }
        #endregion

        #region ClearFieldFilter
        /// <summary>
        /// Resets each filter control that exists for this import type, then shows an empty list
        /// without calling the service, so rows come back only with a search. The ?. covers a call
        /// made before AfterLoad has built the Repeater. Pending edits in _listToUpdate are kept.
        /// </summary>
        protected override void ClearFieldFilter()
        {
            if (_cmbImportState != null)
                _cmbImportState.SelectedValue = null;

            if (_dtpFrom != null)
                _dtpFrom.SelectedDate = null;

            if (_dtpTo != null)
                _dtpTo.SelectedDate = null;

            if (_dtpDateDoc != null)
                _dtpDateDoc.SelectedDate = null;

            if (_txtBarcode != null)
                _txtBarcode.Text = "";

            if (_txtDescription != null)
                _txtDescription.Text = "";

            if (_txtDocumentCode != null)
                _txtDocumentCode.Text = "";

            if (_txtItemCode != null)
                _txtItemCode.Text = "";

            if (_txtPromoCode != null)
                _txtPromoCode.Text = "";

            if (_cmbDepartment != null)
                _cmbDepartment.UnSelectAll();

            if (_cmbPromoType != null)
                _cmbPromoType.SelectedValue = null;


            if (_cmbImportItemType != null)
                _cmbImportItemType.SelectedValue = null;



            _repeater?.Refresh(new List<ImportModel>());
        }
        #endregion
        #region GetVirtualNavigator
        /// <summary>
        /// Returns null because there is no virtual navigator; CreateVirtualNavigator is empty to
        /// match.
        /// </summary>
        protected override object GetVirtualNavigator()
        {
            return null;
        }
        #endregion

        /// <summary>
        /// Colours Items rows by price. OldPrice 2.50 and Price 2.80 give LightGreen, 2.80 to 2.50
        /// gives LineConfirmNotClose, equal prices give WhiteSmoke and a null OldPrice gives
        /// Bisque. A null Price makes both comparisons false and so gives WhiteSmoke. The
        /// background is not cleared first, so rows of other types keep whatever background they
        /// already had.
        /// </summary>
        private void gridView_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            if (e.Row.Item is ImportItemModel itI)
            {

                if (itI.OldPrice != null)
                {
                    if (itI.OldPrice < itI.Price)
                    {
                        e.Row.Background = new SolidColorBrush(Colors.LightGreen);
                        return;
                    }
                    if (itI.OldPrice > itI.Price)
                    {
                        e.Row.Background = GlobalProperty.Instance().LineConfirmNotClose;
                        return;
                    }

                    e.Row.Background = new SolidColorBrush(Colors.WhiteSmoke);

                }
                else
                {
                    e.Row.Background = new SolidColorBrush(Colors.Bisque);
                }
            }
        }

        /// <summary>
        /// WPF raises this when a row edit is committed or cancelled. Either way the row is marked,
        /// so a cancelled edit still puts the row in the pending list.
        /// </summary>
        private void gridView_RowEditEnding(object sender, DataGridRowEditEndingEventArgs e)
        {
            if (e.Row.Item is ImportModel importModel)
            {
                markToUpdate(importModel);
            }
        }

        /// <summary>
        /// The routed event bubbles up from the element whose binding wrote the value, and that
        /// element's DataContext is the row model. Elements that are not FrameworkElement, or whose
        /// DataContext is not an ImportModel, are ignored.
        /// </summary>
        private void gridView_SourceUpdated(object sender, DataTransferEventArgs e)
        {
            if ((e.TargetObject as FrameworkElement)?.DataContext is ImportModel importModel)
            {
                markToUpdate(importModel);
            }
        }

        /// <summary>
        /// Adds the row at most once. Contains uses ImportModel's equality, so a row edited many
        /// times is sent only once on save.
        /// </summary>
        private void markToUpdate(ImportModel importModel)
        {

            if (!_listToUpdate.Contains(importModel))
            {
                _listToUpdate.Add(importModel);
            }
        }
        #endregion
        #region Button Click
        /// <summary>
        /// A click handler runs on the UI thread, so ButtonEnable only queues its changes.
        /// ClearFieldFilter therefore runs first, and the queued disable and enable apply after it,
        /// in that order.
        /// </summary>
        private void btnClearClick(Object sender, RoutedEventArgs e)
        {
            ButtonEnable(false);


            ClearFieldFilter();


            ButtonEnable(true);
        }

        /// <summary>
        /// Runs the search on the UI thread, where GetFilter's Dispatcher.Invoke executes its body
        /// directly.
        /// </summary>
        private void btnSearchClick(Object sender, RoutedEventArgs e)
        {
            Search();
        }
        /// <summary>
        /// With nothing pending, the click does nothing and shows no message. An edit still open in
        /// a cell counts only once its row edit ends or its binding updates the source.
        /// </summary>
        private void btnSaveClick(Object sender, RoutedEventArgs e)
        {
            if (_listToUpdate.Count > 0)
            {
                save();
            }
        }
        /// <summary>
        /// Deletes by ID the rows the Repeater reports as selected, and does nothing when there are
        /// none. After confirmation, a false DeleteImportedBuffers result shows an error and leaves
        /// the grid and pending list as they were. On success every pending edit is dropped,
        /// including edits on rows that were not deleted, and the grid reloads with the current
        /// filter.
        /// </summary>
        private void btnDeleteTopClick(Object sender, RoutedEventArgs e)
        {
            var selected = _repeater.GetSelectedRow().Select(s => s.ID).ToArray();
            if (selected.Length == 0)
            {
                return;
            }
            PopUp popUp = new PopUp(TypePopUp.Question, _Labels.Labels.ConfirmDeleteDoc, this);
            popUp.ShowEx();
            // Stops unless the dialog result is true.
            if (!popUp.DialogResult.GetValueOrDefault())
            {
                return;
            }

            if (!this._service.DeleteImportedBuffers(selected))
            {
                new PopUp(TypePopUp.Error, _Labels.Labels.DeleteError, this).ShowEx();
            }
            else
            {
                _listToUpdate.Clear();
                _repeater.Refresh(new List<ImportModel>(_service.GetImportedBuffers((ImportModelFilter)GetFilter())));
            }
        }
        /// <summary>
        /// Sets a new import state on the selected rows in memory only. The change reaches the
        /// service when save runs from the Save or Close button. The dialog offers only Ready and
        /// New, and a cancelled dialog changes nothing.
        /// </summary>
        private void btnChangeStateClick(Object sender, RoutedEventArgs e)
        {
            var selected = _repeater.GetSelectedRow();
            if (selected.Count <= 0)
            {
                new PopUp(TypePopUp.Information, _Labels.Labels.NotSelectedItem, this).ShowEx();
                return;
            }


            PopUp popUp = new PopUp(TypePopUp.Edit, _Labels.Labels.ChangeStatus, this);
            ComboBox cmbNewState = CiD.AddComboBox(popUp.ControlWrapPanel, _Labels.Labels.ImportState,
     LabelDictionary.PageAccounting20, ComboboxDictionary.PageAccounting);
            CiD.AddSourceEnum(cmbNewState, ImportState.Ready, ImportState.New);
            popUp.ShowEx();
            if (popUp.DialogResult.GetValueOrDefault())
            {
                var state = cmbNewState.SelectedValue.ToInt().ToEnum<ImportState>();
                foreach (var itemModel in selected)
                {
                    if (itemModel is ImportModel item)
                    {
                        // Each row gets the state, then DataChanged, then is marked for update, so
                        // the new state waits in the pending list for save.
                        item.ImportState = state;
                        item.DataChanged();
                        markToUpdate(item);
                    }
                }
            }


        }
        /// <summary>
        /// With pending edits, asks whether to save first. GetValueOrDefault(true) treats a null
        /// dialog result as yes. If saving fails the page stays open so the edits remain, while a
        /// false answer closes without saving. The question popup gets a null owner, unlike the
        /// other popups here.
        /// </summary>
        private void btnCloseClick(Object sender, RoutedEventArgs e)
        {
            if (_listToUpdate.Count > 0)
            {
                PopUp popUp = new PopUp(TypePopUp.Question, _Labels.Labels.SavingBeforeClose, null);
                popUp.ShowEx();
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
        #endregion

        /// <summary>
        /// CommitEdit runs first, so an open row edit is written to its model and marked through
        /// RowEditEnding before the pending list is copied to an array. A false service result or
        /// an exception shows AddOrUpdateError and keeps the list for another try. On success it
        /// confirms, clears the list and reloads with the current filter. It returns true only on
        /// success, which btnCloseClick uses to decide whether to close.
        /// </summary>
        private bool save()
        {

            try
            {
                _dataGridLine.CommitEdit(DataGridEditingUnit.Row, true);

                if (!_service.UpdateImportedBuffers(_listToUpdate.ToArray()))
                {
                    new PopUp(TypePopUp.Error, _Labels.Labels.AddOrUpdateError, this).ShowEx();
                    return false;
                }
                new PopUp(TypePopUp.OK, _Labels.Labels.SaveDone, this).ShowEx();
                _listToUpdate.Clear();
                _repeater.Refresh(new List<ImportModel>(_service.GetImportedBuffers((ImportModelFilter)GetFilter())));
                return true;
            }
            catch (Exception ex)
            {
                Logger.Error(ex);

                new PopUp(TypePopUp.Error, _Labels.Labels.AddOrUpdateError, this).ShowEx();
                return false;
            }
        }

        #region OnDispose

        /// <summary>
        /// Empty override; the page releases nothing of its own on dispose.
        /// </summary>
        protected override void OnDispose()
        {

        }

        #endregion

        #region OnFinalize

        /// <summary>
        /// Empty override; nothing runs on finalize.
        /// </summary>
        protected override void OnFinalize()
        {

        }

        #endregion

    }
}
