/*
 * Edits one sell promotion model in a page with a header part and a detail part. The header tabs
 * bind the promotion's general and advanced fields two-way to the model. The detail tabs hold five
 * grids for discount, take & buy, extra point, trigger and last call lines. Each grid edits a List
 * copy of one model array, and row commits, row deletes and Validate copy that list back into the
 * array. Save first runs Validate, then sends the model to the service and rebinds every control
 * and grid to the model the service returns. Close asks to save when the model or any of its lines
 * is marked changed.
 */
using Common.GlobalProperties;
using Common.Helper;
using Common.Helper.Extention;
using Common.Model;
using Common.Model.Filter;
using Common.Model.Internal;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Collections.Generic;
using System.Drawing;
using System.Threading.Tasks;
using ClientModule.CS_ObjectProviders.Discovery;
using Common.Enum;
using Common.Service.ServiceHelper;
using VisualApplicationFramework;
using VisualApplicationFramework.Controls.CustomControl;
using VisualApplicationFramework.Controls.SmartPopUps;
using StandardHelper.Enum;
using Common.Service.ServiceModel.SellPromo.Response;
using Common.Service.ServiceModel.Documents;
using Xceed.Wpf.Toolkit;
using Client.Services;
using VisualApplicationFramework.Controls.CustomControl.CustomDateColums;
using Common.StringFormat;
using CR_ClientManagerService;
using Common.Service.ServiceModel.Groups;
using NerpLabels;
using _Labels = NerpLabels._Labels;

namespace Client.Modules._SellPromo.Wizard
{
    /// <summary>
    /// Logica di interazione per Wizard_SellPromoSell.xaml
    /// </summary>
    public partial class Wizard_SellPromoSell : PageAncestralHeaderDetail
    {
        #region Declarations

        /// <summary>
        /// Service proxy for every server call on this page: numerations, items, prices, groups,
        /// server slaves and the promotion itself.
        /// </summary>
        private Service _service;
        /// <summary>
        /// The promotion being edited. Header controls bind to this instance and the grids copy
        /// their lines into its arrays. save replaces it with the model the service returns and
        /// rebinds the controls, so handlers must read this field each time and not keep a captured
        /// reference.
        /// </summary>
        private SellPromoModel _currModel;
        /// <summary>
        /// Hands the edited promotion to the base page.
        /// </summary>
        protected override Models CurrentModel => _currModel;

        /// <summary>
        /// Header controls. They are created in DrawingHeader and CreateButton and stay null until
        /// AfterLoad has drawn the page, so Validate and save can only run after that.
        /// </summary>
        Button _btnTakeCode;
        Button _btnGenItemList;
        TextBox _txtSellPromoCode;
        TextBox _txtDescription;
        DatePicker _dtpFromDatetime, _dtpToDatetime;
        CheckBox _chkConfirmed, _chkActive, _chkExpired, _chkOnlyFidelity;
        IntegerUpDown _intFromAge, _intToAge;
        IntegerUpDown _intMinPoint;
        TextBox _txtValidityPeriods;
        ComboBox _cmbGender;

        /// <summary>
        /// Header and detail tabs. btnGenItemList_Click reads which detail tab is selected to
        /// decide which grid's lines it uses.
        /// </summary>
        TabItem _tabGeneral;
        TabItem _tabAdvancedOption;
        TabItem _tabDiscount;
        TabItem _tabTakeBuy;
        TabItem _tabTrigger;
        TabItem _tabExtraPoint;
        TabItem _tabLastCall;

        /// <summary>
        /// One grid for each kind of promotion line. Each ItemsSource holds a List copy of the
        /// matching model array. That array is rewritten from the list only on row commit, on row
        /// delete and in Validate.
        /// </summary>
        DataGridCustom _dtgDiscount;
        DataGridCustom _dtgTakeBuy;
        DataGridCustom _dtgTrigger;
        DataGridCustom _dtgExtraPoint;
        DataGridCustom _dtgLastCall;

        /// <summary>
        /// Passed to the discovery dialogs and to the item and item-list wizards this page opens.
        /// </summary>
        ClientManagerService _client;
        /// <summary>
        /// Read once in the constructor. Its SellPriceGroup chooses which price-table entry becomes
        /// a line's ItemPrice, and it supplies the price group for the trigger global-price
        /// calculation.
        /// </summary>
        ServerConfigModel _serverConfig;

        #endregion Declarations

        #region Constructors

        /// <summary>
        /// Stores the client, model and service, then loads the server configuration that the price
        /// lookups in the grids depend on.
        /// </summary>
        public Wizard_SellPromoSell(string namePage, ClientManagerService clientManager, SellPromoModel sellPromoModel, string title, Bitmap logo, Service service)
                : base(title, logo, namePage)
        {
            InitializeComponent();
            _client = clientManager;
            _currModel = sellPromoModel;
            _service = service;
            // Loads the configuration without slave data or images. Only SellPriceGroup is read
            // from it on this page.
            _serverConfig = _service.GetServerConfig(new ServerConfigFilter() { LoadAllSlave = false, LoadImage = false });

            Topmost = false;

            // Only an unconfirmed promotion goes through the autosave step. The model that step
            // returns replaces the one passed in. The lambda returns the current field value, not
            // the value captured here.
            if (!_currModel.Confirmed)
                _currModel = StartAutosaveAndCheckPending(() => _currModel);
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Draws the page, puts focus on the code box and clears the change flag. It then starts a
        /// background lookup of a default code.
        /// </summary>
        protected override void AfterLoad(object sender, EventArgs e)
        {
            base.AfterLoad(sender, e);

            // The header has to be drawn before the detail. DrawingDetail ends by reading
            // _chkConfirmed, and DrawingHeader is where that control is created.
            DrawingHeader();
            DrawingDetail();

            _txtSellPromoCode.Focus();

            // The flag is cleared after the controls are bound, so the close check starts from an
            // unchanged promotion.
            _currModel.IsChanged = false;

            // The task is not awaited, so the page is usable while the code is fetched. A code is
            // requested only when the model has none. If the request fails or returns no
            // numeration, the code stays empty and the user can still type one or use the
            // take-code button.
            Task.Run(() =>
            {
                bool somethingToSave = false;

                if (StringExtender.IsNullOrEmpties(_currModel.SellPromoCode))
                {
                    var sellPromoCodeNumeration = _service.GetDefaultNumerationDefault(NumerationType.SELLPROMO);
                    if (sellPromoCodeNumeration.Result && sellPromoCodeNumeration.NumerationsModel != null)
                    {
                        _currModel.SellPromoCode = sellPromoCodeNumeration.NumerationsModel.GetNumerationCode();
                        somethingToSave = true;
                    }
                }

                // DataChanged runs only when a code was actually assigned. A promotion that
                // already has a code therefore stays unchanged after loading.
                if (somethingToSave)
                    _currModel.DataChanged();
            });
        }

        /// <summary>
        /// Builds the General tab (code, description, dates, state flags and line counters) and the
        /// Advanced option tab (fidelity, age range, gender, minimum points, validity periods).
        /// Nearly every control is bound to _currModel.
        /// </summary>
        protected override void DrawingHeader()
        {
            _tabGeneral = CiD.AddTabItem(_tabHeader, _Labels.Labels.General, TabItemDictionary.NamePaginationExtended);
            var panelTabGeneral = CiD.AddStackPanel(CiD.AddScrollView(_tabGeneral, ScrollViewDictionary.ScrollViewStandard), StackPanelDictionary.Vertical, false);

            var wrapPanel = CiD.AddWrapPanel(panelTabGeneral, WrapPanelDictionary.Big_Inside);
            var stackPanelSellPromoCode = CiD.AddStackPanel(wrapPanel, StackPanelDictionary.FieldInline, false);
            _txtSellPromoCode = CiD.AddTextBox(stackPanelSellPromoCode, _Labels.Labels.SellPromoCode, TextBoxDictionary.ReferenceMedium_Inside, LabelDictionary.StandardTextBox);
            // Two-way binding. Typing writes SellPromoCode on the model, and Validate later copies
            // the box text into the model again.
            CiD.AddBinding(_txtSellPromoCode, "SellPromoCode", TextBox.TextProperty, _currModel, BindingMode.TwoWay);
            // Small image button placed next to the code box. btnTakeCode_Click asks the service
            // for a code only when the box is empty.
            _btnTakeCode = CiD.AddButton(stackPanelSellPromoCode, "", _Labels.Labels.Prefix_Img, ButtonDictionary.Standard_Inside, ImageDictionary.Standard, LabelDictionary.ButtonExternal);
            _btnTakeCode.Click += new RoutedEventHandler(btnTakeCode_Click);

            _txtDescription = CiD.AddTextBox(wrapPanel, _Labels.Labels.Description, TextBoxDictionary.Description, LabelDictionary.StandardTextBox);
            CiD.AddBinding(_txtDescription, "Description", TextBox.TextProperty, _currModel, BindingMode.TwoWay);

            _dtpFromDatetime = CiD.AddDatePicker(wrapPanel, _Labels.Labels.FromDatetime, LabelDictionary.StandardTextBox, DatePickerDictionary.Standard);
            CiD.AddBinding(_dtpFromDatetime, "FromDatetime", DatePicker.SelectedDateProperty, _currModel, BindingMode.TwoWay);
            _dtpToDatetime = CiD.AddDatePicker(wrapPanel, _Labels.Labels.ToDatetime, LabelDictionary.StandardTextBox, DatePickerDictionary.Standard);
            CiD.AddBinding(_dtpToDatetime, "ToDatetime", DatePicker.SelectedDateProperty, _currModel, BindingMode.TwoWay);

            wrapPanel = CiD.AddWrapPanel(panelTabGeneral, WrapPanelDictionary.Big_Inside);
            _chkActive = CiD.AddCheckBox(wrapPanel, _Labels.Labels.Active, LabelDictionary.StandardTextBox, CheckBoxDictionary.Standard);
            CiD.AddBinding(_chkActive, "Active", CheckBox.IsCheckedProperty, _currModel, BindingMode.TwoWay);
            // Active is shown only. The disabled box is filled from the model and the user cannot
            // change it.
            _chkActive.IsEnabled = false;

            _chkConfirmed = CiD.AddCheckBox(wrapPanel, _Labels.Labels.Confirmed, LabelDictionary.StandardTextBox, CheckBoxDictionary.Standard);
            _chkExpired = CiD.AddCheckBox(wrapPanel, _Labels.Labels.Expired, LabelDictionary.StandardTextBox, CheckBoxDictionary.Standard);
            CiD.AddBinding(_chkExpired, "Expired", CheckBox.IsCheckedProperty, _currModel, BindingMode.TwoWay);
            // Expired is display-only as well. The only change the page makes to it is the reset
            // in enableChange when the promotion is unconfirmed.
            _chkExpired.IsEnabled = false;

            // The handlers are attached before the binding, so the value the binding brings in can
            // already raise them. Checking calls enableChange(false), which changes nothing.
            // Unchecking calls enableChange(true), which clears Expired.
            _chkConfirmed.Checked += (s, e) => enableChange(false);
            _chkConfirmed.Unchecked += (s, e) => enableChange(true);
            CiD.AddBinding(_chkConfirmed, "Confirmed", CheckBox.IsCheckedProperty, _currModel, BindingMode.TwoWay);

            wrapPanel = CiD.AddWrapPanel(panelTabGeneral, WrapPanelDictionary.Big_Inside);
            // The five counters are bound one-way and are read-only. They show the model's count
            // properties and never write back.
            var txtPromoCount = CiD.AddTextBox(wrapPanel, _Labels.Labels.Discount, TextBoxDictionary.Description, LabelDictionary.StandardTextBox);
            CiD.AddBinding(txtPromoCount, "DiscountCount", TextBox.TextProperty, _currModel, BindingMode.OneWay);
            txtPromoCount.IsReadOnly = true;

            var txtTakeBuyCount = CiD.AddTextBox(wrapPanel, _Labels.Labels.TakeBuy, TextBoxDictionary.Description, LabelDictionary.StandardTextBox);
            CiD.AddBinding(txtTakeBuyCount, "TakeBuyCount", TextBox.TextProperty, _currModel, BindingMode.OneWay);
            txtTakeBuyCount.IsReadOnly = true;

            var txtTriggerCount = CiD.AddTextBox(wrapPanel, _Labels.Labels.Trigger, TextBoxDictionary.Description, LabelDictionary.StandardTextBox);
            CiD.AddBinding(txtTriggerCount, "TriggerCount", TextBox.TextProperty, _currModel, BindingMode.OneWay);
            txtTriggerCount.IsReadOnly = true;

            var txtExtraPointCount = CiD.AddTextBox(wrapPanel, _Labels.Labels.ExtraPoint, TextBoxDictionary.Description, LabelDictionary.StandardTextBox);
            CiD.AddBinding(txtExtraPointCount, "ExtraPointCount", TextBox.TextProperty, _currModel, BindingMode.OneWay);
            txtExtraPointCount.IsReadOnly = true;

            var txtLastCallCount = CiD.AddTextBox(wrapPanel, _Labels.Labels.LastCall, TextBoxDictionary.Description, LabelDictionary.StandardTextBox);
            CiD.AddBinding(txtLastCallCount, "LastCallCount", TextBox.TextProperty, _currModel, BindingMode.OneWay);
            txtLastCallCount.IsReadOnly = true;

            // General is the first header tab shown.
            _tabGeneral.IsSelected = true;

            _tabAdvancedOption = CiD.AddTabItem(_tabHeader, _Labels.Labels.AdvancedOption, TabItemDictionary.NamePaginationExtended);
            wrapPanel = CiD.AddWrapPanel(CiD.AddStackPanel(CiD.AddScrollView(_tabAdvancedOption, ScrollViewDictionary.ScrollViewStandard), StackPanelDictionary.Vertical, false), WrapPanelDictionary.Big_Inside);

            _chkOnlyFidelity = CiD.AddCheckBox(wrapPanel, _Labels.Labels.OnlyFidelity, LabelDictionary.StandardTextBox, CheckBoxDictionary.Standard);
            CiD.AddBinding(_chkOnlyFidelity, "OnlyFidelity", CheckBox.IsCheckedProperty, _currModel, BindingMode.TwoWay);

            _intFromAge = CiD.AddIntegerUpDownBase(wrapPanel, _Labels.Labels.FromAge, IntegerUpDownDictionary.Standard, LabelDictionary.StandardTextBox);
            CiD.AddBinding(_intFromAge, "FromAge", IntegerUpDown.ValueProperty, _currModel);

            _intToAge = CiD.AddIntegerUpDownBase(wrapPanel, _Labels.Labels.ToAge, IntegerUpDownDictionary.Standard, LabelDictionary.StandardTextBox);
            CiD.AddBinding(_intToAge, "ToAge", IntegerUpDown.ValueProperty, _currModel);

            _cmbGender = CiD.AddComboBox(wrapPanel, _Labels.Labels.Gender, LabelDictionary.StandardTextBox, ComboboxDictionary.Standard);
            // The combo lists the Genders enum values. Its selected value is bound to the model's
            // _GenderInt property, not to a Genders value.
            CiD.AddSourceEnum(_cmbGender, typeof(Genders), true);
            CiD.AddBinding(_cmbGender, "_GenderInt", ComboBox.SelectedValueProperty, _currModel, BindingMode.TwoWay);

            _intMinPoint = CiD.AddIntegerUpDownBase(wrapPanel, _Labels.Labels.MinPoint, IntegerUpDownDictionary.Standard, LabelDictionary.StandardTextBox);
            CiD.AddBinding(_intMinPoint, "MinPoint", IntegerUpDown.ValueProperty, _currModel);

            // Validity periods are entered as free text. Validate refuses non-empty text when the
            // model's ValidityPeriodsInterval has no entries.
            _txtValidityPeriods = CiD.AddTextBox(wrapPanel, _Labels.Labels.TimesValidity, TextBoxDictionary.Description, LabelDictionary.StandardTextBox);
            CiD.AddBinding(_txtValidityPeriods, "ValidityPeriods", TextBox.TextProperty, _currModel, BindingMode.TwoWay);
        }

        /// <summary>
        /// Builds the five detail tabs. Each follows the same pattern: tab, grid, shared columns
        /// from addCommonDetailColumn, its own columns, a delete button, its ItemsSource, the F1
        /// handler and its own commit handler. The method ends by selecting the discount tab,
        /// drawing the server map on a master server and applying the confirmed state.
        /// </summary>
        protected override void DrawingDetail()
        {
            #region Discount

            _tabDiscount = CiD.AddTabItem(_tabDetail, _Labels.Labels.Discount, TabItemDictionary.Dictionary);
            _dtgDiscount = CiD.AddDataGrid(_tabDiscount, DataGridDictionary.Standard);

            var dg = _dtgDiscount;
            // Array covariance lets the typed array be viewed as SellPromoChild[]. The cast gives
            // null if the property does not hold such an array.
            var _sellPromoChilds = _currModel.SellPromoDiscountModel as SellPromoChild[];
            // The shared columns and their RowEditEnding handler are added first, so that handler
            // runs before the section's own commit handler further down.
            addCommonDetailColumn(dg, _sellPromoChilds);

            // Discount price column in currency format. It is edited two-way and written to the
            // line when the cell loses focus. The commit handler refuses zero or negative values.
            var colPrice = new DataGridTextColumnCustom("PriceDiscount", _Labels.Labels.PriceDiscount, new DataGridLength(1, DataGridLengthUnitType.Star),
                                        _dtgDiscount,

                                        new FilterNumericFunction((FilterNumericType t, string s) =>
                                        (f) => FilterHelper.FilterCust((f as SellPromoDiscountModel).PriceDiscount, t, s)), LR_StringFormat.CurrencyDateGridColumn, false,
                                        BindingMode.TwoWay, UpdateSourceTrigger.LostFocus, 0, null, null, 2);
            // When a price cell loses focus with non-empty text, the current discount line is
            // marked changed. Any exception is logged and not rethrown, so a bad edit does not
            // break the grid.
            colPrice.OnLostFocus += new DataGridTextColumnCustom.OnLostFocusEvent((s, ev) =>
            {
                try
                {
                    var txt = s as TextBox;
                    if (txt != null && !txt.Text.IsNullOrEmpties())
                    {
                        var entityTmp = _dtgDiscount.CurrentItem as SellPromoDiscountModel;
                        if (entityTmp != null)
                            entityTmp.DataChanged();
                    }
                }
                catch (Exception exc)
                {
                    Logger.Error(exc);
                }
            });
            _dtgDiscount.Columns.Add(colPrice);

            // Maximum quantity column with two decimals. The commit handler refuses zero or
            // negative values.
            _dtgDiscount.Columns.Add(new DataGridTextColumnCustom("MaxQuantity", _Labels.Labels.MaxQuantity, new DataGridLength(1, DataGridLengthUnitType.Star),
                                                _dtgDiscount,

                                                new FilterNumericFunction((FilterNumericType t, string s) =>
                                                (f) => FilterHelper.FilterCust((f as SellPromoDiscountModel).MaxQuantity, t, s)), LR_StringFormat.Numeric2Digit, false,
                                                BindingMode.TwoWay, UpdateSourceTrigger.LostFocus, 0, null, null, 3));
            
            
            // MarginPerc is shown as a percentage and bound one-way. The grid never writes it
            // back.
            _dtgDiscount.Columns.Add(new DataGridColumnTxt("MarginPerc", _Labels.Labels.MarginPerc, new DataGridLength(1, DataGridLengthUnitType.Star),
                                                        _dtgDiscount,

                                                        new FilterNumericFunction((FilterNumericType t, string s) =>
                                                                (f) => FilterHelper.FilterCust((f as SellPromoDiscountModel).MarginPerc, t, s)), true, LR_StringFormat.Percentage, BindingMode.OneWay));

            // A 50-pixel zoom button column. Its handler, btnGoItem_OnClick, opens the item wizard
            // for the selected line, or for a new item when the placeholder row is selected.
            var btnGoItem = new DataGridColumnButtonCustom(
            _Labels.Labels.Zoom_Img,
            new DataGridLength(50, DataGridLengthUnitType.Pixel),
            ButtonDictionary.StandardTransparentLess);
            _dtgDiscount.Columns.Add(btnGoItem);
            btnGoItem.OnClick += btnGoItem_OnClick;

            var btnDelete = new DataGridColumnButtonCustom(
            _Labels.Labels.Delete_Img,
            new DataGridLength(50, DataGridLengthUnitType.Pixel),
            ButtonDictionary.StandardTransparentLess);
            _dtgDiscount.Columns.Add(btnDelete);
            btnDelete.OnClick += (object sender, RoutedEventArgs e) =>
            {
                // Lines of a confirmed promotion and the placeholder row for new entries cannot be
                // deleted. A deletion reaches the model at once and marks it changed, as a row
                // commit does, so closing asks to save it.
                if (_dtgDiscount.SelectedItem != null && !_currModel.Confirmed && _dtgDiscount.SelectedItem != System.Windows.Data.CollectionView.NewItemPlaceholder)
                {
                    // A new List without the selected line is built (lines are compared by
                    // reference) and becomes the grid's source. That list is then copied into the
                    // model array.
                    _dtgDiscount.ItemsSource = (_dtgDiscount.ItemsSource as IEnumerable<SellPromoDiscountModel>).Where((t) => t != _dtgDiscount.SelectedItem).ToList();
                    _currModel.SellPromoDiscountModel = (_dtgDiscount.ItemsSource as IEnumerable<SellPromoDiscountModel>).ToArray();
                    _currModel.DataChanged();
                }
            };

            // The grid edits only this List. The model array stays behind it until the next
            // commit, delete or Validate.
            _dtgDiscount.ItemsSource = _currModel.SellPromoDiscountModel.ToList();
            // F1 in an item or group code cell opens the matching discovery dialog. See
            // dtgSelectPromo.
            _dtgDiscount.KeyDown += dtgSelectPromo;
            // Runs after the shared commit handler. A committed line needs PriceDiscount and
            // MaxQuantity both above zero.
            _dtgDiscount.RowEditEnding += new EventHandler<DataGridRowEditEndingEventArgs>((sender, e) =>
            {
                if (e.EditAction == DataGridEditAction.Commit)
                {
                    var newElement = e.Row.Item as SellPromoDiscountModel;
                    if (newElement != null)
                    {
                        if (newElement.PriceDiscount <= 0)
                        {
                            new PopUp(TypePopUp.attention, _Labels.Labels.PriceDiscountMustBeMajorToZero).ShowEx();
                            // Cancelling keeps the row in edit mode so the user can correct it.
                            // The return also skips the copy into the model below.
                            e.Cancel = true;
                            return;
                        }

                        if (newElement.MaxQuantity <= 0)
                        {
                            new PopUp(TypePopUp.attention, _Labels.Labels.MaxQuantityNotValid).ShowEx();
                            e.Cancel = true;
                            return;
                        }
                    }
                }

                // This copy also runs when an edit is cancelled, and the promotion is marked
                // changed in that case too. The ?. gives the model a null array if ItemsSource is
                // not a list of discount lines.
                _currModel.SellPromoDiscountModel = (_dtgDiscount.ItemsSource as IEnumerable<SellPromoDiscountModel>)?.ToArray();
                _currModel.DataChanged();
            });

            // Double-clicking the price cell of a real line edits the item's sell price itself,
            // not only this promotion line.
            _dtgDiscount.MouseDoubleClick += new MouseButtonEventHandler((sender, e) =>
            {
                var col = _dtgDiscount.CurrentCell.Column as IDataGridColumnName;
                if (col != null && col.Name == "ItemPrice" && _dtgDiscount.SelectedItem != System.Windows.Data.CollectionView.NewItemPlaceholder)
                {
                    var currentLine = _dtgDiscount.SelectedItem as SellPromoDiscountModel;
                    if (currentLine != null)
                    {
                        // A null result from the price popup leaves the item and the line
                        // unchanged.
                        var price = SmartPopUp.SetPrice(currentLine.ItemPrice);
                        if (price != null)
                        {
                            // The price is saved to the server price table first. The line's
                            // ItemPrice changes only if the server accepts it, so the grid does
                            // not show a price that failed to save.
                            var resPrice = _service.AddOrUpdatePriceTable(currentLine.ItemId, price.Value, GlobalProperty.Instance().User);

                            if (resPrice.Result)
                            {
                                currentLine.ItemPrice = price.GetValueOrDefault();
                                currentLine.DataChanged();
                            }
                            else
                                new PopUp(TypePopUp.error, _Labels.Labels.AddOrUpdateError, this).ShowEx();
                        }
                    }
                }
            });
            #endregion

            #region Take & Buy

            // Take & buy tab. Its lines need an item plus Take and Buy quantities.
            _tabTakeBuy = CiD.AddTabItem(_tabDetail, _Labels.Labels.TakeBuy, TabItemDictionary.Dictionary);
            _dtgTakeBuy = CiD.AddDataGrid(_tabTakeBuy, DataGridDictionary.Standard);

            dg = _dtgTakeBuy;
            _sellPromoChilds = _currModel.SellPromoTakeBuyModel as SellPromoChild[];
            addCommonDetailColumn(dg, _sellPromoChilds);

            // Take and Buy are integers, and their bindings update on every change, unlike the
            // lost-focus columns of the other grids. The commit handler requires both to be above
            // zero.
            _dtgTakeBuy.Columns.Add(new DataGridTextColumnCustom("Take", _Labels.Labels.Take, new DataGridLength(1, DataGridLengthUnitType.Star),
                                                   _dtgTakeBuy,

                                                   new FilterNumericFunction((FilterNumericType t, string s) =>
                                                       (f) => FilterHelper.FilterCust((f as SellPromoTakeBuyModel).Take, t, s)), LR_StringFormat.Integer, false,
                                                   BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged, 0, null, null, 2));

            _dtgTakeBuy.Columns.Add(new DataGridTextColumnCustom("Buy", _Labels.Labels.BuyPaghi, new DataGridLength(1, DataGridLengthUnitType.Star),
                                                  _dtgTakeBuy,

                                                  new FilterNumericFunction((FilterNumericType t, string s) =>
                                                      (f) => FilterHelper.FilterCust((f as SellPromoTakeBuyModel).Buy, t, s)), LR_StringFormat.Integer, false,
                                                  BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged, 0, null, null, 3));

            btnDelete = new DataGridColumnButtonCustom(
            _Labels.Labels.Delete_Img,
            new DataGridLength(50, DataGridLengthUnitType.Pixel),
            ButtonDictionary.StandardTransparentLess);
            _dtgTakeBuy.Columns.Add(btnDelete);
            btnDelete.OnClick += (object sender, RoutedEventArgs e) =>
            {
                // The same delete rules as the discount grid apply to take & buy lines.
                if (_dtgTakeBuy.SelectedItem != null && !_currModel.Confirmed && _dtgTakeBuy.SelectedItem != System.Windows.Data.CollectionView.NewItemPlaceholder)
                {
                    _dtgTakeBuy.ItemsSource = (_dtgTakeBuy.ItemsSource as IEnumerable<SellPromoTakeBuyModel>).Where((t) => t != _dtgTakeBuy.SelectedItem).ToList();
                    _currModel.SellPromoTakeBuyModel = (_dtgTakeBuy.ItemsSource as IEnumerable<SellPromoTakeBuyModel>).ToArray();
                    _currModel.DataChanged();
                }
            };

            _dtgTakeBuy.ItemsSource = _currModel.SellPromoTakeBuyModel.ToList();
            _dtgTakeBuy.KeyDown += dtgSelectPromo;
            // Rejects a committed line whose Take or Buy is zero or negative. Any other commit or
            // cancel copies the list into the model.
            _dtgTakeBuy.RowEditEnding += new EventHandler<DataGridRowEditEndingEventArgs>((sender, e) =>
            {
                if (e.EditAction == DataGridEditAction.Commit)
                {
                    var newElement = e.Row.Item as SellPromoTakeBuyModel;
                    if (newElement != null)
                    {
                        if (newElement.Take <= 0)
                        {
                            new PopUp(TypePopUp.attention, _Labels.Labels.TakeValueNotValid).ShowEx();
                            e.Cancel = true;
                            return;
                        }

                        if (newElement.Buy <= 0)
                        {
                            new PopUp(TypePopUp.attention, _Labels.Labels.BuyValueNotValid).ShowEx();
                            e.Cancel = true;
                            return;
                        }
                    }
                }

                _currModel.SellPromoTakeBuyModel = (_dtgTakeBuy.ItemsSource as IEnumerable<SellPromoTakeBuyModel>)?.ToArray();
                _currModel.DataChanged();
            });
            #endregion

            #region Extra Point

            // Extra point tab. Each line adds an ExtraPoint integer to the shared item columns.
            _tabExtraPoint = CiD.AddTabItem(_tabDetail, _Labels.Labels.ExtraPoint, TabItemDictionary.Dictionary);
            _dtgExtraPoint = CiD.AddDataGrid(_tabExtraPoint, DataGridDictionary.Standard);

            dg = _dtgExtraPoint;
            _sellPromoChilds = _currModel.SellPromoExtraPointModel as SellPromoChild[];
            addCommonDetailColumn(dg, _sellPromoChilds);

            _dtgExtraPoint.Columns.Add(new DataGridTextColumnCustom("ExtraPoint", _Labels.Labels.ExtraPoint, new DataGridLength(1, DataGridLengthUnitType.Star),
                                                       _dtgExtraPoint,

                                                       new FilterNumericFunction((FilterNumericType t, string s) =>
                                                       (f) => FilterHelper.FilterCust((f as SellPromoExtraPointModel).ExtraPoint, t, s)), LR_StringFormat.Integer, false,
                                                       BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged, 0, null, null, 2));


            btnDelete = new DataGridColumnButtonCustom(
            _Labels.Labels.Delete_Img,
            new DataGridLength(50, DataGridLengthUnitType.Pixel),
            ButtonDictionary.StandardTransparentLess);
            _dtgExtraPoint.Columns.Add(btnDelete);
            btnDelete.OnClick += (object sender, RoutedEventArgs e) =>
            {
                if (_dtgExtraPoint.SelectedItem != null && !_currModel.Confirmed && _dtgExtraPoint.SelectedItem != System.Windows.Data.CollectionView.NewItemPlaceholder)
                {
                    _dtgExtraPoint.ItemsSource = (_dtgExtraPoint.ItemsSource as IEnumerable<SellPromoExtraPointModel>).Where((t) => t != _dtgExtraPoint.SelectedItem).ToList();
                    _currModel.SellPromoExtraPointModel = (_dtgExtraPoint.ItemsSource as IEnumerable<SellPromoExtraPointModel>).ToArray();
                    _currModel.DataChanged();
                }
            };

            _dtgExtraPoint.ItemsSource = _currModel.SellPromoExtraPointModel.ToList();
            _dtgExtraPoint.KeyDown += dtgSelectPromo;
            // A committed extra-point line must have ExtraPoint above zero. Zero or negative
            // values keep the row in edit mode.
            _dtgExtraPoint.RowEditEnding += new EventHandler<DataGridRowEditEndingEventArgs>((sender, e) =>
                {
                    if (e.EditAction == DataGridEditAction.Commit)
                    {
                        var newElement = e.Row.Item as SellPromoExtraPointModel;
                        if (newElement != null)
                        {
                            if (newElement.ExtraPoint <= 0)
                            {
                                new PopUp(TypePopUp.attention, _Labels.Labels.ExtraPointNotValid).ShowEx();
                                e.Cancel = true;
                                return;
                            }
                        }
                    }

                    _currModel.SellPromoExtraPointModel = (_dtgExtraPoint.ItemsSource as IEnumerable<SellPromoExtraPointModel>)?.ToArray();
                    _currModel.DataChanged();
                });
            #endregion

            #region Trigger(s)

            // Trigger tab. Each line links the promoted item to one trigger: an item, a group or a
            // value. The lookups below clear the other kinds when one is set.
            _tabTrigger = CiD.AddTabItem(_tabDetail, _Labels.Labels.Trigger, TabItemDictionary.Dictionary);
            _dtgTrigger = CiD.AddDataGrid(_tabTrigger, DataGridDictionary.Standard);

            dg = _dtgTrigger;
            _sellPromoChilds = _currModel.SellPromoTriggerModel as SellPromoChild[];
            addCommonDetailColumn(dg, _sellPromoChilds);

            // Trigger item column, twice as wide as a unit column. When the cell loses focus,
            // colItemTrigger_OnLostFocus resolves the typed code.
            var colItem = new DataGridTextColumnCustom("TriggerItemCode", _Labels.Labels.TriggerItem, new DataGridLength(2, DataGridLengthUnitType.Star),
                                        _dtgTrigger,

                                        new FilterFunction((FilterStringType t, string s) =>
                                                (f) => FilterHelper.FilterCust((f as SellPromoTriggerModel).TriggerItemCode, t, s)), "", false,
                                        BindingMode.TwoWay, UpdateSourceTrigger.LostFocus, 0, null, null, 2);
            colItem.OnLostFocus += new DataGridTextColumnCustom.OnLostFocusEvent(colItemTrigger_OnLostFocus);
            _dtgTrigger.Columns.Add(colItem);

            // Trigger group column. When the cell loses focus, colGroupTrigger_OnLostFocus
            // resolves the typed group code.
            var colGroup = new DataGridTextColumnCustom("TriggerGroupCode", _Labels.Labels.TriggerGroup, new DataGridLength(2, DataGridLengthUnitType.Star),
                                        _dtgTrigger,

                                        new FilterFunction((FilterStringType t, string s) =>
                                        (f) => FilterHelper.FilterCust((f as SellPromoTriggerModel).TriggerGroupCode, t, s)), "", false,
                                        BindingMode.TwoWay, UpdateSourceTrigger.LostFocus, 0, null, null, 3);
            colGroup.OnLostFocus += new DataGridTextColumnCustom.OnLostFocusEvent(colGroupTrigger_OnLostFocus);
            _dtgTrigger.Columns.Add(colGroup);
            
            
            // Number of trigger pieces. The commit handler accepts zero but refuses negative
            // values. The global-price double-click only acts when this is above zero.
            _dtgTrigger.Columns.Add(new DataGridTextColumnCustom("TriggerQuantity", _Labels.Labels.Quantity, new DataGridLength(1, DataGridLengthUnitType.Star),
                                                    _dtgTrigger,

                                                    new FilterNumericFunction((FilterNumericType t, string s) =>
                                                    (f) => FilterHelper.FilterCust((f as SellPromoTriggerModel).TriggerQuantity, t, s)), LR_StringFormat.NumericInt, false,
                                                    BindingMode.TwoWay, UpdateSourceTrigger.LostFocus, 0, null, null, 4));
            
            
            // Read-only description, filled by the item and group lookups.
            _dtgTrigger.Columns.Add(new DataGridTextColumnCustom("TriggerDescription", _Labels.Labels.TriggerItemDescription, new DataGridLength(3, DataGridLengthUnitType.Star),
                                                    _dtgTrigger,

                                                    new FilterFunction((FilterStringType t, string s) =>
                                                    (f) => FilterHelper.FilterCust((f as SellPromoTriggerModel).TriggerDescription, t, s)), null, true));


            // Trigger value in currency format. The commit handler refuses negative values, and
            // selecting an item or typing a group resets it to zero.
            _dtgTrigger.Columns.Add(new DataGridTextColumnCustom("TriggerValue", _Labels.Labels.TriggerValue, new DataGridLength(1, DataGridLengthUnitType.Star),
                                                    _dtgTrigger,

                                                    new FilterNumericFunction((FilterNumericType t, string s) =>
                                                    (f) => FilterHelper.FilterCust((f as SellPromoTriggerModel).TriggerValue, t, s)), LR_StringFormat.CurrencyDateGridColumn, false,
                                                    BindingMode.TwoWay, UpdateSourceTrigger.LostFocus, 0, null, null, 5));

            // Discounted price of the promoted item on a trigger line. Double-clicking this column
            // computes it from a global price for the whole bundle.
            var colPriceDiscount = new DataGridTextColumnCustom("DiscountPrice", _Labels.Labels.PriceDiscount, new DataGridLength(1, DataGridLengthUnitType.Star),
                                                    _dtgTrigger,

                                                    new FilterNumericFunction((FilterNumericType t, string s) =>
                                                    (f) => FilterHelper.FilterCust((f as SellPromoTriggerModel).DiscountPrice, t, s)), LR_StringFormat.CurrencyDateGridColumn, false,
                                                    BindingMode.TwoWay, UpdateSourceTrigger.LostFocus, 0, null, null, 6);
            _dtgTrigger.Columns.Add(colPriceDiscount);

            btnDelete = new DataGridColumnButtonCustom(
                        _Labels.Labels.Delete_Img,
                        new DataGridLength(50, DataGridLengthUnitType.Pixel),
                        ButtonDictionary.StandardTransparentLess);
            _dtgTrigger.Columns.Add(btnDelete);
            btnDelete.OnClick += (object sender, RoutedEventArgs e) =>
                {
                    if (_dtgTrigger.SelectedItem != null && !_currModel.Confirmed && _dtgTrigger.SelectedItem != System.Windows.Data.CollectionView.NewItemPlaceholder)
                    {
                        _dtgTrigger.ItemsSource = (_dtgTrigger.ItemsSource as IEnumerable<SellPromoTriggerModel>).Where((t) => t != _dtgTrigger.SelectedItem).ToList();
                        _currModel.SellPromoTriggerModel = (_dtgTrigger.ItemsSource as IEnumerable<SellPromoTriggerModel>).ToArray();
                        _currModel.DataChanged();
                    }
                };

            // Double-clicking a trigger line's DiscountPrice asks for a global price for the
            // promoted item plus its trigger pieces, then derives the item's DiscountPrice from
            // it. The trigger price comes from the trigger item, else from the first item of the
            // trigger group, else from the item itself when TriggerValue is positive.
            _dtgTrigger.MouseDoubleClick += new MouseButtonEventHandler((sender, e) =>
            {
                #region Inserimento Globale Prezzo Promo Reale
                var col = _dtgTrigger.CurrentCell.Column as IDataGridColumnName;
                if (col != null && col.Name == "DiscountPrice")
                {
                    var currentLine = _dtgTrigger.CurrentItem as SellPromoTriggerModel;
                    if (currentLine != null)
                    {
                        // The question popup carries a DoubleUpDown whose minimum is 0.01, so a
                        // zero global price cannot be entered.
                        var popUp = new PopUp(TypePopUp.question, _Labels.Labels.InsertGlobalPriceDiscount, this);
                        var globalPrice = CiD.AddDoubleUpDown(popUp.ControlWrapPanel, _Labels.Labels.GlobalPrice, DoubleUpDownDictionary.Standard, LabelDictionary.StandardTextBox);
                        globalPrice.Minimum = 0.01;
                        globalPrice.Focus();

                        popUp.ShowEx();
                        // Nothing happens unless the popup is confirmed and the line has at least
                        // one trigger piece.
                        if ((bool)popUp.DialogResult && currentLine.TriggerQuantity > 0)
                        {
                            if (globalPrice.Value != null && globalPrice.Value > 0)
                            {
                                // priceTrigger stays null when no trigger source gives a price,
                                // and then the line is left unchanged.
                                var priceTrigger = new double?();

                                var isSameItem = false;
                                // The trigger is the promoted item itself. Only in this case does
                                // the price check below let a non-positive price through, and the
                                // row commit also accepts a non-positive DiscountPrice for such
                                // lines.
                                if (currentLine.TriggerItemId != null && currentLine.ItemId == currentLine.TriggerItemId)
                                    isSameItem = true;

                                if (currentLine.TriggerItemId != null)
                                {
                                    // Takes the first price-table entry the service returns for
                                    // the trigger item in the configured sell price group. Any
                                    // null along the chain leaves priceTrigger null.
                                    priceTrigger = _service.GetItemPrice(currentLine.TriggerItemId.Value, _serverConfig.SellPriceGroup.Value)?.ItemModel?.PriceTable.FirstOrDefault()?.Price;
                                }
                                else if (currentLine.TriggerGroupId != null)
                                {
                                    // For a group trigger, the price of the group's first line
                                    // element stands for every piece. An empty group gives no
                                    // price.
                                    var groupItems = _service.GetGroup(currentLine.TriggerGroupId.Value, true);
                                    if (groupItems.GroupLinesModel.Any())
                                        priceTrigger = _service.GetItemPrice(groupItems.GroupLinesModel.FirstOrDefault().ElementID, _serverConfig.SellPriceGroup.Value)?.ItemModel?.PriceTable.FirstOrDefault()?.Price;
                                }
                                else if (currentLine.TriggerValue > 0)
                                {
                                    // A value-only trigger uses the promoted item's own price as
                                    // the trigger price.
                                    priceTrigger = currentLine.ItemPrice;
                                }

                                if (priceTrigger != null)
                                {
                                    var priceItem = currentLine.ItemPrice;
                                    // Example: ItemPrice 10, trigger price 4, TriggerQuantity 2
                                    // and a global price of 15. priceFolder is 4*2+10 = 18, and
                                    // priceDiscount is round(10-(18-15), 2) = 7, so the trigger
                                    // pieces keep full price and the item absorbs the whole
                                    // reduction.
                                    var priceFolder = (priceTrigger.Value * currentLine.TriggerQuantity) + currentLine.ItemPrice;
                                    var priceDiscount = Math.Round((priceItem - (priceFolder - globalPrice.Value.Value)), 2);

                                    // A zero or negative priceDiscount is refused before it is
                                    // stored, as the row commit refuses it, unless the trigger is
                                    // the promoted item itself. The line keeps its old
                                    // DiscountPrice when the popup is shown.
                                    if (priceDiscount <= 0 && isSameItem == false)
                                    {
                                        new PopUp(TypePopUp.attention, _Labels.Labels.GlobalPriceInconsistent, this).ShowEx();
                                        return;
                                    }

                                    // The rounded result (two decimals) is stored and the line is
                                    // marked changed. The model array picks it up at the next
                                    // commit, delete or Validate.
                                    currentLine.DiscountPrice = priceDiscount;

                                    currentLine.DataChanged();
                                }
                            }
                        }
                    }
                }
                #endregion
            });

            // The trigger grid edits a List copy of the model's trigger lines.
            _dtgTrigger.ItemsSource = _currModel.SellPromoTriggerModel.ToList();
            _dtgTrigger.KeyDown += dtgSelectPromo;
            // Trigger commit rules. DiscountPrice must be above zero unless the promoted item is
            // its own trigger. TriggerValue and TriggerQuantity may be zero but not negative. A
            // line with a trigger item cannot also have both a positive value and a positive
            // quantity.
            _dtgTrigger.RowEditEnding += new EventHandler<DataGridRowEditEndingEventArgs>((sender, e) =>
                {
                    if (e.EditAction == DataGridEditAction.Commit)
                    {
                        var newElement = e.Row.Item as SellPromoTriggerModel;
                        if (newElement != null)
                        {
                            // ItemId is compared with the nullable TriggerItemId. A null
                            // TriggerItemId never matches, so group and value triggers always need
                            // a positive DiscountPrice.
                            if (newElement.DiscountPrice <= 0 && newElement.ItemId != newElement.TriggerItemId)
                            {
                                new PopUp(TypePopUp.attention, _Labels.Labels.DiscountPriceNotValid).ShowEx();
                                e.Cancel = true;
                                return;
                            }

                            if (newElement.TriggerValue < 0)
                            {
                                new PopUp(TypePopUp.attention, _Labels.Labels.TriggerValueNotValid).ShowEx();
                                e.Cancel = true;
                                return;
                            }

                            if (newElement.TriggerQuantity < 0)
                            {
                                new PopUp(TypePopUp.attention, _Labels.Labels.TriggerQuantityNotValid).ShowEx();
                                e.Cancel = true;
                                return;
                            }

                            // A null TriggerItemId makes the comparison with zero false. A group
                            // trigger with both a value and a quantity therefore passes this
                            // check.
                            if (newElement.TriggerValue > 0 && newElement.TriggerQuantity > 0 && newElement.TriggerItemId > 0)
                            {
                                new PopUp(TypePopUp.attention, _Labels.Labels.TriggerPromoNotValid).ShowEx();
                                e.Cancel = true;
                                return;
                            }
                        }
                    }

                    _currModel.SellPromoTriggerModel = (_dtgTrigger.ItemsSource as IEnumerable<SellPromoTriggerModel>)?.ToArray();
                    _currModel.DataChanged();
                });
            #endregion

            #region Last Call

            // Last call tab. Its lines add a discounted price and a number of pieces to the shared
            // item columns.
            _tabLastCall = CiD.AddTabItem(_tabDetail, _Labels.Labels.LastCall, TabItemDictionary.Dictionary);
            _dtgLastCall = CiD.AddDataGrid(_tabLastCall, DataGridDictionary.Standard);

            dg = _dtgLastCall;
            _sellPromoChilds = _currModel.SellPromoLastCallModel as SellPromoChild[];
            addCommonDetailColumn(dg, _sellPromoChilds);

            colPrice = new DataGridTextColumnCustom("PriceDiscount", _Labels.Labels.PriceDiscount, new DataGridLength(1, DataGridLengthUnitType.Star),
                                        _dtgLastCall,

                                        new FilterNumericFunction((FilterNumericType t, string s) =>
                                        (f) => FilterHelper.FilterCust((f as SellPromoLastCallModel).PriceDiscount, t, s)), LR_StringFormat.CurrencyDateGridColumn, false,
                                        BindingMode.TwoWay, UpdateSourceTrigger.LostFocus, 0, null, null, 2);
            // Same lost-focus rule as the discount price: non-empty text marks the current
            // last-call line changed. Errors are logged and not rethrown.
            colPrice.OnLostFocus += new DataGridTextColumnCustom.OnLostFocusEvent((sender, e) =>
            {
                try
                {
                    var txt = sender as TextBox;
                    if (txt != null && !txt.Text.IsNullOrEmpties())
                    {
                        var entityTmp = _dtgLastCall.CurrentItem as SellPromoLastCallModel;
                        if (entityTmp != null)
                            entityTmp.DataChanged();
                    }
                }
                catch (Exception exc)
                {
                    Logger.Error(exc);
                }
            });
            _dtgLastCall.Columns.Add(colPrice);

            // Number of pieces as an integer. The commit handler requires it to be above zero.
            _dtgLastCall.Columns.Add(new DataGridTextColumnCustom("Pieces", _Labels.Labels.Pieces, new DataGridLength(1, DataGridLengthUnitType.Star),
                                                _dtgLastCall,

                                                new FilterNumericFunction((FilterNumericType t, string s) =>
                                                (f) => FilterHelper.FilterCust((f as SellPromoLastCallModel).Pieces, t, s)), LR_StringFormat.NumericInt, false,
                                                BindingMode.TwoWay, UpdateSourceTrigger.LostFocus, 0, null, null, 4));

            btnDelete = new DataGridColumnButtonCustom(
            _Labels.Labels.Delete_Img,
            new DataGridLength(50, DataGridLengthUnitType.Pixel),
            ButtonDictionary.StandardTransparentLess);
            _dtgLastCall.Columns.Add(btnDelete);
            btnDelete.OnClick += (object sender, RoutedEventArgs e) =>
            {
                if (_dtgLastCall.SelectedItem != null && !_currModel.Confirmed && _dtgLastCall.SelectedItem != System.Windows.Data.CollectionView.NewItemPlaceholder)
                {
                    _dtgLastCall.ItemsSource = (_dtgLastCall.ItemsSource as IEnumerable<SellPromoLastCallModel>).Where((t) => t != _dtgLastCall.SelectedItem).ToList();
                    _currModel.SellPromoLastCallModel = (_dtgLastCall.ItemsSource as IEnumerable<SellPromoLastCallModel>).ToArray();
                    _currModel.DataChanged();
                }
            };

            _dtgLastCall.ItemsSource = _currModel.SellPromoLastCallModel.ToList();
            _dtgLastCall.KeyDown += dtgSelectPromo;
            // A committed last-call line needs PriceDiscount and Pieces above zero. Otherwise the
            // row stays in edit mode and the list is not copied.
            _dtgLastCall.RowEditEnding += new EventHandler<DataGridRowEditEndingEventArgs>((sender, e) =>
            {
                if (e.EditAction == DataGridEditAction.Commit)
                {
                    var newElement = e.Row.Item as SellPromoLastCallModel;
                    if (newElement != null)
                    {
                        if (newElement.PriceDiscount <= 0)
                        {
                            new PopUp(TypePopUp.attention, _Labels.Labels.PriceNotValid).ShowEx();
                            e.Cancel = true;
                            return;
                        }

                        if (newElement.Pieces <= 0)
                        {
                            new PopUp(TypePopUp.attention, _Labels.Labels.PiecesNotValid).ShowEx();
                            e.Cancel = true;
                            return;
                        }
                    }
                }

                _currModel.SellPromoLastCallModel = (_dtgLastCall.ItemsSource as IEnumerable<SellPromoLastCallModel>)?.ToArray();
                _currModel.DataChanged();
            });
            #endregion

            // The discount grid is the first detail tab shown.
            _tabDiscount.IsSelected = true;

            // Only on a master server are all slaves loaded, without images, and drawn as a server
            // map tab. Validate later reads that map back through SetServerMap.
            if (GlobalProperty.Instance().Token.ServerType == ServerType.Master)
            {
                var SlaveServer = _service.GetServerSlaves(new ServerSlaveFilter() { LoadAllSlave = false, LoadImage = false, All = true });

                DrawingTabServerMap(SlaveServer, _currModel);
            }

            // Applies the confirmed state once the page is drawn. Unchecked gives true and clears
            // Expired. Checked or an undetermined value gives false, which changes nothing.
            enableChange((!_chkConfirmed.IsChecked).GetValueOrDefault());
        }

        /// <summary>
        /// Adds the Save, Delete, Export, item-list and Close buttons to the base page's button
        /// panel, in that order, each with its own handler.
        /// </summary>
        protected override void CreateButton(WrapPanel wrapPanel)
        {
            _btnSave = CiD.AddButton(wrapPanel, _Labels.Labels.Save, _Labels.Labels.Save_Img, ButtonDictionary.Standard, ImageDictionary.Large, LabelDictionary.ButtonExternal);
            _btnSave.Click += new RoutedEventHandler(save_Click);

            _btnDelete = CiD.AddButton(wrapPanel, _Labels.Labels.Delete, _Labels.Labels.Delete_Img, ButtonDictionary.Standard, ImageDictionary.Large, LabelDictionary.ButtonExternal);
            _btnDelete.Click += new RoutedEventHandler(delete_Click);

            _btnReport = CiD.AddButton(wrapPanel, _Labels.Labels.Export, _Labels.Labels.Export_Img, ButtonDictionary.Standard, ImageDictionary.Large, LabelDictionary.ButtonExternal);
            _btnReport.Click += new RoutedEventHandler(export_Click);

            _btnGenItemList = CiD.AddButton(wrapPanel, _Labels.Labels.GenItemList, _Labels.Labels.GenItemList_Img, ButtonDictionary.Standard, ImageDictionary.Large, LabelDictionary.ButtonExternal);
            _btnGenItemList.Click += new RoutedEventHandler(btnGenItemList_Click);

            _btnClose = CiD.AddButton(wrapPanel, _Labels.Labels.Close, _Labels.Labels.Close_Img, ButtonDictionary.Standard, ImageDictionary.Large, LabelDictionary.ButtonExternal);
            _btnClose.Click += new RoutedEventHandler(_btnClose_Click);
        }

        /// <summary>
        /// Checks the header fields in order and stops at the first failure with a popup. It then
        /// copies controls and grids into the model and fills the audit fields. It returns true
        /// only when every step passes. save relies on it before calling the service.
        /// </summary>
        public bool Validate()
        {
            try
            {
                // All five grid filters are cleared before any check, whatever the outcome of
                // those checks.
                _dtgDiscount.ClearFilter();
                _dtgExtraPoint.ClearFilter();
                _dtgTakeBuy.ClearFilter();
                _dtgTrigger.ClearFilter();
                _dtgLastCall.ClearFilter();

                if (_txtSellPromoCode.Text.IsNullOrEmpties())
                {
                    new PopUp(TypePopUp.attention, _Labels.Labels.SellPromoCodeNotValid).ShowEx();
                    return false;
                }

                if (_dtpFromDatetime.SelectedDate == null)
                {
                    new PopUp(TypePopUp.attention, _Labels.Labels.DateFromSellPromoNotValid).ShowEx();
                    return false;
                }

                if (_dtpToDatetime.SelectedDate == null)
                {
                    new PopUp(TypePopUp.attention, _Labels.Labels.DateToSellPromoNotValid).ShowEx();
                    return false;
                }

                // The end date must be strictly after the start date. Equal dates count as
                // inconsistent.
                if (_dtpToDatetime.SelectedDate <= _dtpFromDatetime.SelectedDate)
                {
                    new PopUp(TypePopUp.attention, _Labels.Labels.DateInconsistent).ShowEx();
                    return false;
                }

                // Free text in the validity periods box is accepted only when the model has
                // derived at least one interval from it.
                if (!_txtValidityPeriods.Text.IsNullOrEmpties() && !_currModel.ValidityPeriodsInterval.Any())
                {
                    new PopUp(TypePopUp.attention, _Labels.Labels.ValidityPeriodsIntervalNotValid).ShowEx();
                    return false;
                }

                // Values are copied from the controls even though they are bound, so the model
                // holds what is on screen even where a binding has not yet pushed its value.
                _currModel.Description = _txtDescription.Text;
                _currModel.FromDatetime = _dtpFromDatetime.SelectedDate;
                _currModel.ToDatetime = _dtpToDatetime.SelectedDate;
                // An undetermined Confirmed box counts as not confirmed.
                _currModel.Confirmed = _chkConfirmed.IsChecked.GetValueOrDefault();
                _currModel.SellPromoCode = _txtSellPromoCode.Text;
                _currModel.UpdateBy = GlobalProperty.Instance().User;
                _currModel.UpdateDate = DateTime.Now;

                // Each grid List becomes the model array. A source of another type gives null,
                // ToArray then throws, and the catch returns false.
                _currModel.SellPromoDiscountModel = (_dtgDiscount.ItemsSource as IEnumerable<SellPromoDiscountModel>).ToArray();
                _currModel.SellPromoTakeBuyModel = (_dtgTakeBuy.ItemsSource as IEnumerable<SellPromoTakeBuyModel>).ToArray();
                _currModel.SellPromoExtraPointModel = (_dtgExtraPoint.ItemsSource as IEnumerable<SellPromoExtraPointModel>).ToArray();
                _currModel.SellPromoTriggerModel = (_dtgTrigger.ItemsSource as IEnumerable<SellPromoTriggerModel>).ToArray();
                _currModel.SellPromoLastCallModel = (_dtgLastCall.ItemsSource as IEnumerable<SellPromoLastCallModel>).ToArray();

                // Only a promotion not yet stored (ID 0) gets its creator and creation date. Later
                // saves update only UpdateBy and UpdateDate.
                if (_currModel.ID == 0)
                {
                    _currModel.CreatedBy = GlobalProperty.Instance().User;
                    _currModel.CreationDate = DateTime.Now;
                }

                // Writes the server map selection into the model before it is sent.
                SetServerMap(_currModel);

                return true;
            }
            catch (Exception e)
            {
                // Any exception is only logged. The caller sees a failed validation, with no popup
                // from this method.
                Logger.Error(e);

                return false;
            }
        }

        /// <summary>
        /// Zoom handler for the discount grid. For a real line it opens the item wizard on that
        /// item and, after a successful save, refreshes the line from the stored item. For the
        /// placeholder row it creates and saves a new item without adding it to any line.
        /// </summary>
        void btnGoItem_OnClick(object sender, RoutedEventArgs e)
        {
            if (_dtgDiscount.SelectedItem != null)
            {
                if (_dtgDiscount.SelectedItem != System.Windows.Data.CollectionView.NewItemPlaceholder)
                {
                    var currentLine = _dtgDiscount.SelectedItem as SellPromoDiscountModel;
                    if (currentLine != null)
                    {

                        // The item is loaded with folder pictures but without images or slave
                        // data. If it is not found, nothing opens.
                        var itemfound = _service.GetItem(currentLine.ItemId, new ItemsFilter() { LoadAllSlave = false, LoadImage = false, LoadFolderPicture = true }).ItemModel;
                        if (itemfound != null)
                        {
                            Modules._Items.Wizard.Wizard_Item _Wizard_Item = new Modules._Items.Wizard.Wizard_Item(itemfound, itemfound.ItemCode + " - " + itemfound.ShortDescription, _client, _service);
                            var _Wizard_ItemPageWizard = new PageWizard(this, _Wizard_Item, _Labels.Labels.Items, _Labels.Labels.Items_Img, SolteRel.Utility.UtilityModules.CanSave, false);
                            if ((bool)_Wizard_ItemPageWizard.ShowDialog())
                            {
                                ItemModel result;
                                // The error popup also appears when the wizard gives no model.
                                // Only a successful save refreshes the line.
                                if (_Wizard_ItemPageWizard.TryGetModel(out result) && _service.AddOrUpdateItem(result).Result)
                                {
                                    var resultTmp = _service.GetItem(result.ID, new ItemsFilter() { LoadAllSlave = false, LoadImage = false, LoadFolderPicture = true })?.ItemModel;
                                    if (resultTmp != null)
                                    {
                                        currentLine.ItemId = resultTmp.ID;
                                        currentLine.ItemDescription = resultTmp.Description;
                                        currentLine.ItemCode = resultTmp.ItemCode;

                                        // The line's price is the item's entry for the configured
                                        // sell price group, or 0 when the item has no such entry.
                                        currentLine.ItemPrice = resultTmp.PriceTable.Where((w) => w.PriceGroupID == _serverConfig.SellPriceGroup).FirstOrDefault()?.Price ?? 0;

                                        currentLine.DataChanged();
                                    }
                                }
                                else
                                    new PopUp(TypePopUp.error, _Labels.Labels.AddOrUpdateError, this).ShowEx();
                            }
                        }
                    }
                }
                else
                {
                    // The placeholder row opens the wizard on an empty item. A saved new item is
                    // not placed into the grid.
                    Modules._Items.Wizard.Wizard_Item _Wizard_Item = new Modules._Items.Wizard.Wizard_Item(new ItemModel(), _Labels.Labels.NewItem, _client, _service);
                    var _Wizard_ItemPageWizard = new PageWizard(this, _Wizard_Item, _Labels.Labels.Items, _Labels.Labels.Items_Img, SolteRel.Utility.UtilityModules.CanSave, false);
                    if ((bool)_Wizard_ItemPageWizard.ShowDialog())
                    {
                        ItemModel result;
                        if (_Wizard_ItemPageWizard.TryGetModel(out result) && !(_service.AddOrUpdateItem(result)).Result)
                            new PopUp(TypePopUp.error, _Labels.Labels.AddOrUpdateError, this).ShowEx();
                    }
                }
            }
        }

        /// <summary>
        /// When enabled is true, clears Expired on the checkbox, which the two-way binding carries
        /// to the model. When false it does nothing. It does not change IsEnabled on any control.
        /// </summary>
        void enableChange(Boolean enabled)
        {
            if (enabled)
            {
                _chkExpired.IsChecked = false;
            }
        }

        /// <summary>
        /// Fills an empty promotion code from the service. An existing code is kept.
        /// </summary>
        void btnTakeCode_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (_txtSellPromoCode.Text.IsNullOrEmpties())
                {
                    _currModel.SellPromoCode = _service.TakeSellPromoCode();
                }

                // DataChanged runs even when the code was already there, so pressing the button
                // always marks the promotion changed. Errors are logged.
                _currModel.DataChanged();
            }
            catch (Exception exc)
            {
                Logger.Error(exc);
            }
        }

        /// <summary>
        /// Resolves a code typed in the trigger item cell of the current trigger line and makes
        /// that item the line's only trigger. Empty text does nothing. Errors are logged.
        /// </summary>
        void colItemTrigger_OnLostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                var txt = sender as TextBox;
                if (txt != null && !txt.Text.IsNullOrEmpties())
                {
                    // Leading and trailing spaces are trimmed before the barcode and item-code
                    // lookups.
                    var code = txt.Text.Trim();
                    var entityTmp = _dtgTrigger.CurrentItem as SellPromoTriggerModel;
                    if (entityTmp != null)
                    {
                        var itemTaked = _service.GetItems(new ItemsFilter() { WithPricingInfo = true, LoadAllSlave = false, LoadImage = false, Barcode = code })?.ItemModels?.FirstOrDefault();
                        if (itemTaked == null)
                            itemTaked = _service.GetItems(new ItemsFilter() { WithPricingInfo = true, LoadAllSlave = false, LoadImage = false, ItemCode = code })?.ItemModels?.FirstOrDefault();

                        // The item is looked up by barcode first and by item code second. If
                        // neither matches, the user is told and the line keeps its triggers.
                        if (itemTaked == null)
                        {
                            new PopUp(TypePopUp.attention, _Labels.Labels.ItemCodeNotValid).ShowEx();
                            return;
                        }

                        // A line holds one kind of trigger. Choosing an item removes any group and
                        // resets TriggerValue to zero.
                        entityTmp.TriggerGroupId = null;
                        entityTmp.TriggerGroupCode = null;
                        entityTmp.TriggerValue = 0;

                        entityTmp.TriggerItemId = itemTaked.ID;
                        entityTmp.TriggerItemCode = itemTaked.ItemCode;
                        entityTmp.TriggerDescription = itemTaked.Description;
                        // Quantity, which the Stock column shows, becomes the trigger item's
                        // stock, overwriting the promoted item's stock on this line.
                        entityTmp.Quantity = itemTaked.Stock;

                        entityTmp.DataChanged();
                    }
                }
            }
            catch (Exception exc)
            {
                Logger.Error(exc);
            }
        }

        /// <summary>
        /// Resolves a group code typed in the trigger group cell and makes that group the line's
        /// only trigger. Empty text does nothing. Errors are logged.
        /// </summary>
        void colGroupTrigger_OnLostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                var txt = sender as TextBox;
                if (txt != null && !txt.Text.IsNullOrEmpties())
                {
                    var code = txt.Text;
                    var entityTmp = _dtgTrigger.CurrentItem as SellPromoTriggerModel;
                    if (entityTmp != null)
                    {
                        // The first group the service returns for the code is used.
                        var itemTaked = _service.GetGroups(new GroupsFilter() { GroupCode = code })?.FirstOrDefault();

                        // An unknown group code is reported and the line keeps its triggers.
                        if (itemTaked == null)
                        {
                            new PopUp(TypePopUp.attention, _Labels.Labels.GroupCodeNotValid).ShowEx();
                            return;
                        }

                        // Choosing a group removes any trigger item and resets TriggerValue to
                        // zero. TriggerDescription then holds the group name.
                        entityTmp.TriggerItemId = null;
                        entityTmp.TriggerItemCode = null;
                        entityTmp.TriggerValue = 0;

                        entityTmp.TriggerGroupId = itemTaked.ID;
                        entityTmp.TriggerGroupCode = itemTaked.GroupCode;
                        entityTmp.TriggerDescription = itemTaked.GroupName;

                        entityTmp.DataChanged();
                    }
                }
            }
            catch (Exception exc)
            {
                Logger.Error(exc);
            }
        }

        /// <summary>
        /// F1 handler shared by all five grids. It opens an item lookup in ItemCode or
        /// TriggerItemCode cells and a group lookup in TriggerGroupCode cells.
        /// </summary>
        private void dtgSelectPromo(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.Key == Key.F1)
                {
                    // F1 is marked handled before any check, so in these grids it never reaches
                    // default handling, even when no lookup opens.
                    e.Handled = true;
                    var dataGrid = (sender as DataGridCustom);
                    if (dataGrid != null)
                    {
                        var col = dataGrid.CurrentColumn as DataGridTextColumnCustom;
                        if (col != null)
                        {
                            if (col.Name == "TriggerItemCode")
                                selectItem(dataGrid);

                            else if (col.Name == "ItemCode")
                                selectItem(dataGrid);

                            else if (col.Name == "TriggerGroupCode")
                                selectGroup(dataGrid);
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                Logger.Error(exc);
            }
        }

        /// <summary>
        /// Opens a single-choice group discovery for the TriggerGroupCode cell of a trigger line.
        /// Other line types and other columns are ignored.
        /// </summary>
        private void selectGroup(DataGridCustom dg)
        {
            try
            {
                var currentLine = dg.SelectedItem as SellPromoChild;

                if (currentLine != null)
                {
                    var col = dg.CurrentColumn as DataGridTextColumnCustom;
                    if (col != null)
                    {
                        var currLine = dg.SelectedItem as SellPromoTriggerModel;
                        if (currLine != null)
                        {
                            if (col.Name == "TriggerGroupCode")
                            {
                                var selected = new DiscoveryGroup(SelectionMode.Single, _client, null, null, GroupsType.SELECTION_GROUP);
                                selected.ShowEx();
                                if (selected.DialogResult.GetValueOrDefault())
                                {
                                    // Unlike colGroupTrigger_OnLostFocus, this path clears the
                                    // trigger item but leaves TriggerValue as it is.
                                    currLine.TriggerItemId = null;
                                    currLine.TriggerItemCode = null;

                                    currLine.TriggerGroupId = selected.SelectedItem.ID;
                                    currLine.TriggerGroupCode = selected.SelectedItem.GroupCode;
                                    currLine.TriggerDescription = selected.SelectedItem.GroupName;

                                    currentLine.DataChanged();
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                Logger.Error(exc);
            }
        }

        /// <summary>
        /// Opens a single-choice item discovery for the selected line. On a trigger line it fills
        /// either the promoted item or the trigger item, depending on the column. On other line
        /// types it fills the promoted item. A cancelled dialog leaves the line unchanged.
        /// </summary>
        private void selectItem(DataGridCustom dg)
        {
            try
            {
                var currentLine = dg.SelectedItem as SellPromoChild;

                if (currentLine != null)
                {
                    var col = dg.CurrentColumn as DataGridTextColumnCustom;
                    if (col != null)
                    {
                        var currLine = dg.SelectedItem as SellPromoTriggerModel;
                        if (currLine != null)
                        {
                            if (col.Name == "ItemCode")
                            {
                                // The discovery opens pre-filtered by the current item code. On
                                // confirmation it copies the item, price, the three costs and
                                // quantity.
                                var selected = new DiscoveryItem(SelectionMode.Single, _client, currLine.ItemCode);
                                selected.ShowEx();
                                if (selected.DialogResult.GetValueOrDefault())
                                {
                                    currLine.ItemId = selected.SelectedItem.ID;
                                    currLine.ItemDescription = selected.SelectedItem.Description;
                                    currLine.ItemCode = selected.SelectedItem.ItemCode;

                                    // A missing price or cost becomes 0.
                                    currLine.ItemPrice = selected.SelectedItem.Price ?? 0;
                                    currentLine.AvgCost = selected.SelectedItem?.AvgCost ?? 0;
                                    currentLine.ListCost = selected.SelectedItem?.ListCost ?? 0;
                                    currentLine.LastCost = selected.SelectedItem?.LastCost ?? 0;
                                    currLine.Quantity = selected.SelectedItem.Quantity;
                                    currentLine.DataChanged();
                                }
                            }

                            else if (col.Name == "TriggerItemCode")
                            {
                                var selected = new DiscoveryItem(SelectionMode.Single, _client, currLine.TriggerItemCode);
                                selected.ShowEx();

                                // Cancelling the lookup leaves the line as it was.
                                if (selected.DialogResult.GetValueOrDefault())
                                {
                                    currLine.TriggerGroupId = null;
                                    currLine.TriggerGroupCode = null;
                                    currLine.TriggerValue = 0;

                                    currLine.TriggerItemId = selected.SelectedItem.ID;
                                    currLine.TriggerItemCode = selected.SelectedItem.ItemCode;

                                    currLine.TriggerDescription = selected.SelectedItem.Description;
                                    currLine.Quantity = selected.SelectedItem.Quantity;

                                    currentLine.DataChanged();
                                }
                            }
                        }
                        else
                        {
                            // For non-trigger lines the dialog is shown before the column is
                            // checked. Values are written only for the ItemCode column, and
                            // ListCost and LastCost are not set here.
                            var selected = new DiscoveryItem(SelectionMode.Single, _client, currentLine.ItemCode);
                            selected.ShowEx();

                            if (col.Name == "ItemCode" && selected.DialogResult.GetValueOrDefault())
                            {
                                currentLine.ItemId = selected.SelectedItem.ID;
                                currentLine.ItemDescription = selected.SelectedItem.Description;
                                currentLine.ItemCode = selected.SelectedItem.ItemCode;

                                currentLine.ItemPrice = selected.SelectedItem.Price ?? 0;
                                currentLine.AvgCost = selected.SelectedItem.AvgCost ?? 0;
                                currentLine.Quantity = selected.SelectedItem.Quantity;
                                currentLine.DataChanged();
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                Logger.Error(exc);
            }
        }

        /// <summary>
        /// Adds the columns all five grids share, in this order: item code, description, stock,
        /// price, average, last and CediCost costs, and the OnlyFidelity check. It also adds the
        /// commit handler that rejects duplicate or missing items. The sellPromoChilds argument is
        /// not read here.
        /// </summary>
        void addCommonDetailColumn(DataGridCustom dataGrid, SellPromoChild[] sellPromoChilds)
        {
            //ITEM CODE
            var colItem = new DataGridTextColumnCustom(
                "ItemCode",
                _Labels.Labels.ItemCode,
                new DataGridLength(2, DataGridLengthUnitType.Star),
                dataGrid,
                new FilterFunction((FilterStringType t, string s) =>
                    (f) => FilterHelper.FilterCust((f as SellPromoChild).ItemCode, t, s)),
                "");
            // Order 1 puts the item code first among the numbered columns.
            colItem.Order = 1;
            // When the item code cell loses focus, the typed code is looked up as a barcode, then
            // as an item code, with price, cost and stock. The line is filled only if the item has
            // price entries. The line is marked changed for any non-empty code. Errors are logged.
            colItem.OnLostFocus += new DataGridTextColumnCustom.OnLostFocusEvent((sender, e) =>
                {
                    try
                    {
                        var txt = sender as TextBox;
                        if (txt != null)
                        {
                            var newElement = dataGrid.SelectedItem as SellPromoChild;
                            if (newElement != null)
                            {
                                var code = txt.Text;

                                if (!code.IsNullOrEmpties())
                                {
                                    var itemTaked = _service.GetItems(new ItemsFilter() { WithPricingInfo = true, Barcode = code, WithItemCost = true, WithItemStock = true })?.ItemModels?.FirstOrDefault();
                                    if (itemTaked == null)
                                        itemTaked = _service.GetItems(new ItemsFilter() { WithPricingInfo = true, ItemCode = code, WithItemCost = true, WithItemStock = true })?.ItemModels?.FirstOrDefault();

                                    // An item with an empty price table is treated as not found,
                                    // and the line keeps whatever was typed.
                                    if (itemTaked != null && itemTaked.PriceTable.Any())
                                    {
                                        // The costs come from the first cost entry of the item.
                                        // With none, each cost becomes 0.
                                        var itemCost = itemTaked?.ItemCost?.FirstOrDefault();

                                        newElement.ItemId = itemTaked.ID;
                                        newElement.ItemDescription = itemTaked.Description;
                                        newElement.ItemCode = itemTaked.ItemCode;

                                        // Same price rule as the zoom handler: the entry for the
                                        // configured sell price group, or 0.
                                        newElement.ItemPrice = itemTaked.PriceTable.Where((w) => w.PriceGroupID == _serverConfig.SellPriceGroup).FirstOrDefault()?.Price ?? 0;
                                        newElement.AvgCost = itemCost?.AvgCost ?? 0;
                                        newElement.ListCost = itemCost?.ListCost ?? 0;
                                        newElement.LastCost = itemCost?.LastCost ?? 0;

                                        newElement.Quantity = itemTaked.Stock;
                                    }
                                    newElement.DataChanged();
                                }
                            }
                        }
                    }
                    catch (Exception exc)
                    {
                        Logger.Error(exc);
                    }
                });
            dataGrid.Columns.Add(colItem);

            // Read-only description, filled by the code lookups.
            dataGrid.Columns.Add(new DataGridTextColumnCustom("ItemDescription", _Labels.Labels.Description, new DataGridLength(3, DataGridLengthUnitType.Star),
                                                    dataGrid,

                                                    new FilterFunction((FilterStringType t, string s) =>
                                                        (f) => FilterHelper.FilterCust((f as SellPromoChild).ItemDescription, t, s)), null, true));



            // Bound to Quantity but labelled as stock. It is read-only and filled from item stock.
            dataGrid.Columns.Add(new DataGridTextColumnCustom("Quantity", _Labels.Labels.Stock, new DataGridLength(1, DataGridLengthUnitType.Star),
                                                    dataGrid,

                                                    new FilterNumericFunction((FilterNumericType t, string s) =>
                                                        (f) => FilterHelper.FilterCust((f as SellPromoChild).Quantity, t, s)), LR_StringFormat.Numeric2Digit, true));

            // ItemPrice is read-only in the cell. Double-clicking it in the discount grid edits
            // the item's server price instead.
            dataGrid.Columns.Add(new DataGridTextColumnCustom("ItemPrice", _Labels.Labels.Price, new DataGridLength(1, DataGridLengthUnitType.Star),
                                                     dataGrid,

                                                     new FilterNumericFunction((FilterNumericType t, string s) =>
                                                        (f) => FilterHelper.FilterCust((f as SellPromoChild).ItemPrice, t, s)), LR_StringFormat.CurrencyDateGridColumn, true));

            dataGrid.Columns.Add(new DataGridTextColumnCustom("AvgCost", _Labels.Labels.AvgCost, new DataGridLength(1, DataGridLengthUnitType.Star),
                                                    dataGrid,

                                                    new FilterNumericFunction((FilterNumericType t, string s) =>
                                                        (f) => FilterHelper.FilterCust((f as SellPromoChild).AvgCost, t, s)), LR_StringFormat.CurrencyDateGridColumn, true));

            dataGrid.Columns.Add(new DataGridColumnTxt("LastCost", _Labels.Labels.LastCost, new DataGridLength(1, DataGridLengthUnitType.Star),
                                                    dataGrid,

                                                    new FilterNumericFunction((FilterNumericType t, string s) =>
                                                        (f) => FilterHelper.FilterCust((f as SellPromoChild).LastCost, t, s)), true, LR_StringFormat.CurrencyDateGridColumn));

            dataGrid.Columns.Add(new DataGridColumnTxt("CediCost", _Labels.Labels.CediCost, new DataGridLength(1, DataGridLengthUnitType.Star),
                                                    dataGrid,

                                                    new FilterNumericFunction((FilterNumericType t, string s) =>
                                                        (f) => FilterHelper.FilterCust((f as SellPromoChild).CediCost, t, s)), true, LR_StringFormat.CurrencyDateGridColumn));

            // A per-line fidelity flag that the user can edit, separate from the header's
            // OnlyFidelity.
            dataGrid.Columns.Add(new DataGridCheckBoxColumnCustom(property: "OnlyFidelity",
                                        header: _Labels.Labels.OnlyFidelity,
                                        width: new DataGridLength(1, DataGridLengthUnitType.Star),
                                        tableGUI: dataGrid,

                                        filterFunction: new FilterBoolFunction((bool t) => (f) => FilterHelper.FilterCust((f as SellPromoChild).OnlyFidelity, t)),
                                        hide: false,
                                        readOnly: false,
                                        orderBy: dataGrid,
                                        selectorHandler: null, order: 0, ignoreBackgroundColor: false));

            // Shared commit check. A committed line must name an item that no other kind of line
            // already uses, must not repeat an item in its own grid, and must have an item at all.
            dataGrid.RowEditEnding += new EventHandler<DataGridRowEditEndingEventArgs>((sender, e) =>
                    {
                        if (e.EditAction == DataGridEditAction.Commit)
                        {
                            var newelement = e.Row.Item;
                            var newElement = (newelement as SellPromoChild);
                            if (newElement != null)
                            {
                                var newElementType = newElement.GetType();
                                //not insert child already present
                                if (_currModel.SellPromoDiscountModel.Any((a) => a.GetType() != newElementType && a.ItemId == newElement.ItemId)
                                    || _currModel.SellPromoTakeBuyModel.Any((a) => a.GetType() != newElementType && a.ItemId == newElement.ItemId)
                                    || _currModel.SellPromoTriggerModel.Any((a) => a.GetType() != newElementType && a.ItemId == newElement.ItemId)
                                    || (dataGrid.ItemsSource as IEnumerable<SellPromoChild>).Count((c) => c.ItemId == newElement.ItemId) > 1)
                                {
                                    new PopUp(TypePopUp.attention, _Labels.Labels.ImpossibleAddItemAlreadyInsert).ShowEx();
                                    e.Cancel = true;
                                    return;
                                }

                                // A line with no resolved item, ItemId 0, cannot be committed.
                                // When such a line is found again in the same grid, the duplicate
                                // message appears first.
                                if (newElement.ItemId == 0)
                                {
                                    new PopUp(TypePopUp.attention, _Labels.Labels.InsertItemCode).ShowEx();
                                    e.Cancel = true;
                                    return;
                                }
                            }
                        }
                    });
        }

        /// <summary>
        /// Saves the promotion. It returns false when validation fails, when the service refuses
        /// the model or when an exception occurs, each with a popup except a plain validation
        /// failure, where Validate shows its own. On success it rebinds the page to the returned
        /// model, clears all change flags and the autosave, and returns true.
        /// </summary>
        bool save()
        {
            try
            {
                if (Validate())
                {
                    // The wait cursor is shown during the service call. The catch restores the
                    // arrow too.
                    GlobalStaticMethods.MouseStateWait();
                    var res = _service.AddOrUpdateSellPromo(_currModel);
                    GlobalStaticMethods.MouseStateArrow();

                    if (!res.Result)
                    {
                        new PopUp(TypePopUp.error, _Labels.Labels.AddOrUpdateError).ShowEx();
                        return false;
                    }

                    // The service's copy becomes the edited model. Every editable header binding
                    // is rebuilt on it, because the old bindings still point at the previous
                    // instance.
                    _currModel = res.SellPromoModel;
                    CiD.AddBinding(_txtSellPromoCode, "SellPromoCode", TextBox.TextProperty, _currModel, BindingMode.TwoWay);
                    CiD.AddBinding(_txtDescription, "Description", TextBox.TextProperty, _currModel, BindingMode.TwoWay);
                    CiD.AddBinding(_dtpFromDatetime, "FromDatetime", DatePicker.SelectedDateProperty, _currModel, BindingMode.TwoWay);
                    CiD.AddBinding(_dtpToDatetime, "ToDatetime", DatePicker.SelectedDateProperty, _currModel, BindingMode.TwoWay);
                    CiD.AddBinding(_chkActive, "Active", CheckBox.IsCheckedProperty, _currModel, BindingMode.TwoWay);
                    CiD.AddBinding(_chkExpired, "Expired", CheckBox.IsCheckedProperty, _currModel, BindingMode.TwoWay);
                    CiD.AddBinding(_chkConfirmed, "Confirmed", CheckBox.IsCheckedProperty, _currModel, BindingMode.TwoWay);
                    CiD.AddBinding(_chkOnlyFidelity, "OnlyFidelity", CheckBox.IsCheckedProperty, _currModel, BindingMode.TwoWay);
                    CiD.AddBinding(_intFromAge, "FromAge", IntegerUpDown.ValueProperty, _currModel);
                    CiD.AddBinding(_intToAge, "ToAge", IntegerUpDown.ValueProperty, _currModel);
                    CiD.AddBinding(_cmbGender, "_GenderInt", ComboBox.SelectedValueProperty, _currModel, BindingMode.TwoWay);
                    CiD.AddBinding(_intMinPoint, "MinPoint", IntegerUpDown.ValueProperty, _currModel);
                    CiD.AddBinding(_txtValidityPeriods, "ValidityPeriods", TextBox.TextProperty, _currModel, BindingMode.TwoWay);

                    // Every grid gets a List copy of the returned lines, so the grids can add rows.
                    _dtgDiscount.ItemsSource = _currModel.SellPromoDiscountModel.ToList();
                    _dtgExtraPoint.ItemsSource = _currModel.SellPromoExtraPointModel.ToList();
                    _dtgTakeBuy.ItemsSource = _currModel.SellPromoTakeBuyModel.ToList();
                    _dtgTrigger.ItemsSource = _currModel.SellPromoTriggerModel.ToList();
                    _dtgLastCall.ItemsSource = _currModel.SellPromoLastCallModel.ToList();
                    // The model and each returned line end with IsChanged false, so the close
                    // check sees no pending change right after saving.
                    _currModel.DataChanged();
                    _currModel.IsChanged = false;

                    (_currModel.SellPromoDiscountModel as SellPromoChild[]).ToList().ForEach((f) => f.IsChanged = false);
                    (_currModel.SellPromoExtraPointModel as SellPromoChild[]).ToList().ForEach((f) => f.IsChanged = false);
                    (_currModel.SellPromoTakeBuyModel as SellPromoChild[]).ToList().ForEach((f) => f.IsChanged = false);
                    (_currModel.SellPromoTriggerModel as SellPromoChild[]).ToList().ForEach((f) => f.IsChanged = false);
                    (_currModel.SellPromoLastCallModel as SellPromoChild[]).ToList().ForEach((f) => f.IsChanged = false);
                }
                else
                    return false;

                // The success popup comes before ClearAutosave, and both run only on a successful
                // save.
                new PopUp(TypePopUp.info, _Labels.Labels.SaveDone).ShowEx();
                ClearAutosave();


                return true;
            }
            catch (Exception exc)
            {
                // On failure the cursor is reset and a generic error is shown. The autosave is
                // kept.
                Logger.Error(exc);
                GlobalStaticMethods.MouseStateArrow();
                new PopUp(TypePopUp.error, _Labels.Labels.AddOrUpdateError).ShowEx();
                return false;
            }
        }

        /// <summary>
        /// Builds an item list from the lines of the selected detail tab (discount when no other
        /// detail tab is selected) and opens it in the item-list wizard. Errors are logged.
        /// </summary>
        void btnGenItemList_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var _sellPromoChilds = _dtgDiscount.ItemsSource as IEnumerable<SellPromoChild>;
                if (_tabTrigger.IsSelected)
                {
                    _sellPromoChilds = _dtgTrigger.ItemsSource as IEnumerable<SellPromoChild>;
                }
                else if (_tabTakeBuy.IsSelected)
                {
                    _sellPromoChilds = _dtgTakeBuy.ItemsSource as IEnumerable<SellPromoChild>;
                }
                else if (_tabExtraPoint.IsSelected)
                {
                    _sellPromoChilds = _dtgExtraPoint.ItemsSource as IEnumerable<SellPromoChild>;
                }
                else if (_tabLastCall.IsSelected)
                {
                    _sellPromoChilds = _dtgLastCall.ItemsSource as IEnumerable<SellPromoChild>;
                }

                // Each item appears once. For example, lines for items 5, 7 and 5 give the array
                // {5, 7}.
                var itemSearch = _sellPromoChilds.Select((s) => s.ItemId).Distinct().ToArray();

                _service.TakeItemPrefix(new NumerationsModel() { NumerationType = NumerationType.ITEMLIST }).NumerationsModel.GetNumerationCode();
                var autor = GlobalProperty.Instance().User;

                // The list is created on the server from those items, the current user and the
                // promotion code.
                var itemListGenereted = _service.CreateItemListFromDoc(itemSearch, autor, _currModel.SellPromoCode);

                // The window key includes the new list's ID, so each generated list opens under
                // its own name.
                ShowWindows(typeof(Modules._ItemList.Wizard.Wizard_ItemList), "Wizard_ItemList" + itemListGenereted.ItemListModel.ID, new object[] { _client, itemListGenereted.ItemListModel, _Labels.Labels.EditItemList, _Labels.Labels.itemlists_img.ToBitmap() });
            }
            catch (Exception exc)
            {
                Logger.Error(exc);
            }
        }

        /// <summary>
        /// Shows a two-list popup for choosing export fields, using constrLine to draw each entry.
        /// It returns false only when the popup's result is explicitly false; an unset result
        /// counts as accepted.
        /// </summary>
        bool graphicSelectProperty(List<KeyString> listPropertySelected, List<KeyString> listPropertyDescriptorTrue)
        {
            var listBox = new VisualApplicationFramework.Controls.CustomControl.DoubleList<KeyString>(constrLine, listPropertyDescriptorTrue, listPropertySelected, _Labels.Labels.DoubleListLeft, _Labels.Labels.DoubleListRight);
            var popup = new PopUp(TypePopUp.question, _Labels.Labels.SelectField, this);
            popup.ControlWrapPanel.Children.Add(listBox);
            popup.ShowEx();

            if (popup.DialogResult == false) return false;
            else return true;
        }

        /// <summary>
        /// Exports each kind of promotion line that has at least one line. Each kind gets its own
        /// field-selection popup and its own report. Cancelling a popup skips only that kind.
        /// </summary>
        void export_Click(object sender, RoutedEventArgs e)
        {
            var listExportProprety = new List<KeyString>();
            var listBoxSource = new List<KeyString>();

            var listSellPromoDiscount = _currModel.SellPromoDiscountModel.ToList();
            if (listSellPromoDiscount.Count > 0)
            {
                // Fills the source list with the exportable properties of the line type, then lets
                // the user pick from it.
                ExportToExcelHelper.ListDescriptorTrue(listBoxSource, typeof(SellPromoDiscountModel), 2);
                //Graphic selection property
                if (graphicSelectProperty(listExportProprety, listBoxSource))
                {
                    // The report name is built from the promotion description; a null
                    // Description adds nothing to it.
                    var descrReport = _Labels.Labels.Promo + "_" + _Labels.Labels.Discount + "_" + _currModel.Description;
                    ExportToExcelHelper.ExportToExcel<SellPromoDiscountModel>(listExportProprety, descrReport, listSellPromoDiscount, "");
                }
            }

            var listSellPromoTakeBuy = _currModel.SellPromoTakeBuyModel.ToList();
            if (listSellPromoTakeBuy.Count > 0)
            {
                ExportToExcelHelper.ListDescriptorTrue(listBoxSource, typeof(SellPromoTakeBuyModel), 2);
                //Graphic selection property
                if (graphicSelectProperty(listExportProprety, listBoxSource))
                {
                    // The report name is built as for discounts: promotion label, line kind and
                    // description.
                    var descrReport = _Labels.Labels.Promo + "_" + _Labels.Labels.TakeBuy + "_" + _currModel.Description;
                    ExportToExcelHelper.ExportToExcel<SellPromoTakeBuyModel>(listExportProprety, descrReport, listSellPromoTakeBuy, "");
                }
            }

            var listSellPromoExtraPoint = _currModel.SellPromoExtraPointModel.ToList();
            if (listSellPromoExtraPoint.Count > 0)
            {
                ExportToExcelHelper.ListDescriptorTrue(listBoxSource, typeof(SellPromoExtraPointModel), 2);
                //Graphic selection property
                if (graphicSelectProperty(listExportProprety, listBoxSource))
                {
                    var descrReport = _Labels.Labels.Promo + "_" + _Labels.Labels.ExtraPoint + "_" + _currModel.Description;
                    ExportToExcelHelper.ExportToExcel<SellPromoExtraPointModel>(listExportProprety, descrReport, listSellPromoExtraPoint, "");
                }
            }

            var listSellPromoTrigger = _currModel.SellPromoTriggerModel.ToList();
            if (listSellPromoTrigger.Count > 0)
            {
                ExportToExcelHelper.ListDescriptorTrue(listBoxSource, typeof(SellPromoTriggerModel), 2);
                //Graphic selection property
                if (graphicSelectProperty(listExportProprety, listBoxSource))
                {
                    var descrReport = _Labels.Labels.Promo + "_" + _Labels.Labels.Trigger + "_" + _currModel.Description;
                    ExportToExcelHelper.ExportToExcel<SellPromoTriggerModel>(listExportProprety, descrReport, listSellPromoTrigger, "");
                }
            }

            var listSellPromoLastCall = _currModel.SellPromoLastCallModel.ToList();
            if (listSellPromoLastCall.Count > 0)
            {
                ExportToExcelHelper.ListDescriptorTrue(listBoxSource, typeof(SellPromoLastCallModel), 2);
                //Graphic selection property
                if (graphicSelectProperty(listExportProprety, listBoxSource))
                {
                    var descrReport = _Labels.Labels.Promo + "_" + _Labels.Labels.LastCall + "_" + _currModel.Description;
                    ExportToExcelHelper.ExportToExcel<SellPromoLastCallModel>(listExportProprety, descrReport, listSellPromoLastCall, "");
                }
            }
        }

        /// <summary>
        /// Draws one entry of the field-selection lists as a label showing the KeyString's Value.
        /// </summary>
        ListViewItemExtended<KeyString> constrLine(KeyString keyString)
        {
            return new ListViewItemExtended<KeyString>(
                    keyItem: keyString,
                    nameDictionary: ListViewItemDictionary.Standard)
            {
                Content = CiD.AddLabel(null, keyString.Value, LabelDictionary.StandardViewDouble)
            };
        }

        /// <summary>
        /// Deletes the promotion and closes the page. A promotion whose Active is false is refused
        /// with a popup. An unsaved one (ID 0) simply closes. A failed server delete leaves the
        /// page open.
        /// </summary>
        void delete_Click(object sender, RoutedEventArgs e)
        {
            if (!_currModel.Active)
            {
                new PopUp(TypePopUp.attention, _Labels.Labels.SellPromoActive).ShowEx();
                return;
            }

            if(_currModel.ID != 0 && !_service.DeleteSellPromos(new SellPromoModel[] { _currModel })) {
                new PopUp(TypePopUp.error, _Labels.Labels.DeleteError).ShowEx();
                return;
            }

            Close();
        }

        /// <summary>
        /// The result is not used. save shows its own popups for success and failure.
        /// </summary>
        void save_Click(object sender, RoutedEventArgs e)
        {
            save();
        }

        /// <summary>
        /// Closes the page after offering to save. Changes count if the model or any line in the
        /// five arrays is marked changed. Grid edits not yet copied into the arrays do not count.
        /// </summary>
        void _btnClose_Click(object sender, RoutedEventArgs e)
        {
            if (_currModel.IsChanged
                || _currModel.SellPromoDiscountModel.Any((w) => w.IsChanged)
                || _currModel.SellPromoExtraPointModel.Any((w) => w.IsChanged)
                || _currModel.SellPromoTakeBuyModel.Any((w) => w.IsChanged)
                || _currModel.SellPromoLastCallModel.Any((w) => w.IsChanged)
                || _currModel.SellPromoTriggerModel.Any((w) => w.IsChanged))
            {
                // A confirmed promotion closes without any question, even with changes.
                if (!_currModel.Confirmed)
                {
                    var popup = new PopUp(TypePopUp.questionYesNo, _Labels.Labels.SavingBeforeClose);
                    popup.ShowEx();
                    // An unset answer counts as yes. A failed save keeps the page open, and
                    // answering no closes without saving.
                    if ((bool)(popup.DialogResult ?? true))
                        if (!save())
                            return;
                }
            }
            Close();
        }

        /// <summary>
        /// No page-specific cleanup is done on dispose or on finalize.
        /// </summary>
        protected override void OnDispose()
        {
        }

        protected override void OnFinalize()
        {
        }

        #endregion Methods
    }
}
