/*
 * Provides the WPF wizard page that creates and edits a buy-type sell promotion: a header tab of
 * fields bound to a SellPromoModel and a detail grid of discount rows. The constructor stores the
 * model and the service objects and, for an unconfirmed promotion, starts autosave through the
 * base page. AfterLoad builds the header and then the detail, and fills in a default code on a
 * background task. The Confirmed check box locks or unlocks editing through enableChange. The grid
 * works on a list copied from the model, and the rows go back into the model on row edit ending
 * and in Validate. save validates, sends the model to the service, then rebinds every control to
 * the model the server returns.
 */
using ClientModule.CS_ObjectProviders.Discovery;
using Common.Enum;
using Common.GlobalProperties;
using Common.Helper;
using Common.Helper.Extention;
using Common.Model;
using Common.Model.Filter;
using Common.Service.ServiceHelper;
using Common.Service.ServiceModel.Documents;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Client.Modules._ItemList.Wizard;
using System.Data;
using Common.Service.ServiceModel.SellPromo.Response;
using VisualApplicationFramework;
using VisualApplicationFramework.Controls.CustomControl.CustomDateColums;

namespace Client.Modules._SellPromo.Wizard
{
    /// <summary>
    /// Logica di interazione per Wizard_SellPromoBuy.xaml
    /// </summary>
    public partial class Wizard_SellPromoBuy : PageAncestralHeaderDetail
    {
        #region Variables

        /// <summary>
        /// The promotion being edited. save replaces it with the instance the server returns, so
        /// handlers and lambdas read this field each time instead of holding on to an earlier
        /// reference.
        /// </summary>
        private SellPromoModel _currModel;

        private System.Windows.Controls.ComboBox _cmbSupplier;
        private Button _btnTakeCode;
        private Button _btnGenItemList;
        private System.Windows.Controls.TextBox _txtSellPromoCode, _txtDescription;
        private DatePicker _dtpFromDatetime, _dtpToDatetime;
        private CheckBox _chkConfirmed, _chkActive, _chkExpired;

        private TabItem _tabGeneral, _tabDiscount;

        private VisualApplicationFramework.Controls.CustomControl.DataGridCustom _dtgDiscount;

        /// <summary>
        /// Performs every data call on this page: numeration, supplier and item lookups, save,
        /// delete and item-list creation.
        /// </summary>
        private Client.Services.Service _service;
        /// <summary>
        /// Not used for calls here; it is only handed on to the item reference lookup page and to
        /// the item list wizard.
        /// </summary>
        private CR_ClientManagerService.ClientManagerService _client;

        #endregion Variables

        #region Properties

        /// <summary>
        /// The base page reads the edited model through this property. Because it returns the
        /// field, it already gives the saved instance once save has swapped the model.
        /// </summary>
        protected override Models CurrentModel
        {
            get { return this._currModel; }
        }

        #endregion Properties

        #region Constructor

        /// <summary>
        /// Re-entrancy guard for cmbSupplier_SelectionChanged. It is set to false just before that
        /// handler reverts the selection, so the nested SelectionChanged raised by the revert skips
        /// all processing and then sets the flag back to true.
        /// </summary>
        bool _handleSelection = true;
        public Wizard_SellPromoBuy(string namePage
                                , CR_ClientManagerService.ClientManagerService clientManager
                                , SellPromoModel sellPromoModel
                                , string title
                                , System.Drawing.Bitmap logo
                                , Client.Services.Service service
                                )
            : base(title
                  , logo
                  , namePage
                  )
        {
            InitializeComponent();

            this._client = clientManager;
            this._currModel = sellPromoModel;
            this._service = service;
            this.Topmost = false;

            // Only an unconfirmed promotion gets autosave. The model that
            // StartAutosaveAndCheckPending returns replaces the one passed in. The lambda reads
            // the field whenever it is invoked, so it yields the current model even after a save.
            if (!this._currModel.Confirmed)
            {
                this._currModel = this.StartAutosaveAndCheckPending<SellPromoModel>(() => this._currModel);
            }
        }

        #endregion Constructor

        #region Methods

        /// <summary>
        /// Controls are created here rather than in the constructor. DrawingHeader must run before
        /// DrawingDetail, because DrawingDetail ends with enableChange, which touches the header
        /// controls without null checks.
        /// </summary>
        protected override void AfterLoad(object sender, EventArgs e)
        {
            base.AfterLoad(sender, e);

            this.DrawingHeader();
            this.DrawingDetail();

            this._txtSellPromoCode.Focus();
            // Assigning SelectedValue raises cmbSupplier_SelectionChanged. This is the first
            // selection, so RemovedItems is empty, the revert branch is skipped, and the model
            // keeps this supplier.
            this._cmbSupplier.SelectedValue = this._currModel.SupplierId;
            // Reset after the bindings and the supplier assignment, so that filling the form does
            // not count as a user edit when _btnClose_Click decides whether to offer a save.
            this._currModel.IsChanged = false;

            // The numeration lookup runs off the UI thread, and the model's code is assigned from
            // that thread.
            Task.Run(() =>
            {
                bool dataChanged = false;
                //Carica la codifica di default se il codice è vuoto
                if (this._currModel.SellPromoCode.IsNullOrEmpties())
                {
                    GetDefaultNumerationDefaultResponse contRes = this._service.GetDefaultNumerationDefault(NumerationType.SellPromo);
                    // If the call fails or returns no numeration, the code stays blank. Validate
                    // then refuses to save until the user types a code or uses the take-code
                    // button.
                    if (contRes.Result && contRes.NumerationsModel != null)
                    {
                        this._currModel.SellPromoCode = contRes.NumerationsModel.GetNumerationCode();
                        dataChanged = true;
                    }
                }

                if (dataChanged)
                {
                    // DataChanged is called only when a code was actually assigned.
                    this._currModel.DataChanged();
                }
            });
        }

        /// <summary>
        /// Builds the general tab in three wrap-panel rows: code, supplier, description and dates;
        /// the Active, Confirmed and Expired flags; and the read-only counters.
        /// </summary>
        protected override void DrawingHeader()
        {
            this._tabGeneral = this._tabHeader.AddTabItem(NerpLabels._Labels.Labels.Header, TabItemDictionary.Standard);
            StackPanel stackPanel, stackPanelScroll;
            WrapPanel wpanel;

            stackPanelScroll = this._tabGeneral.AddScrollView(ScrollViewDictionary.OnlyVertical).AddStackPanel(StackPanelDictionary.VerticalRightStretch);

            wpanel = stackPanelScroll.AddWrapPanel(WrapPanelDictionary.Standard);
            stackPanel = wpanel.AddStackPanel();
            this._txtSellPromoCode = stackPanel.AddTextBox(NerpLabels._Labels.Labels.SellPromoCode, TextBoxDictionary.LostFocus, LabelDictionary.Label_Img);
            this._txtSellPromoCode.AddBinding(nameof(SellPromoModel.SellPromoCode), TextBox.TextProperty, this._currModel, BindingMode.TwoWay);
            // Image-only button next to the code box; btnTakeCode_Click asks the service for a
            // code when the box is empty.
            this._btnTakeCode = stackPanel.AddButton("", NerpLabels._Labels.Labels.Prefix_Img, ButtonDictionary.StackUnique, ImageDictionary.Standard, LabelDictionary.Button_Img);
            this._btnTakeCode.Click += this.btnTakeCode_Click;

            // The supplier combo loads pages of suppliers through SuppliersProvider. It is given
            // getFilterSupp as a callback, so each query filters on the text typed at that moment.
            // It shows Society and uses ID as SelectedValue. The combo is not data-bound; the
            // model gets the supplier in the selection handler and in Validate.
            this._cmbSupplier = wpanel.AddVirtualComboBox<SupplierModel>(NerpLabels._Labels.Labels.Supplier, new ObjectProviders.SuppliersProvider(this._service, this.getFilterSupp), 20, nameof(SupplierModel.Society), nameof(SupplierModel.ID), LabelDictionary.Read, ComboboxDictionary.Standard);
            this._cmbSupplier.SelectionChanged += this.cmbSupplier_SelectionChanged;

            this._txtDescription = wpanel.AddTextBox(NerpLabels._Labels.Labels.Description, TextBoxDictionary.Standard, LabelDictionary.Label_Img);
            this._txtDescription.AddBinding(nameof(SellPromoModel.Description), TextBox.TextProperty, this._currModel, BindingMode.TwoWay);
            this._dtpFromDatetime = wpanel.AddDatePicker(NerpLabels._Labels.Labels.FromDatetime, LabelDictionary.Label_Img, DatePickerDictionary.Standard);
            this._dtpFromDatetime.AddBinding(nameof(SellPromoModel.FromDatetime), DatePicker.SelectedDateProperty, this._currModel, BindingMode.TwoWay);
            this._dtpToDatetime = wpanel.AddDatePicker(NerpLabels._Labels.Labels.ToDatetime, LabelDictionary.Label_Img, DatePickerDictionary.Standard);
            this._dtpToDatetime.AddBinding(nameof(SellPromoModel.ToDatetime), DatePicker.SelectedDateProperty, this._currModel, BindingMode.TwoWay);

            wpanel = stackPanelScroll.AddWrapPanel(WrapPanelDictionary.Standard);
            this._chkActive = wpanel.AddCheckBox(NerpLabels._Labels.Labels.Active, LabelDictionary.Label_Img, CheckBoxDictionary.Standard, true, false, false);
            this._chkActive.AddBinding(nameof(SellPromoModel.Active), CheckBox.IsCheckedProperty, this._currModel, BindingMode.TwoWay);
            // Active is bound two-way but disabled, and enableChange does not touch it, so it
            // stays read-only on this page.
            this._chkActive.IsEnabled = false;

            this._chkConfirmed = wpanel.AddCheckBox(NerpLabels._Labels.Labels.Confirmed, LabelDictionary.Label_Img, CheckBoxDictionary.Standard, true, false, false);

            this._chkExpired = wpanel.AddCheckBox(NerpLabels._Labels.Labels.Expired, LabelDictionary.Label_Img, CheckBoxDictionary.Standard, true, false, false);
            this._chkExpired.AddBinding(nameof(SellPromoModel.Expired), CheckBox.IsCheckedProperty, this._currModel, BindingMode.TwoWay);
            // Expired starts disabled. enableChange later enables or disables it together with the
            // other editable fields.
            this._chkExpired.IsEnabled = false;

            // These handlers are attached before the Confirmed binding below. When the model is
            // already confirmed, the binding can raise Checked and call enableChange(false) while
            // _dtgDiscount is still null, which is why enableChange checks the grid for null.
            this._chkConfirmed.Checked += (sender, e) => { this.enableChange(false); return; };
            this._chkConfirmed.Unchecked += (sender, e) => { this.enableChange(true); return; };

            this._chkConfirmed.AddBinding(nameof(SellPromoModel.Confirmed), CheckBox.IsCheckedProperty, this._currModel, BindingMode.TwoWay);

            wpanel = stackPanelScroll.AddWrapPanel(WrapPanelDictionary.Standard);
            TextBox txtDiscount = wpanel.AddTextBox(NerpLabels._Labels.Labels.Discount, TextBoxDictionary.Standard, LabelDictionary.Label_Img);
            // The four counters are OneWay and read-only, so they only display totals from the
            // model and never write back.
            txtDiscount.AddBinding(nameof(SellPromoModel.DiscountCount), TextBox.TextProperty, this._currModel, BindingMode.OneWay);
            txtDiscount.IsReadOnly = true;
            TextBox txtTakeBuy = wpanel.AddTextBox(NerpLabels._Labels.Labels.TakeBuy, TextBoxDictionary.Standard, LabelDictionary.Label_Img);
            txtTakeBuy.AddBinding(nameof(SellPromoModel.TakeBuyCount), TextBox.TextProperty, this._currModel, BindingMode.OneWay);
            txtTakeBuy.IsReadOnly = true;
            TextBox txtTrigger = wpanel.AddTextBox(NerpLabels._Labels.Labels.Trigger, TextBoxDictionary.Standard, LabelDictionary.Label_Img);
            txtTrigger.AddBinding(nameof(SellPromoModel.TriggerCount), TextBox.TextProperty, this._currModel, BindingMode.OneWay);
            txtTrigger.IsReadOnly = true;
            TextBox txtExtraPoint = wpanel.AddTextBox(NerpLabels._Labels.Labels.ExtraPoint, TextBoxDictionary.Standard, LabelDictionary.Label_Img);
            txtExtraPoint.AddBinding(nameof(SellPromoModel.ExtraPointCount), TextBox.TextProperty, this._currModel, BindingMode.OneWay);
            txtExtraPoint.IsReadOnly = true;

            this._tabGeneral.IsSelected = true;
        }

        /// <summary>
        /// Builds the discount grid. The shared reference, item and cost columns come first, then
        /// PriceDiscount, then the delete button column. Because of this order, Columns[0] is the
        /// reference column that selectItemRef checks for.
        /// </summary>
        protected override void DrawingDetail()
        {
            this._tabDiscount = this._tabDetail.AddTabItem(NerpLabels._Labels.Labels.Discount, TabItemDictionary.WithMinButton);
            this._dtgDiscount = this._tabDiscount.AddDataGrid(DataGridDictionary.Standard_NoStarColumns);
            this._dtgDiscount.Height = 600;
            // Adds the shared columns and, along with them, the duplicate-reference RowEditEnding
            // handler. That handler is registered before the one added further down in this
            // method, so it runs first.
            this.addCommonDetailColumn(_dtgDiscount, this._currModel.SellPromoDiscountModel);

            this._dtgDiscount.Columns.Add(new DataGridTextColumnCustom(nameof(Common.Model.SellPromoDiscountModel.PriceDiscount)
                                                                       , NerpLabels._Labels.Labels.PriceDiscount
                                                                       , new System.Windows.Controls.DataGridLength(1, DataGridLengthUnitType.Star)
                                                                       , this._dtgDiscount
                                                                       , (t, s) => f => (f as SellPromoDiscountModel).PriceDiscount.FilterCust(t, s)
                                                                       , Common.StringFormat.LR_StringFormat.CurrencyDateGridColumn
                                                                       , false
                                                                       , BindingMode.TwoWay
                                                                       , UpdateSourceTrigger.LostFocus
                                                                       ));
            DataGridColumnButtonCustom btnColumn = new DataGridColumnButtonCustom(NerpLabels._Labels.Labels.Delete_Img, new DataGridLength(50, DataGridLengthUnitType.Pixel), ButtonDictionary.ColumnDelete);
            this._dtgDiscount.Columns.Add(btnColumn);
            btnColumn.OnClick += (sender, e) =>
            {
                // Nothing is removed when no row is selected, when the promotion is confirmed, or
                // when the selection is the new-item placeholder row.
                if (this._dtgDiscount.SelectedItem != null && !this._currModel.Confirmed && this._dtgDiscount.SelectedItem != CollectionView.NewItemPlaceholder)
                {
                    // Removing a row means replacing ItemsSource with a new list without the
                    // selected item. The model's array is not touched here; it picks up the change
                    // on the next row edit ending or in Validate.
                    this._dtgDiscount.ItemsSource = ((IEnumerable<SellPromoDiscountModel>)this._dtgDiscount.ItemsSource).Cast<SellPromoDiscountModel>().ToList().Where(t => t != this._dtgDiscount.SelectedItem).ToList();
                }
            };

            // The grid works on a List copy of the model's array, so rows can be added and removed
            // without resizing the array itself.
            this._dtgDiscount.ItemsSource = _currModel.SellPromoDiscountModel.ToList();
            // F1 in the grid opens the item reference lookup for the selected row; see
            // dtgSelectPromo.
            this._dtgDiscount.KeyDown += this.dtgSelectPromo;
            // Copies the grid list back into the model on every row edit ending, whatever the
            // EditAction. It runs after the duplicate check, including when that check has set
            // Cancel.
            this._dtgDiscount.RowEditEnding += (sender, e) => { this._currModel.SellPromoDiscountModel = ((IEnumerable<SellPromoDiscountModel>)this._dtgDiscount.ItemsSource).Cast<SellPromoDiscountModel>().ToArray(); this._currModel.DataChanged(); };

            this._tabDiscount.IsSelected = true;
            // The server-map tab appears only when the logged-in token's server type is Master; it
            // lists all slave servers.
            if (GlobalProperty.Instance().Token.ServerType == global::Common.Enum.ServerType.Master)
            {
                var maps = this._service.GetServerSlaves(new ServerSlaveFilter(false, false) { All = true });
                base.DrawingTabServerMap(maps, this._currModel, true);
            }

            // Reapplies the lock now that the grid exists. Checked gives !true = false, so editing
            // is locked; unchecked gives true, so it is unlocked. A null IsChecked gives !null =
            // null, and GetValueOrDefault turns that into false, so it is also locked.
            enableChange((!_chkConfirmed.IsChecked).GetValueOrDefault());
        }

        /// <summary>
        /// Adds the footer buttons, storing save, delete, export and close in the base fields, and
        /// wires each to its handler on this page.
        /// </summary>
        protected override void CreateButton(WrapPanel wrapPanel)
        {
            this._btnSave = wrapPanel.AddButton(NerpLabels._Labels.Labels.Save, NerpLabels._Labels.Labels.Save_Img, ButtonDictionary.UniqueWithSpace, ImageDictionary.StandardWithSpace, LabelDictionary.Button_Img);
            this._btnSave.Click += this.save_Click;
            this._btnDelete = wrapPanel.AddButton(NerpLabels._Labels.Labels.Delete, NerpLabels._Labels.Labels.Delete_Img, ButtonDictionary.UniqueWithSpace, ImageDictionary.StandardWithSpace, LabelDictionary.Button_Img);
            this._btnDelete.Click += this.delete_Click;
            this._btnReport = wrapPanel.AddButton(NerpLabels._Labels.Labels.Export, NerpLabels._Labels.Labels.Export_Img, ButtonDictionary.UniqueWithSpace, ImageDictionary.StandardWithSpace, LabelDictionary.Button_Img);
            this._btnReport.Click += this.export_Click;
            this._btnGenItemList = wrapPanel.AddButton(NerpLabels._Labels.Labels.GenItemList, NerpLabels._Labels.Labels.GenItemList_Img, ButtonDictionary.UniqueWithSpace, ImageDictionary.StandardWithSpace, LabelDictionary.Button_Img);
            this._btnGenItemList.Click += this.btnGenItemList_Click;
            this._btnClose = wrapPanel.AddButton(NerpLabels._Labels.Labels.Close, NerpLabels._Labels.Labels.Close_Img, ButtonDictionary.UniqueWithSpace, ImageDictionary.StandardWithSpace, LabelDictionary.Button_Img);
            this._btnClose.Click += this._btnClose_Click;
        }

        /// <summary>
        /// Checks code, supplier, from date, to date and date order in turn. The first failure
        /// shows its popup and returns false. Only when all pass does it copy the supplier, audit
        /// fields and grid rows into the model.
        /// </summary>
        public bool Validate()
        {
            try
            {
                // The grid filter is cleared before the checks and the copy of the rows.
                this._dtgDiscount.ClearFilter();

                //Valida il codice documento
                if (this._txtSellPromoCode.Text.IsNullOrEmpties())
                {
                    new PopUp(TypePopUp.GENERIC_ERROR, NerpLabels._Labels.Labels.SellPromoCodeNotValid).ShowEx();
                    return false;
                }
                //Valida il codice fornitore
                if (this._cmbSupplier.SelectedItem == null)
                {
                    new PopUp(TypePopUp.GENERIC_ERROR, NerpLabels._Labels.Labels.SupplierNotValid).ShowEx();
                    return false;
                }
                //Valida la data di inizio
                if (!this._dtpFromDatetime.SelectedDate.HasValue)
                {
                    new PopUp(TypePopUp.GENERIC_ERROR, NerpLabels._Labels.Labels.DateFromSellPromoNotValid).ShowEx();
                    return false;
                }
                //Valida la data di fine
                if (!this._dtpToDatetime.SelectedDate.HasValue)
                {
                    new PopUp(TypePopUp.GENERIC_ERROR, NerpLabels._Labels.Labels.DateToSellPromoNotValid).ShowEx();
                    return false;
                }
                // The end date must be strictly later than the start: picking the same day for
                // both gives To <= From, so it is rejected.
                if (this._dtpToDatetime.SelectedDate.Value <= this._dtpFromDatetime.SelectedDate.Value)
                {
                    new PopUp(TypePopUp.GENERIC_ERROR, NerpLabels._Labels.Labels.DateInconsistent).ShowEx();
                    return false;
                }

                // SelectedItem was checked for null above, so SelectedValue holds the chosen
                // supplier's ID.
                this._currModel.SupplierId = (long)this._cmbSupplier.SelectedValue.ToLong();
                this._currModel.UpdateBy = GlobalProperty.Instance().User;
                this._currModel.UpdateDate = DateTime.Now;
                // An ID of 0 marks a promotion not yet stored, so the creation fields are set only
                // on the first save; UpdateBy and UpdateDate are set on every save.
                if (this._currModel.ID == 0)
                {
                    this._currModel.CreatedBy = GlobalProperty.Instance().User;
                    this._currModel.CreationDate = DateTime.Now;
                }
                // The model's array is rebuilt from the grid list, so deleted rows drop out and
                // new rows are included before the model goes to the service.
                this._currModel.SellPromoDiscountModel = ((IEnumerable<SellPromoDiscountModel>)this._dtgDiscount.ItemsSource).Cast<SellPromoDiscountModel>().ToArray();

                base.SetServerMap(this._currModel);

                return true;
            }
            catch (Exception ex)
            {
                // Any exception is logged and treated as a failed validation, without a popup, so
                // save stops there.
                Logger.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// Handles only F1. The key is marked handled before the lookup runs, so other F1 handling
        /// does not also act on it.
        /// </summary>
        private void dtgSelectPromo(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.Key == Key.F1)
                {
                    e.Handled = true;
                    var dataGrid = sender as VisualApplicationFramework.Controls.CustomControl.DataGridCustom;
                    if (dataGrid != null)
                    {
                        this.selectItemRef(dataGrid);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// Opens the reference lookup filtered by the current supplier and seeded with the row's
        /// reference. It then fetches the chosen reference through GetItemRef and fills the row,
        /// but only when the current column is Columns[0] and the dialog result is true. Rows that
        /// are not a SellPromoChild are left alone.
        /// </summary>
        private void selectItemRef(VisualApplicationFramework.Controls.CustomControl.DataGridCustom dg)
        {
            try
            {
                SellPromoChild item = dg.SelectedItem as SellPromoChild;
                if (item != null)
                {
                    var page = new DiscoveryItemReference(System.Windows.Controls.SelectionMode.Single
                                                          , this._client
                                                          , this._currModel.SupplierId
                                                          , null
                                                          , item.Reference);
                    page.ShowEx();
                    // Closing the lookup without a selection leaves the row unchanged.
                    if (page == null || page.SelectedItem == null)
                    {
                        return;
                    }

                    var itemRefmodel = this._service.GetItemRef(page.SelectedItem.ID);

                    if (dg.CurrentColumn == dg.Columns[0])
                    {
                        if (page.DialogResult.GetValueOrDefault())
                        {
                            item.ItemId = itemRefmodel.ID;
                            item.ItemDescription = itemRefmodel.Description;
                            item.ItemCode = itemRefmodel.ItemCode;
                            // The item price is taken from the first price table entry, and is 0
                            // when the table is empty.
                            item.ItemPrice = itemRefmodel.PriceTable.FirstOrDefault()?.Price ?? 0;

                            // If _referenceId has no value, .Value throws. The catch below logs
                            // it, and the item fields assigned just above stay changed.
                            item.ReferenceId = itemRefmodel._referenceId.Value;
                            item.Reference = itemRefmodel._reference;
                            item.LastCost = itemRefmodel._lastPrice.GetValueOrDefault();
                            item.ListCost = itemRefmodel._listPrice.GetValueOrDefault();
                            item.AvgCost = itemRefmodel._avgPrice.GetValueOrDefault();
                            item.DataChanged();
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
        /// Adds the reference, item code, description and three cost columns, the lost-focus lookup
        /// on the reference cell, and the duplicate-reference check on row commit.
        /// </summary>
        private void addCommonDetailColumn(VisualApplicationFramework.Controls.CustomControl.DataGridCustom dataGrid, SellPromoChild[] sellPromoChilds)
        {
            var refColumn = new DataGridTextColumnCustom(nameof(Common.Model.SellPromoChild.Reference)
                                                         , NerpLabels._Labels.Labels.Reference
                                                         , new System.Windows.Controls.DataGridLength(2, DataGridLengthUnitType.Star)
                                                         , dataGrid
                                                         , (t, s) => f => (f as SellPromoChild).Reference.FilterCust(t, s)
                                                         , ""
                                                         , false
                                                         , BindingMode.TwoWay
                                                         );
            // When the reference cell's editor loses focus, the typed text is looked up as a
            // reference of the current supplier, and the selected row is filled from the result.
            // Unlike the F1 path, this also sets the row's supplier from CurrSuppRef.
            refColumn.OnLostFocus += (sender, e) =>
            {
                try
                {
                    TextBox tb = sender as TextBox;
                    if (tb != null)
                    {
                        SellPromoChild item = dataGrid.SelectedItem as SellPromoChild;
                        if (item != null)
                        {
                            string text = tb.Text;

                            // A null response or a null ItemRefModel leaves the row as typed, with
                            // its previous item data.
                            ItemReferenceModel m = this._service.GetItemReference(this._currModel.SupplierId, text)?.ItemRefModel;
                            if (m != null)
                            {
                                item.ItemId = m.ID;
                                item.ItemDescription = m.Description;
                                item.ItemCode = m.ItemCode;
                                item.ItemPrice = m.PriceTable.FirstOrDefault()?.Price ?? 0;

                                item.ReferenceId = m.CurrSuppRef.ID;
                                item.Reference = m.CurrSuppRef.Reference;
                                item.SupplierId = m.CurrSuppRef.SupplierId;
                                item.Supplier = m.CurrSuppRef.Supplier;
                                item.LastCost = m.CurrSuppRef.LastPrice;
                                item.ListCost = m.CurrSuppRef.ListPrice;
                                item.AvgCost = m.CurrSuppRef.AvgPrice;
                                item.DataChanged();
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error(ex);
                }
            };
            dataGrid.Columns.Add(refColumn);

            dataGrid.Columns.Add(new DataGridTextColumnCustom(nameof(Common.Model.SellPromoChild.ItemCode)
                                                              , NerpLabels._Labels.Labels.ItemCode
                                                              , new System.Windows.Controls.DataGridLength(3, DataGridLengthUnitType.Star)
                                                              , dataGrid
                                                              , (t, s) => f => (f as SellPromoChild).ItemCode.FilterCust(t, s)
                                                              , mode: BindingMode.TwoWay
                                                              ));
            dataGrid.Columns.Add(new DataGridTextColumnCustom(nameof(Common.Model.SellPromoChild.ItemDescription)
                                                              , NerpLabels._Labels.Labels.Description
                                                              , new System.Windows.Controls.DataGridLength(3, DataGridLengthUnitType.Star)
                                                              , dataGrid
                                                              , (t, s) => f => (f as SellPromoChild).ItemDescription.FilterCust(t, s)
                                                              , mode: BindingMode.TwoWay
                                                              ));
            dataGrid.Columns.Add(new DataGridTextColumnCustom(nameof(Common.Model.SellPromoChild.ListCost)
                                                              , NerpLabels._Labels.Labels.ListCost
                                                              , new System.Windows.Controls.DataGridLength(1, DataGridLengthUnitType.Star)
                                                              , dataGrid
                                                              , (t, s) => f => (f as SellPromoChild).ListCost.FilterCust(t, s)
                                                              , Common.StringFormat.LR_StringFormat.CurrencyDateGridColumn
                                                              , mode: BindingMode.TwoWay
                                                              ));
            dataGrid.Columns.Add(new DataGridTextColumnCustom(nameof(Common.Model.SellPromoChild.LastCost)
                                                              , NerpLabels._Labels.Labels.LastCost
                                                              , new System.Windows.Controls.DataGridLength(1, DataGridLengthUnitType.Star)
                                                              , dataGrid
                                                              , (t, s) => f => (f as SellPromoChild).LastCost.FilterCust(t, s)
                                                              , Common.StringFormat.LR_StringFormat.CurrencyDateGridColumn
                                                              , mode: BindingMode.TwoWay
                                                              ));
            dataGrid.Columns.Add(new DataGridTextColumnCustom(nameof(Common.Model.SellPromoChild.AvgCost)
                                                              , NerpLabels._Labels.Labels.AvgCost
                                                              , new System.Windows.Controls.DataGridLength(1, DataGridLengthUnitType.Star)
                                                              , dataGrid
                                                              , (t, s) => f => (f as SellPromoChild).AvgCost.FilterCust(t, s)
                                                              , Common.StringFormat.LR_StringFormat.CurrencyDateGridColumn
                                                              , mode: BindingMode.TwoWay
                                                              ));

            // Only committed edits are checked. A row whose ReferenceId appears more than once in
            // the grid is rejected, and Cancel keeps it in edit mode. For example, if one row has
            // ReferenceId 5 and the edited row is set to 5, the count is 2 and the commit is
            // cancelled. Rows whose references have not been assigned share the same ReferenceId
            // value too, so they count against each other.
            dataGrid.RowEditEnding += (sender, e) =>
            {
                if (e.EditAction == System.Windows.Controls.DataGridEditAction.Commit)
                {
                    object itemChanged = e.Row.Item;
                    SellPromoChild sPromoChild = itemChanged as SellPromoChild;
                    if (sPromoChild != null)
                    {
                        if (((IEnumerable<SellPromoChild>)dataGrid.ItemsSource).Cast<SellPromoChild>().Count(c => c.ReferenceId == sPromoChild.ReferenceId) > 1)
                        {
                            PopUp p = new PopUp(TypePopUp.GENERIC_ERROR, NerpLabels._Labels.Labels.ItemAlreadyInsert, null, TextBlockDictionary.PopUpMessage);
                            p.ShowEx();
                            e.Cancel = true;
                        }
                    }
                }
            };
        }

        /// <summary>
        /// Called by SuppliersProvider for each query. Before the combo exists the Society filter
        /// is an empty string; afterwards it is whatever text the combo currently shows.
        /// </summary>
        private SuppliersFilter getFilterSupp()
        {
            SuppliersFilter filter = new SuppliersFilter("", null, false, false);
            if (this._cmbSupplier != null)
            {
                filter.Society = this._cmbSupplier.Text;
            }

            return filter;
        }

        /// <summary>
        /// Blocks a supplier change once the grid holds rows: with Items.Count above 1 (Items
        /// includes the new-item placeholder when the grid shows one) and a previous selection, it
        /// restores the old supplier. Otherwise it stores the new supplier ID in the model.
        /// </summary>
        private void cmbSupplier_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (_handleSelection)
            {
                if (this._dtgDiscount != null && this._dtgDiscount.Items.Count > 1 && e.RemovedItems.Count > 0)
                {
                    // Cleared before the revert, because setting SelectedValue raises this handler
                    // again synchronously. The nested call skips everything and sets the flag back
                    // to true, and this call then returns.
                    this._handleSelection = false;
                    ComboBox cmb = sender as ComboBox;
                    // Restores the previous supplier by ID. Once a selection has been made, the
                    // value cannot be cleared through this path.
                    cmb.SelectedValue = (e.RemovedItems[0] as SupplierModel).ID;
                    return;
                }
                var cur = this._cmbSupplier.SelectedItem as SupplierModel;
                if (cur != null)
                {
                    this._currModel.SupplierId = cur.ID;
                }
            }
            this._handleSelection = true;
        }

        /// <summary>
        /// Turns editing on or off for the code, supplier, description, dates, Expired and the
        /// grid. Enabling also unchecks Expired. Active and the take-code button are not affected.
        /// </summary>
        private void enableChange(bool enabled)
        {
            this._txtSellPromoCode.IsReadOnly = !enabled;
            this._cmbSupplier.IsEnabled = enabled;
            this._txtDescription.IsReadOnly = !enabled;
            this._dtpFromDatetime.IsEnabled = enabled;
            this._dtpToDatetime.IsEnabled = enabled;
            this._chkExpired.IsEnabled = enabled;
            if (enabled)
            {
                this._chkExpired.IsChecked = false;
            }

            // Can be called from the Confirmed handlers while DrawingHeader is still running,
            // before DrawingDetail has created the grid.
            if (this._dtgDiscount != null)
            {
                this._dtgDiscount.IsReadOnly = !enabled;
            }
        }

        #endregion Methods

        #region Button_Click

        #region Buttons General

        #region Export_Click

        /// <summary>
        /// Asks the service for a new code only when the box is empty; a code already typed is
        /// kept. DataChanged is called in both cases.
        /// </summary>
        private void btnTakeCode_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this._txtSellPromoCode.Text.IsNullOrEmpties())
                {
                    this._currModel.SellPromoCode = this._service.TakeSellPromoCode();
                }
                this._currModel.DataChanged();
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// Returns true only when validation passes, the service reports success and the
        /// confirmation popup has been shown. A failed Validate or service result returns false and
        /// leaves the current model and bindings as they were.
        /// </summary>
        private bool save()
        {
            try
            {
                if (this.Validate())
                {
                    GlobalStaticMethods.MouseStateWait();
                    // The wait cursor covers only the service call. The catch resets it in case
                    // the call throws before the arrow is restored.
                    AddOrUpdateSellPromoResponse s = this._service.AddOrUpdateSellPromo(this._currModel);
                    GlobalStaticMethods.MouseStateArrow();
                    if (!s.Result)
                    {
                        new PopUp(TypePopUp.GENERIC_FAULT, NerpLabels._Labels.Labels.AddOrUpdateError).ShowEx();
                        return false;
                    }

                    // The server returns a new model instance, so each two-way binding is
                    // re-created against it. Without this the controls would keep editing the old
                    // object while CurrentModel and autosave use the new one.
                    this._currModel = s.SellPromoModel;
                    this._txtSellPromoCode.AddBinding(nameof(SellPromoModel.SellPromoCode), TextBox.TextProperty, this._currModel, BindingMode.TwoWay);
                    this._txtDescription.AddBinding(nameof(SellPromoModel.Description), TextBox.TextProperty, this._currModel, BindingMode.TwoWay);
                    this._dtpFromDatetime.AddBinding(nameof(SellPromoModel.FromDatetime), DatePicker.SelectedDateProperty, this._currModel, BindingMode.TwoWay);
                    this._dtpToDatetime.AddBinding(nameof(SellPromoModel.ToDatetime), DatePicker.SelectedDateProperty, this._currModel, BindingMode.TwoWay);
                    this._chkActive.AddBinding(nameof(SellPromoModel.Active), CheckBox.IsCheckedProperty, this._currModel, BindingMode.TwoWay);
                    this._chkExpired.AddBinding(nameof(SellPromoModel.Expired), CheckBox.IsCheckedProperty, this._currModel, BindingMode.TwoWay);
                    this._chkConfirmed.AddBinding(nameof(SellPromoModel.Confirmed), CheckBox.IsCheckedProperty, this._currModel, BindingMode.TwoWay);
                    // The grid gets a fresh list copy of the saved rows, so it shows the IDs and
                    // values the server assigned.
                    this._dtgDiscount.ItemsSource = this._currModel.SellPromoDiscountModel.ToList();
                    this._currModel.DataChanged();
                    // Change flags are cleared on the model and its discount rows after
                    // DataChanged, so _btnClose_Click does not offer to save again right after a
                    // save.
                    this._currModel.IsChanged = false;
                    this._currModel.SellPromoDiscountModel.ToList().ForEach(f => f.IsChanged = false);
                }
                else
                {
                    return false;
                }
                new PopUp(TypePopUp.GENERIC_INFORMATIVE, NerpLabels._Labels.Labels.SaveDone, null, TextBlockDictionary.PopUpMessage).ShowEx();

                // Autosave data is cleared only after a successful save.
                base.ClearAutosave();

                return true;
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                GlobalStaticMethods.MouseStateArrow();
                new PopUp(TypePopUp.GENERIC_FAULT, NerpLabels._Labels.Labels.AddOrUpdateError).ShowEx();

                return false;
            }
        }
        /// <summary>
        /// Builds a new item list from the distinct item IDs in the grid and opens it in the item
        /// list wizard. For example, rows for items 4, 4 and 7 give [4, 7]. The promotion code is
        /// passed along with the current user.
        /// </summary>
        private void btnGenItemList_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var arItems = this._dtgDiscount.ItemsSource.Cast<SellPromoChild>().Select(s => s.ItemId).Distinct().ToArray();

                var numeration = this._service.TakeItemPrefix(new NumerationsModel { NumerationType = NumerationType.ItemList });
                string codeList = numeration.NumerationsModel.GetNumerationCode();
                string user = GlobalProperty.Instance().User;
                var itemListResponse = this._service.CreateItemListFromDoc(arItems
                                                                         , user
                                                                         , this._currModel.SellPromoCode);

                // The window key includes the new list's ID, which keeps it distinct from the
                // windows of other item lists.
                base.ShowWindows(typeof(Wizard_ItemList), $"Wizard_ItemList{((ItemListModel)itemListResponse.ItemListModel).ID}"
                                , this._client, itemListResponse.ItemListModel, NerpLabels._Labels.Labels.EditItemList, NerpLabels._Labels.Labels.itemlists_img.ToBitmap());
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }


        #endregion Export_Click

        private void export_Click(object sender, RoutedEventArgs e)
        {
            new PopUp(TypePopUp.GENERIC_INFORMATIVE, NerpLabels._Labels.Labels.NotImplementYet).ShowEx();
        }

        /// <summary>
        /// Nothing is deleted unless the model's Active flag is set. A promotion with ID 0 was
        /// never stored, so it just closes. A stored one is deleted through the service and the
        /// window closes only if that succeeds.
        /// </summary>
        private void delete_Click(object sender, RoutedEventArgs e)
        {
            if (!this._currModel.Active)
            {
                new PopUp(TypePopUp.GENERIC_ERROR, NerpLabels._Labels.Labels.SellPromoActive).ShowEx();
            }
            else if (this._currModel.ID != 0 && !this._service.DeleteSellPromos(new SellPromoModel[] { this._currModel }))
            {
                new PopUp(TypePopUp.GENERIC_FAULT, NerpLabels._Labels.Labels.DeleteError).ShowEx();
            }
            else
            {
                this.Close();
            }
        }

        private void save_Click(object sender, RoutedEventArgs e)
        {
            this.save();
        }

        /// <summary>
        /// Offers to save only when the header or any of its four child arrays reports IsChanged
        /// and the promotion is not confirmed. A confirmed promotion with changes closes without
        /// asking.
        /// </summary>
        private void _btnClose_Click(object sender, RoutedEventArgs e)
        {
            if (this._currModel.IsChanged || this._currModel.SellPromoDiscountModel.Any(w => w.IsChanged)
                || this._currModel.SellPromoExtraPointModel.Any(w => w.IsChanged) || this._currModel.SellPromoTakeBuyModel.Any(w => w.IsChanged) || this._currModel.SellPromoTriggerModel.Any(w => w.IsChanged))
            {
                if (!this._currModel.Confirmed)
                {
                    PopUp saveBefClosePopUp = new PopUp(TypePopUp.GENERIC_QUESTION_YES_NO, NerpLabels._Labels.Labels.SavingBeforeClose, null, TextBlockDictionary.PopUpMessage);
                    saveBefClosePopUp.ShowEx();
                    // A null DialogResult counts as yes, so dismissing the popup also triggers a
                    // save. If that save fails, the window stays open.
                    if (saveBefClosePopUp.DialogResult.GetValueOrDefault(true))
                    {
                        if (!this.save())
                        {
                            return;
                        }
                    }
                }
            }

            this.Close();
        }

        protected override void OnDispose()
        {

        }

        protected override void OnFinalize()
        {

        }

        #endregion Buttons General

        #endregion Button_Click
    }
}
