/*
 * Lists balance records in a grid with a text filter, a toolbar and per-row buttons. A virtual
 * repeater loads rows 100 at a time from a provider, and the provider calls back GetFilter to read
 * the filter box. The constructor builds one service from the client and loads every price group
 * once; the grid's price-group column uses that list. The toolbar and row buttons all work through
 * the same service, then refresh or search the grid, or patch a single row. Add and edit both open
 * a wizard dialog through addOrUpdate, which returns the saved model or null.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Client.ObjectProviders;
using Client.Services;
using Common.BindingConverter;
using Common.Enum;
using Common.Helper.Extention;
using Common.Model;
using Common.Model.Filter;
using CR_ClientManagerService;
using MessageDictonary = Common.MessageDictionary.MessageDictonaryManager;
using VisualApplicationFramework;
using VisualApplicationFramework.Controls.CustomControl;
using VisualApplicationFramework.Controls.CustomControl.CustomDateColums;
using VisualApplicationFramework.Controls.Virtualization;
using Common.GlobalProperties;
using SolteRel.Utility;
using Label = NerpLabels._Labels.Labels;

namespace Client.Modules._Balances
{
    /// <summary>
    /// Interaction logic for Balances.xaml
    /// </summary>
    public partial class Balances
    {
        /// <summary>
        /// Created in CreateFastTabFilter; until then it is null, which ClearFieldFilter and
        /// GetFilter both check.
        /// </summary>
        private TextBox _txtBalance;
        private ClientManagerService _client;
        private Service _service;
        protected VirtualRepeater<BalanceModel> _virtualNavigator;
        protected BalancesProvider _provider;
        /// <summary>
        /// Filled once in the constructor; the PriceGroupId combo column shows the PriceGroup text
        /// of the entry whose ID matches the row.
        /// </summary>
        private PriceGroupsModel[] _priceGroups;

        public Balances(string namePage, ClientManagerService client)
            : base(Label.Balances, Label.Balances_Img, namePage, UtilityModules.CanAdd, UtilityModules.CanDelete, false)
        {
            InitializeComponent();
            _client = client;
            // The provider and every handler below share this one service instance.
            _service = new Service(_client);
            // GetFilter is passed as a delegate, so each fetch reads the filter box at fetch time,
            // not at construction.
            _provider = new BalancesProvider(_service, GetFilter);
            // Loaded synchronously here with All = true, so the array is ready before
            // InitColumnsBinding hands it to the combo column.
            _priceGroups = _service.GetPriceGroups(new PriceGroupsFilter("") { All = true });
        }

        protected override void AfterLoad(object sender, EventArgs e)
        {
            base.AfterLoad(sender, e);
            // Selected ids are read from the repeater through a delegate, so _virtualNavigator
            // must already exist when AfterLoad runs.
            DrawingBtnAssingServerSlave(EntityType.Balances, _service.GetServerSlaves, _service.AssignServerSlave, _virtualNavigator.GetSelectedIds);
        }


        protected override void CreateButton(WrapPanel wrapPanel)
        {
            _btnSearch = CiD.AddButton(wrapPanel, Label.Search, Label.Search_Img);
            _btnSearch.Click += btnSearchClick;
            // As the default button, Search is what Enter triggers on the page.
            _btnSearch.IsDefault = true;

            _btnClear = CiD.AddButton(wrapPanel, Label.Clear, Label.Clear_Img);
            _btnClear.Click += btnClearClick;

            _btnAdd = CiD.AddButton(wrapPanel, Label.Add, Label.Add_Img);
            _btnAdd.Click += btnAddClick;

            _btnDeleteTop = CiD.AddButton(wrapPanel, Label.Delete, Label.Delete_Img);
            _btnDeleteTop.Click += btnDeleteTopClick;

            _btnExport = CiD.AddButton(wrapPanel, Label.Export, Label.Export_Img);
            _btnExport.Click += btnExportClick;
        }

        protected override void  CreateFastTabFilter(WrapPanel wrapPanel)
        {
            _txtBalance = CiD.AddTextBox(wrapPanel, Label.Balance);
        }

        protected override void InitColumnsBinding(DataGridCustom gridView)
        {
            // Called for its side effect only; the returned instance is not kept.
            MessageDictonary.Instance();

            // Checkbox column bound to Selected and wired to SelectorHandler; it is not sortable
            // like the data columns.
            gridView.Columns.Add(new DataGridCheckBoxColumnCustom("Selected", "", new System.Windows.Controls.DataGridLength(30, DataGridLengthUnitType.Pixel), false, true, gridView, SelectorHandler));

            gridView.Columns.Add(new DataGridColumnTxt("Balance", Label.Balance, new System.Windows.Controls.DataGridLength(1, DataGridLengthUnitType.Star), true, ""));
            gridView.Columns.Add(new DataGridColumnTxt("BalanceGroup", Label.BalanceGroup, new System.Windows.Controls.DataGridLength(1, DataGridLengthUnitType.Star), true, ""));
            gridView.Columns.Add(new DataGridComboBoxColumnCustom("PriceGroupId", Label.PriceGroup, _priceGroups, "PriceGroup", "ID", new System.Windows.Controls.DataGridLength(1, DataGridLengthUnitType.Star), true));
            gridView.Columns.Add(new DataGridColumnTxt("_BalanceBrandString", Label.BalanceBrand, new System.Windows.Controls.DataGridLength(1, DataGridLengthUnitType.Star), true, ""));
            gridView.Columns.Add(new DataGridColumnTxt("IpBalance", Label.Ip, new System.Windows.Controls.DataGridLength(1, DataGridLengthUnitType.Star), true, ""));
            gridView.Columns.Add(new DataGridColumnTxt("_TypeOperationString", Label.TypeOperation, new System.Windows.Controls.DataGridLength(1, DataGridLengthUnitType.Star), true, ""));
            gridView.Columns.Add(new DataGridColumnTxt("PluMax", Label.PluMax, new System.Windows.Controls.DataGridLength(1, DataGridLengthUnitType.Star), true, ""));
            // Of the ten star columns, nine are 1* and this one is 1.3*, so it gets 1.3/10.3 ≈
            // 12.6% of the star width against about 9.7% for each other.
            gridView.Columns.Add(new DataGridColumnTxt("EnabledAutoImport", Label.EnabledAutoImport, new System.Windows.Controls.DataGridLength(1.3, DataGridLengthUnitType.Star), true, ""));
            gridView.Columns.Add(new DataGridColumnTxt("Active", Label.Active, new System.Windows.Controls.DataGridLength(1, DataGridLengthUnitType.Star), true, ""));
            // State is shown as text through BindConvEnumToText over the State enum, bound two-way
            // and updated on every property change.
            gridView.Columns.Add(new DataGridColumnTxt("State", Label.State, new System.Windows.Controls.DataGridLength(1, DataGridLengthUnitType.Star), true, "", System.Windows.Data.BindingMode.TwoWay, System.Windows.Data.UpdateSourceTrigger.PropertyChanged, 0, new BindConvEnumToText(typeof(State))));
            
            ///////////////////////////////////////////////////////////////////////BUTTON////////////////////////////////////////////////////////////////
            var pluRowButton = new DataGridColumnButtonCustom(Label.Plu_Img, new System.Windows.Controls.DataGridLength(50, DataGridLengthUnitType.Pixel));
            // The three button columns are fixed at 50 pixels; their handlers act on the
            // repeater's CurrentItem, not on the sender.
            gridView.Columns.Add(pluRowButton);
            pluRowButton.OnClick += new DataGridColumnButtonCustom.OnClickEvent(btnPluRow);
            
            _btnEditRow = new DataGridColumnButtonCustom(Label.Edit_Img, new System.Windows.Controls.DataGridLength(50, DataGridLengthUnitType.Pixel));
            gridView.Columns.Add(_btnEditRow);
            _btnEditRow.OnClick += new DataGridColumnButtonCustom.OnClickEvent(btnEditRow);

            _btnDeleteRow = new DataGridColumnButtonCustom(Label.Delete_Img, new System.Windows.Controls.DataGridLength(50, DataGridLengthUnitType.Pixel));
            gridView.Columns.Add(_btnDeleteRow);
            _btnDeleteRow.OnClick += new DataGridColumnButtonCustom.OnClickEvent(btnDeleteRow);
            ///////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////

            gridView.LoadingRow += (sender, e) =>
            {
                // Rows are coloured by state as each is loaded: Active and OnError get their own
                // brushes and every other state the inactive one; every branch sets a colour, so a
                // reused row never keeps a previous item's background.
                if (e.Row.Item is BalanceModel model)
                {
                    if (model.State == State.Active)
                        e.Row.Background = GlobalProperty.Instance().StateActive;
                    else if (model.State == State.OnError)
                        e.Row.Background = GlobalProperty.Instance().StateOnError;
                    else
                        e.Row.Background = GlobalProperty.Instance().StateInactive;
                }
            };
        }

        protected override void CreateVirtualNavigator()
        {
            // Page size is 100; the repeater receives InitColumnsBinding to build its grid and
            // Search as a callback.
            _virtualNavigator = new VirtualRepeater<BalanceModel>(_provider, InitColumnsBinding, 100, true, Search);
            DetailBlock.Children.Add(_virtualNavigator);
        }

        protected override void Search()
        {
            try
            {
                // Buttons are disabled during the refresh so a second search or delete cannot
                // start meanwhile; if Refresh throws, the catch below logs it and the finally block
                // still enables the buttons again.
                ButtonEnable(false);
                _virtualNavigator.Refresh();
            }
            catch (Exception ex) { Common.Helper.Logger.Error(ex); }
            finally { ButtonEnable(true); }
        }

        protected override void ButtonEnable(bool enable)
        {
            // BeginInvoke queues the change on the UI thread, so callers on any thread can use it;
            // queued calls run in order, so Search's disable always precedes its re-enable.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                _btnSearch.IsEnabled = enable;
                _btnClear.IsEnabled = enable;
                _btnAdd.IsEnabled = enable;
                _btnDeleteTop.IsEnabled = enable;
                _btnExport.IsEnabled = enable;
            }));
        }

        protected override void ClearFieldFilter()
        {
            // Setting Text to null empties the box; the repeater is cleared too, if it has been
            // created.
            if (_txtBalance != null)
                _txtBalance.Text = null;

            _virtualNavigator?.Clear();
        }

        protected override GenericFilter GetFilter()
        {
            string Balance = null;

            // Invoke waits for the UI thread, so Balance is filled in before the filter is built
            // even when the provider calls from another thread.
            Dispatcher.Invoke(new Action(() =>
            {
                if (_txtBalance != null)
                    if (!_txtBalance.Text.IsNullOrEmpties())
                        Balance = _txtBalance.Text;

            }));

            return new BalancesFilter(Balance);
        }

        protected override object GetVirtualNavigator()
        {
            return _virtualNavigator;
        }

        void btnDeleteRow(object sender, RoutedEventArgs e)
        {
            // The prompt asks about one item before the current row is read.
            if (!PopUp.ShowConfirmDelete(1))
                return;

            var select = _virtualNavigator.CurrentItem;
            if (select == null) return;

            // Only the current row is sent, in a one-element array; on success the refresh is
            // queued back onto the UI thread via Task.Run and BeginInvoke, so it runs after this
            // handler returns.
            if (_service.DeleteBalances(new BalanceModel[] { select }))
            {
                System.Threading.Tasks.Task.Run(() =>
                {
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        _virtualNavigator.Refresh();
                    }));
                });
            }
            else
            {
                var msg = new PopUp(TypePopUp.FAIL, Label.DeleteError, this);
                msg.ShowEx();
            }
        }

        void btnPluRow(object sender, RoutedEventArgs e)
        {
            var select = _virtualNavigator.CurrentItem;
            if (select == null) return;
            // GetPlu needs both ids, so a row with ID 0 or PriceGroupId 0 opens nothing.
            if (select.ID == 0 || select.PriceGroupId == 0) return;

            var plus = _service.GetPlu(select.ID, select.PriceGroupId);
            if (plus != null)
            {
                // The window key joins "PluLists" and the balance id, e.g. PluLists_7 for ID 7;
                // the PLUs, the row, a title, an icon, the client and the service are passed as
                // arguments.
                base.ShowWindows(typeof(Client.Modules._Balances.PluLists), $"{"PluLists"}_{select.ID}", new object[]
                {
                    plus,
                    select,
                    $"{NerpLabels._Labels.Labels.PluList} - {select.Balance}",
                    NerpLabels._Labels.Labels.Plu_Img.ToBitmap(),
                    _client,
                    _service
                });
            }

        }

        void btnEditRow(object sender, RoutedEventArgs e)
        {

            // The record is fetched again by ID, so the wizard edits the server copy and not the
            // grid item.
            var rs = _service.GetBalances(new BalancesFilter()
            {
                ID = _virtualNavigator.CurrentItem.ID,
            }).FirstOrDefault();

            if (rs != null)
            {
                var saved = addOrUpdate(new Client.Modules._Balances.Wizard.Wizard_Balance(rs, Label.WizardBalance, _service), Label.Edit_Img.ToBitmap());
                // The wizard binds rs two-way, so only the saved copy goes into the grid row;
                // cancelling or a failed save leaves the row as it was.
                if (saved != null)
                    _virtualNavigator.UpdateGrid(saved);
            }
        }


        void btnExportClick(object sender, RoutedEventArgs e)
        {
            base.Export<BalanceModel>(_virtualNavigator);
        }

        void btnDeleteTopClick(object sender, RoutedEventArgs e)
        {
            // The checked rows are collected first; their count, e.g. 3, is shown in the
            // confirmation.
            var select = _virtualNavigator.GetSelectedRow().Cast<BalanceModel>().ToList();

            if (!PopUp.ShowConfirmDelete(select.Count))
                return;

            if (select.Count() > 0)
            {
                if (_service.DeleteBalances(select.ToArray()))
                {
                    // A bulk delete runs a full Search, unlike the single-row delete, which only
                    // refreshes the repeater.
                    Search();
                }
                else
                {
                    var msg = new PopUp(TypePopUp.FAIL, Label.DeleteError, this);
                    msg.ShowEx();
                }
            }
        }

        void btnAddClick(object sender, RoutedEventArgs e)
        {

            // The result is not used: Search runs whether the wizard saved, was cancelled or
            // failed.
            var safe = addOrUpdate(new Client.Modules._Balances.Wizard.Wizard_Balance(new BalanceModel(), Label.WizardBalance, _service), Label.Edit_Img.ToBitmap());
            Search();
        }

        void btnClearClick(object sender, RoutedEventArgs e)
        {
            // Buttons are disabled and re-enabled around the clear through the same queued
            // ButtonEnable.
            ButtonEnable(false);
            ClearFieldFilter();
            ButtonEnable(true);
        }

        void btnSearchClick(object sender, RoutedEventArgs e)
        {
            Search();
        }


        BalanceModel addOrUpdate(AncestralStepWizard ancestralStepWizard, Bitmap logo)
        {
            // The wizard page is built with this page as owner and shown modally below.
            var newPage = new PageWizard(this, ancestralStepWizard, Label.Balance, logo, UtilityModules.CanSave, false, WindowsDictionary.Small);

            var cs = newPage.ShowDialog();
            // A result other than true returns null without any message.
            if (cs.Value)
            {
                // The wizard model is not returned as is: the service's AddOrUpdateBalance result
                // is, and a null from the service or a failed TryGetModel shows the same error
                // popup.
                if (newPage.TryGetModel(out BalanceModel model))
                {
                    model = _service.AddOrUpdateBalance(model);
                    if (model == null)
                        new PopUp(TypePopUp.FAIL, Label.AddOrUpdateError, this).ShowEx();
                    else
                        return model;
                }
                else
                    new PopUp(TypePopUp.FAIL, Label.AddOrUpdateError, this).ShowEx();
            }

            return null;
        }


        protected override void OnDispose()
        {
            // The repeater is disposed before the references are cleared, so the page no longer
            // holds the repeater, the provider or the price groups.
            _virtualNavigator.Dispose();
            _virtualNavigator = null;
            _provider = null;
            _priceGroups = null;
        }

        protected override void OnFinalize()
        {
        }
    }
}
