/*
 * Shows gift cards in a virtualized grid, filtered by a panel of controls, and lets the user
 * search, clear, add, edit, delete and export them. The constructor builds one Service from the
 * client manager and gives the GiftCardsProvider the GetFilter method itself rather than a filter
 * value, so every load reads the filter controls as they are at that moment. The overrides build
 * the buttons, the filter controls and the VirtualRepeater, and the repeater calls
 * InitColumnsBinding to lay out its columns. Add and edit both go through addOrUpdate, which shows
 * a modal PageWizard, saves through the service and returns the saved model or null.
 */
using CR_ClientManagerService;
using VisualApplicationFramework;
using VisualApplicationFramework.Controls.CustomControl;
using VisualApplicationFramework.Controls.CustomControl.CustomDateColums;
using VisualApplicationFramework.Controls.Virtualization;
using Client.ObjectProviders;
using Client.Services;
using Common.Helper.Extention;
using Common.MessageDictionary;
using Common.Model;
using Common.Model.Filter;
using Common.Service.ServiceModel.GiftCard;
using Common.StringFormat;
using _Labels = NerpLabels._Labels.Labels;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;

namespace Client.Modules._GiftCards
{
    /// <summary>
    /// GiftCards
    /// </summary>
    public partial class GiftCards : PageAncestralNavigator
    {
        #region Vars

        /// <summary>
        /// Shared by the provider, the customer load and every button handler, so all server calls
        /// on this page go through this one instance.
        /// </summary>
        Service _service;

        #region Filter

        /// <summary>
        /// These controls stay null until CreateFastTabFilter runs, and GetFilter and
        /// ClearFieldFilter read them without null checks, so that method has to run before either
        /// one.
        /// </summary>
        private TextBox _txtCardCode;
        private TextBox _txtInfo;
        private ComboBox _cmbCustomer;

        private DatePicker _dtpValidityFrom;
        private DatePicker _dtpValidityTo;

        private DatePicker _dtpCreationFrom;
        private DatePicker _dtpCreationTo;

        private CheckBox _chkExpired;
        private CheckBox _chkClosed;

        #endregion Filter

        #region Populate data

        /// <summary>
        /// Created in CreateVirtualNavigator and set back to null in OnDispose.
        /// </summary>
        VirtualRepeater<GiftCardsModel> _virtualNavigator;
        private GiftCardsProvider _provider;

        #endregion Populate data

        /// <summary>
        /// Kept only so that it can be passed on to each Wizard_GiftCard that this page opens.
        /// </summary>
        private CR_ClientManagerService.ClientManagerService _client;

        #endregion Vars

        #region Methods

        public GiftCards(string namePage, CR_ClientManagerService.ClientManagerService clientManager) : base(_Labels.GiftCard, _Labels.GiftCard_Img, namePage, new CanAdd(SolteRel.Utility.UtilityModules.CanAdd), new CanDelete(SolteRel.Utility.UtilityModules.CanDelete), false)
        {
            InitializeComponent();
            _client = clientManager;
            _service = new Service(clientManager);

            // The provider receives GetFilter as a delegate, so changing a filter control has no
            // effect until the next refresh.
            _provider = new GiftCardsProvider(_service, GetFilter);
        }

        #endregion Methods

        #region Overrides

        protected override void AfterLoad(object sender, EventArgs e)
        {
            base.AfterLoad(sender, e);
            // Customers are fetched on a pool thread so the page is not blocked, and the combo box
            // is then filled inside Dispatcher.Invoke because WPF controls can only be changed on
            // the thread that owns them.
            System.Threading.Tasks.Task.Run(() =>
            {
                try
                {
                    // All = true is set on top of the constructor arguments, so the request is for
                    // every customer.
                    CustomerModel[] customers = _service.GetCustomers(new CustomersFilter("", null, false, false) { All = true });
                    // With no customers the combo box stays empty. A null result would throw in
                    // Any, and the outer catch would log it.
                    if (customers.Any())
                    {
                        Dispatcher?.Invoke(() =>
                        {
                            try
                            {
                                // GetFilter later turns SelectedValue into CustomerID, so the
                                // value member named here decides which field of the customer is
                                // sent in the filter.
                                _cmbCustomer.AddSource((IEnumerable)customers, "ID", "Customer");
                            }
                            catch (Exception ex)
                            {
                                // This catch runs on the UI thread and covers only binding errors.
                                // Errors from the fetch are caught by the outer catch.
                                Common.Helper.Logger.Error(ex);
                            }
                        });
                    }
                }
                catch (Exception ex)
                {
                    Common.Helper.Logger.Error(ex);
                }
            });
        }

        protected override void CreateButton(WrapPanel wrapPanel)
        {
            _btnSearch = wrapPanel.AddButton(_Labels.Search, _Labels.Search_Img, ButtonDictionary.G010_DarkBlue, ImageDictionary.G010_White, LabelDictionary.G010_White);
            _btnSearch.Click += btnSearchClick;
            // With IsDefault set, pressing Enter on the page fires this button and runs a search.
            _btnSearch.IsDefault = true;
            _btnClear = wrapPanel.AddButton(_Labels.Clear, _Labels.Clear_Img, ButtonDictionary.G010_DarkBlue, ImageDictionary.G010_White, LabelDictionary.G010_White);
            _btnClear.Click += btnClearClick;
            _btnAdd = wrapPanel.AddButton(_Labels.Add, _Labels.Add_Img, ButtonDictionary.G010_DarkBlue, ImageDictionary.G010_White, LabelDictionary.G010_White);
            _btnAdd.Click += btnAddClick;
            _btnDeleteTop = wrapPanel.AddButton(_Labels.Delete, _Labels.Delete_Img, ButtonDictionary.G010_DarkBlue, ImageDictionary.G010_White, LabelDictionary.G010_White);
            _btnDeleteTop.Click += btnDeleteTopClick;
            _btnExport = wrapPanel.AddButton(_Labels.Export, _Labels.Export_Img, ButtonDictionary.G010_DarkBlue, ImageDictionary.G010_White, LabelDictionary.G010_White);
            _btnExport.Click += btnExportClick;
        }

        protected override void CreateFastTabFilter(WrapPanel wrapPanel)
        {
            _txtCardCode = wrapPanel.AddTextBox(_Labels.CardCode, TextBoxDictionary.G00, LabelDictionary.G020);
            _dtpValidityFrom = wrapPanel.AddDatePicker(_Labels.ValidityFrom, LabelDictionary.G020, DatePickerDictionary.G00);
            _dtpValidityTo = wrapPanel.AddDatePicker(_Labels.ValidityTo, LabelDictionary.G020, DatePickerDictionary.G00);
            _cmbCustomer = wrapPanel.AddComboBox(_Labels.Customer, LabelDictionary.G020, ComboboxDictionary.G00);
            _txtInfo = wrapPanel.AddTextBox(_Labels.Info, TextBoxDictionary.G00, LabelDictionary.G020);
            _dtpCreationFrom = wrapPanel.AddDatePicker(_Labels.CreatedFrom, LabelDictionary.G020, DatePickerDictionary.G00);
            _dtpCreationTo = wrapPanel.AddDatePicker(_Labels.CreatedTo, LabelDictionary.G020, DatePickerDictionary.G00);
            _chkExpired = wrapPanel.AddCheckBox(_Labels.Expired, LabelDictionary.G020, CheckBoxDictionary.G00, true, false, false);
            // The two flag boxes start in the indeterminate state (null). GetFilter copies
            // IsChecked unchanged, so null, true and false each reach the filter as they are.
            _chkExpired.IsThreeState = true;
            _chkExpired.IsChecked = null;
            _chkClosed = wrapPanel.AddCheckBox(_Labels.Closed, LabelDictionary.G020, CheckBoxDictionary.G00, true, false, false);
            _chkClosed.IsThreeState = true;
            _chkClosed.IsChecked = null;
        }

        protected override void CreateVirtualNavigator()
        {
            // The repeater receives the provider that loads the rows, InitColumnsBinding to build
            // its grid, and Search as a callback.
            _virtualNavigator = new VirtualRepeater<GiftCardsModel>(_provider, InitColumnsBinding
                , 100, true, Search);
            DetailBlock.Children.Add(_virtualNavigator);
        }

        protected override void InitColumnsBinding(DataGridCustom gridView)
        {
            MessageDictonaryManager IDictionaryInstance = MessageDictonaryManager.Instance();

            // The first column binds Selected under an empty header and reports changes to
            // SelectorHandler.
            gridView.Columns.Add(new DataGridCheckBoxColumnCustom("Selected", "", new System.Windows.Controls.DataGridLength(30, System.Windows.Controls.DataGridLengthUnitType.Pixel), false, true, gridView, SelectorHandler));
            gridView.Columns.Add(new DataGridColumnTxt("CardCode", _Labels.CardCode, new System.Windows.Controls.DataGridLength(1, System.Windows.Controls.DataGridLengthUnitType.Star), true));
            gridView.Columns.Add(new DataGridColumnTxt("_customer", _Labels.Customer, new System.Windows.Controls.DataGridLength(1, System.Windows.Controls.DataGridLengthUnitType.Star), true));
            gridView.Columns.Add(new DataGridColumnTxt("Amount", _Labels.Amount, new System.Windows.Controls.DataGridLength(1, System.Windows.Controls.DataGridLengthUnitType.Star), true, LR_StringFormat.Currency)); ;
            // Spent and Residual are bound OneWay, so edits in the grid are never written back to
            // these model properties.
            gridView.Columns.Add(new DataGridColumnTxt("Spent", _Labels.Spent, new System.Windows.Controls.DataGridLength(1, System.Windows.Controls.DataGridLengthUnitType.Star), true, LR_StringFormat.Currency, System.Windows.Data.BindingMode.OneWay)); ;
            gridView.Columns.Add(new DataGridColumnTxt("Residual", _Labels.Residual, new System.Windows.Controls.DataGridLength(1, System.Windows.Controls.DataGridLengthUnitType.Star), true, LR_StringFormat.Currency, System.Windows.Data.BindingMode.OneWay)); ;
            gridView.Columns.Add(new DataGridColumnTxt("ValidityFrom", _Labels.ValidityFrom, new System.Windows.Controls.DataGridLength(1, System.Windows.Controls.DataGridLengthUnitType.Star), true, LR_StringFormat.YearMonthDay));
            gridView.Columns.Add(new DataGridColumnTxt("ValidityTo", _Labels.ValidityTo, new System.Windows.Controls.DataGridLength(1, System.Windows.Controls.DataGridLengthUnitType.Star), true, LR_StringFormat.YearMonthDay));
            gridView.Columns.Add(new DataGridCheckBoxColumnCustom("Expired", _Labels.Expired, new System.Windows.Controls.DataGridLength(1, System.Windows.Controls.DataGridLengthUnitType.Star), true, false, gridView));
            gridView.Columns.Add(new DataGridCheckBoxColumnCustom("Closed", _Labels.Closed, new System.Windows.Controls.DataGridLength(1, System.Windows.Controls.DataGridLengthUnitType.Star), true, false, gridView));

            // Per-row Edit and Delete buttons. Their handlers act on the repeater's CurrentItem,
            // not on the checked rows.
            _btnEditRow = new DataGridColumnButtonCustom(_Labels.Edit_Img, new System.Windows.Controls.DataGridLength(50, System.Windows.Controls.DataGridLengthUnitType.Pixel));
            gridView.Columns.Add(_btnEditRow);
            _btnEditRow.OnClick += btnEditRow;
            _btnDeleteRow = new DataGridColumnButtonCustom(_Labels.Delete_Img, new System.Windows.Controls.DataGridLength(50, System.Windows.Controls.DataGridLengthUnitType.Pixel));
            gridView.Columns.Add(_btnDeleteRow);
            _btnDeleteRow.OnClick += btnDeleteRow;
        }

        protected override GenericFilter GetFilter()
        {
            var filter = new GiftCardsFilter(false, false);
            // All is false here, unlike the customer request in AfterLoad, which sets it to true.
            filter.All = false;
            filter.CardCode = _txtCardCode.Text;
            filter.Closed = _chkClosed.IsChecked;
            filter.Expired = _chkExpired.IsChecked;
            filter.CreationDateFrom = _dtpCreationFrom.SelectedDate;
            filter.CreationDateTo = _dtpCreationTo.SelectedDate;
            filter.ValidityFrom = _dtpValidityFrom.SelectedDate;
            filter.ValidityTo = _dtpValidityTo.SelectedDate;
            // SelectedValue is null when no customer is chosen, for example after
            // ClearFieldFilter.
            filter.CustomerID = _cmbCustomer.SelectedValue.ToLongOrNull();
            filter.Info = _txtInfo.Text;
            return filter;
        }

        protected override void Search()
        {
            try
            {
                // ButtonEnable only posts its change to the dispatcher, so this method does not
                // itself have to run on the UI thread.
                ButtonEnable(false);
                _virtualNavigator.Refresh();
                // If Refresh throws, this line is skipped; the catch logs the exception and
                // enables the buttons again.
                ButtonEnable(true);
            }
            catch (Exception ex)
            {
                Common.Helper.Logger.Error(ex);
                ButtonEnable(true);
            }
        }

        protected override void ButtonEnable(bool enable)
        {
            // BeginInvoke returns before the change is applied. Calls queued at the same priority
            // run in order, so Search's false-then-true pair leaves the buttons enabled.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                _btnSearch.IsEnabled = enable;
                _btnClear.IsEnabled = enable;
                _btnAdd.IsEnabled = enable;
                _btnDeleteTop.IsEnabled = enable;
                _btnExport.IsEnabled = enable;
            }), System.Array.Empty<object>());
        }

        protected override void ClearFieldFilter()
        {
            // Resetting every control, including the two flag boxes back to null, puts GetFilter
            // back to its starting values.
            _txtCardCode.Text = null;
            _chkClosed.IsChecked = null;
            _chkExpired.IsChecked = null;
            _dtpCreationFrom.SelectedDate = null;
            _dtpCreationTo.SelectedDate = null;
            _dtpValidityFrom.SelectedDate = null;
            _dtpValidityTo.SelectedDate = null;
            _cmbCustomer.SelectedValue = null;
            _txtInfo.Text = null;
            // The null check covers a call made before CreateVirtualNavigator has run or after
            // OnDispose has cleared the field.
            _virtualNavigator?.Clear();
        }

        protected override object GetVirtualNavigator()
        {
            return _virtualNavigator;
        }

        private void btnDeleteRow(object sender, System.Windows.RoutedEventArgs e)
        {
            // Confirmation is asked for one card before CurrentItem is checked. If the current
            // item is not a GiftCardsModel, nothing is deleted after the user confirms.
            if (!PopUp.ShowConfirmDelete(1))
                return;
            GiftCardsModel _giftCards = _virtualNavigator.CurrentItem as GiftCardsModel;
            if (_giftCards != null)
            {
                // On success the grid reloads on a background task with the current filter.
                // Otherwise an error popup is shown and the grid is left unchanged.
                if (_service.DeleteGiftCards(new GiftCardsModel[] { _giftCards }).Result)
                    System.Threading.Tasks.Task.Run(() =>
                    {
                        _virtualNavigator.Refresh();
                    });
                else
                    new PopUp(TypePopUp.Error, _Labels.DeleteError, this).ShowEx();
            }
        }

        private void btnEditRow(object sender, System.Windows.RoutedEventArgs e)
        {
            // The card is fetched again from the service by the row's ID rather than taken from
            // the grid. If the response or its GiftCardModel is null, no wizard opens.
            var gc = _service.GetGiftCard(((Common.Model.Models)_virtualNavigator.CurrentItem).ID)?.GiftCardModel;
            if (gc != null)
            {
                var saved = this.addOrUpdate(new Wizard_GiftCard(gc, _Labels.AddGiftCard, _service, _client), _Labels.Edit_Img.ToBitmap());
                // The grid is updated with the saved card that addOrUpdate returns; nothing
                // changes when the wizard was cancelled or the save failed.
                if (saved != null)
                    _virtualNavigator.UpdateGrid(saved);
            }
        }

        private void btnExportClick(object sender, System.Windows.RoutedEventArgs e)
        {
            Export((VirtualRepeater<GiftCardsModel>)_virtualNavigator);
        }

        private void btnDeleteTopClick(object sender, System.Windows.RoutedEventArgs e)
        {
            // The checked rows are collected before the confirmation. With nothing checked, the
            // prompt still appears with a count of 0, and the Count test below then skips the
            // delete.
            List<GiftCardsModel> _GiftCards = _virtualNavigator.GetSelectedRow().Cast<GiftCardsModel>().ToList();
            if (!PopUp.ShowConfirmDelete(_GiftCards.Count))
                return;
            if (_GiftCards.Count > 0)
            {
                if (_service.DeleteGiftCards(_GiftCards.ToArray()).Result)
                {
                    // A full search, rather than a grid update, drops the deleted rows and keeps
                    // the current filter.
                    Search();
                }
                else
                    new PopUp(TypePopUp.Error, _Labels.DeleteError, this).ShowEx();
            }
        }

        private void btnAddClick(object sender, System.Windows.RoutedEventArgs e)
        {
            // The saved card returned here is ignored. Search then reloads the grid, which also
            // happens when the wizard was cancelled, so a new card shows up only if it matches the
            // current filter.
            addOrUpdate(new Wizard_GiftCard(new GiftCardsModel(), _Labels.AddGiftCard, _service, _client), _Labels.Edit_Img.ToBitmap());

            Search();
        }

        private void btnClearClick(object sender, System.Windows.RoutedEventArgs e)
        {
            ButtonEnable(false);
            // ClearFieldFilter also empties the grid, so after Clear the page shows no rows until
            // the next search.
            ClearFieldFilter();
            ButtonEnable(true);
        }

        private void btnSearchClick(object sender, System.Windows.RoutedEventArgs e)
        {
            Search();
        }

        private GiftCardsModel addOrUpdate(AncestralStepWizard ancestralStepWizard, System.Drawing.Bitmap logo)
        {
            // The wizard is opened modally with this page as its owner, so ShowDialog blocks here
            // until the wizard closes.
            PageWizard pageWizard = new PageWizard(this, ancestralStepWizard, _Labels.GiftCard, logo, canSave: new CanSave(SolteRel.Utility.UtilityModules.CanSave), windowsDictionary: WindowsDictionary.B035_B01_Red);
            pageWizard.Topmost = false;
            // A cancelled wizard skips the save and falls through to return null without any
            // popup.
            if (pageWizard.ShowDialog().Value)
            {
                // If the wizard holds no GiftCardsModel, or if the server rejects the save, an
                // error popup is shown and null is returned. Only a successful save returns the
                // card sent back by the server.
                if (pageWizard.TryGetModel<GiftCardsModel>(out var giftCardsModel))
                {
                    AddOrUpdateGiftCardResponse _result = _service.AddOrUpdateGiftCard(giftCardsModel);
                    if (_result.Result)
                        return _result.GiftCardsModel;
                    new PopUp(TypePopUp.Error, _Labels.AddOrUpdateError, this).ShowEx();
                }
                else
                    new PopUp(TypePopUp.Error, _Labels.AddOrUpdateError, this).ShowEx();
            }
            return null;
        }

        #endregion Overrides

        #region Dispose

        /// <summary>
        /// Resources dispose
        /// </summary>
        protected override void OnDispose()
        {
            // This assumes CreateVirtualNavigator has already run. Once the field is null,
            // ClearFieldFilter's null check keeps a later clear from throwing.
            _virtualNavigator.Dispose();
            _virtualNavigator = null;

            _provider = null;
        }

        /// <summary>
        /// Nothing is released here. All cleanup is done in OnDispose.
        /// </summary>
        protected override void OnFinalize() { }

        #endregion Dispose
    }
}
