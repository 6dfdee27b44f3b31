/*
 * Shows a searchable list of promotions of one PromoType (Sell or Buy), with a filter panel, a
 * toolbar and a virtualized grid. The constructor builds a Service and a SellPromoProvider and
 * hands the provider GetFilter as a callback, so each refresh of the VirtualRepeater reads the
 * filter controls as they are at that moment. Search disables the toolbar, refreshes the repeater
 * and enables the toolbar again, while Clear resets the filters and empties the grid. Add and Edit
 * open a wizard window chosen by promo type, and both delete paths go through the service and then
 * reload the list. For Buy, the supplier array loaded for the filter combo is reused by the grid's
 * supplier column.
 */
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using NerpLabels._Labels;
using Client.ObjectProviders;
using Client.Services;
using Common.Enum;
using Common.Helper;
using Common.Helper.Extention;
using Common.MessageDictionary;
using Common.Model;
using Common.Model.Filter;
using Common.Service.ServiceModel.SellPromo.Request;
using Common.StringFormat;
using CR_ClientManagerService;
using Client.Modules._SellPromo.Wizard;
using VisualApplicationFramework;
using VisualApplicationFramework.Controls;
using VisualApplicationFramework.Controls.Virtualization;
using VisualApplicationFramework.Controls.CustomControl;
using VisualApplicationFramework.Controls.CustomControl.CustomDateColums;

namespace Client.Modules._SellPromo
{
    public partial class SellPromo : PageAncestralNavigator
    {
        private VirtualRepeater<SellPromoModel> _virtualNavigator;
        private TextBox _txtSellPromoCode;
        private TextBox _txtDescription;
        private ComboBox _cmbSupplier;
        private DatePicker _dtpFromDatetime;
        private DatePicker _dtpToDatetime;
        private CheckBox _chkConfirmed;
        private CheckBox _chkActive;
        private CheckBox _chkExpired;
        private Service _service;
        private SellPromoProvider _provider;
        private readonly ClientManagerService _client;
        private readonly PromoType _sellPromoType;
        private SupplierModel[] _suppliers;

        /// <summary>
        /// The title and image come from the promo type: Sell gets the sell-promo labels, and any
        /// other value gets the supplier-referenced promo labels. The add and delete rights come
        /// from UtilityModules.
        /// </summary>
        public SellPromo(string namePage, ClientManagerService client, PromoType sellPromoType) : base(
            sellPromoType == PromoType.Sell
                ? Labels.SellPromo
                : Labels.SuppRefPromo, sellPromoType == PromoType.Sell
                ? Labels.SellPromo_Img
                : Labels.SuppRefPromo_Img, namePage, SolteRel.Utility.UtilityModules.CanAdd, SolteRel.Utility.UtilityModules.CanDelete, false)
        {
            InitializeComponent();
            _sellPromoType = sellPromoType;
            _client = client;
            _service = new Service(_client);
            // GetFilter is passed as a delegate and not called here, so the filter is built each
            // time the provider fetches data, not once at construction.
            _provider = new SellPromoProvider(_service, GetFilter);
        }

        protected override void AfterLoad(object sender, EventArgs e)
        {
            base.AfterLoad(sender, e);
            // The id selector is a lambda, so the selected ids are read only when the server-slave
            // action runs, and _virtualNavigator must exist by then.
            DrawingBtnAssingServerSlave(EntityType.TableSellpromo, _service.GetServerSlaves, _service.AssignServerSlave, () => _virtualNavigator.GetSelectedIds());
        }

        protected override void CreateButton(WrapPanel wrapPanel)
        {
            // The button fields are kept because ButtonEnable switches all five of them on or off
            // together. IsDefault lets the Enter key start a search.
            _btnSearch = wrapPanel.AddButton(Labels.Search, Labels.Search_Img, ButtonDictionary.Top_Toolbar_Right);
            _btnSearch.Click += btnSearchClick;
            _btnSearch.IsDefault = true;

            _btnClear = wrapPanel.AddButton(Labels.Clear, Labels.Clear_Img, ButtonDictionary.Top_Toolbar_Right);
            _btnClear.Click += btnClearClick;

            _btnAdd = wrapPanel.AddButton(Labels.Add, Labels.Add_Img, ButtonDictionary.Top_Toolbar_Right);
            _btnAdd.Click += btnAddClick;

            _btnDeleteTop = wrapPanel.AddButton(Labels.Delete, Labels.Delete_Img, ButtonDictionary.Top_Toolbar_Right);
            _btnDeleteTop.Click += btnDeleteTopClick;
        
            _btnExport = wrapPanel.AddButton(Labels.Export, Labels.Export_Img, ButtonDictionary.Top_Toolbar_Right);
            _btnExport.Click += btnExportClick;
        }

        protected override void CreateFastTabFilter(WrapPanel wrapPanel)
        {
            // Only the Buy page gets a supplier combo. All suppliers are loaded once into
            // _suppliers, and InitColumnsBinding reads that array. On the Sell page _cmbSupplier
            // stays null, and GetFilter, ClearFieldFilter and getFilterSupp check for that.
            if (_sellPromoType == PromoType.Buy)
            {
                _suppliers = _service.GetSuppliers(new SuppliersFilter("") { All = true });
                _cmbSupplier = wrapPanel.AddComboBox(Labels.Supplier);
                _cmbSupplier.AddSource(_suppliers, "ID", "Society");
            }

            // AddWrapPanel returns a nested panel, and reassigning wrapPanel makes the text boxes
            // and date pickers that follow go into that new panel.
            wrapPanel = wrapPanel.AddWrapPanel();
            _txtSellPromoCode = wrapPanel.AddTextBox(Labels.SellPromoCode);
            _txtDescription = wrapPanel.AddTextBox(Labels.Description);
            _dtpFromDatetime = wrapPanel.AddDatePicker(Labels.FromDatetime);
            _dtpToDatetime = wrapPanel.AddDatePicker(Labels.ToDatetime);

            //assurer d'avoir au moins 3 Cases à cocher sur la ligne
            wrapPanel = wrapPanel.AddWrapPanel();
            _chkConfirmed = wrapPanel.AddCheckBox(Labels.Confirmed);
            // Each flag check box is three-state and starts unset. Its null value goes unchanged
            // into the matching nullable property of SellPromoFilter.
            _chkConfirmed.IsThreeState = true;
            _chkConfirmed.IsChecked = null;

            _chkActive = wrapPanel.AddCheckBox(Labels.Active);
            _chkActive.IsThreeState = true;
            _chkActive.IsChecked = null;

            _chkExpired = wrapPanel.AddCheckBox(Labels.Expired);
            _chkExpired.IsThreeState = true;
            _chkExpired.IsChecked = null;
        }

        protected override void CreateVirtualNavigator()
        {
            // The repeater receives InitColumnsBinding to build its grid columns and Search as a
            // callback, so this method must run after the constructor has created _provider.
            _virtualNavigator = new VirtualRepeater<SellPromoModel>(_provider, InitColumnsBinding, 100, true, Search);
            DetailBlock.Children.Add(_virtualNavigator);
        }

        protected override void InitColumnsBinding(DataGridCustom gridView)
        {
            // Instance is called before any column is built, and its return value is not used.
            MessageDictonaryManager.Instance();

            // Check Column
            gridView.Columns.Add(new DataGridCheckBoxColumnCustom("Selected", "", new DataGridLength(30, DataGridLengthUnitType.Pixel), false, true, gridView, SelectorHandler));

            gridView.Columns.Add(new DataGridColumnTxt("SellPromoCode", Labels.SellPromoCode, new DataGridLength(2, DataGridLengthUnitType.Star), true));
            if (_sellPromoType == PromoType.Buy)
            {
                // The supplier column shows the Society of the entry in _suppliers whose ID equals
                // the row's SupplierId. It therefore depends on CreateFastTabFilter having filled
                // _suppliers.
                gridView.Columns.Add(new DataGridComboBoxColumnCustom("SupplierId", Labels.Supplier, _suppliers, "Society",
                    "ID", new DataGridLength(2, DataGridLengthUnitType.Star)));
            }
            gridView.Columns.Add(new DataGridColumnTxt("Description", Labels.Description, new DataGridLength(3, DataGridLengthUnitType.Star), true));
            gridView.Columns.Add(new DataGridColumnTxt("FromDatetime", Labels.FromDatetime,
                new DataGridLength(2, DataGridLengthUnitType.Star), true,LR_StringFormat.YearMonthDay));
            gridView.Columns.Add(new DataGridColumnTxt("ToDatetime", Labels.ToDatetime,
                new DataGridLength(2, DataGridLengthUnitType.Star), true,LR_StringFormat.YearMonthDay));
            gridView.Columns.Add(new DataGridCheckBoxColumnCustom("Confirmed", Labels.Confirmed, new DataGridLength(1, DataGridLengthUnitType.Star), true, false,gridView));
            gridView.Columns.Add(new DataGridCheckBoxColumnCustom("Active", Labels.Active, new DataGridLength(1, DataGridLengthUnitType.Star), true, false,gridView));
            gridView.Columns.Add(new DataGridCheckBoxColumnCustom("Expired", Labels.Expired, new DataGridLength(1, DataGridLengthUnitType.Star), true, false,gridView));

            // The edit and delete row buttons both act on the repeater's CurrentItem, not on the
            // checked rows.
            _btnEditRow = new DataGridColumnButtonCustom(Labels.Edit_Img, new DataGridLength(50, DataGridLengthUnitType.Pixel));
            gridView.Columns.Add(_btnEditRow);
            _btnEditRow.OnClick += EditBtn_OnClick;
            gridView.SelectionChanged += gridView_SelectionChanged;

            _btnDeleteRow = new DataGridColumnButtonCustom(Labels.Delete_Img, new DataGridLength(50, DataGridLengthUnitType.Pixel));
            gridView.Columns.Add(_btnDeleteRow);
            _btnDeleteRow.OnClick += btnDeleteRow;
        }

        /// <summary>
        /// The buttons are disabled during the refresh. If Refresh throws, the exception is only
        /// logged and the buttons are still re-enabled.
        /// </summary>
        protected override void Search()
        {
            try
            {
                // ButtonEnable queues its change on the dispatcher, so this disable and the
                // re-enable in finally are applied in the order they were called.
                ButtonEnable(false);
                _virtualNavigator.Refresh();
			}
			catch(Exception ex)
			{
				Logger.Error(ex);
			}
			finally
			{
				ButtonEnable(true);
			}
		}

        protected override GenericFilter GetFilter()
        {
            // Starting from "" makes no difference when a text box is missing:
            // `_txtSellPromoCode?.Text` then yields null, so the code and description can reach
            // the filter as null.
            var sellPromoCode = "";
            var description = "";
            DateTime? fromDatetime = null;
            DateTime? toDatetime = null;
            bool? confirmed = null;
            bool? active = null;
            bool? expired = null;
            long? suppId = null;

            // Invoke runs synchronously on the UI thread, so the controls can be read even when
            // the provider calls GetFilter from another thread, for example the Task.Run refresh
            // in btnDeleteRow.
            Dispatcher.Invoke(() =>
            {
                sellPromoCode = _txtSellPromoCode?.Text;
                description = _txtDescription?.Text;
                fromDatetime = _dtpFromDatetime?.SelectedDate;
                toDatetime = _dtpToDatetime?.SelectedDate;
                confirmed = _chkConfirmed?.IsChecked;
                active = _chkActive?.IsChecked;
                expired = _chkExpired?.IsChecked;

                if (_sellPromoType == PromoType.Buy)
                {
                    if (_cmbSupplier != null)
                    {
                        // If nothing is selected, or the item is not a SupplierModel, suppId stays
                        // null and the filter carries no supplier.
                        var supp = _cmbSupplier.SelectedItem as SupplierModel;
                        if (supp != null)
                        {
                            suppId = supp.ID;
                        }
                    }
                }
            });

            // The list asks for promos with WithLine false, while EditBtn_OnClick asks for a
            // single promo with WithLine true before opening it.
            var filter = new SellPromoFilter(_sellPromoType)
            {
                WithLine = false,
                Active = active,
                Confirmed = confirmed,
                Description = description,
                Expired = expired,
                IsOrLogic = false,
                SellPromoCode = sellPromoCode,
                FromDateTime = fromDatetime,
                ToDateTime = toDatetime,
                SupplierId = suppId
            };

            return filter;
        }

        protected override void ButtonEnable(bool enable)
        {
            // BeginInvoke does not block, so ButtonEnable can be called from any thread. The
            // change happens later on the UI thread.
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
            // The text boxes, date pickers and check boxes are used without null checks. Any
            // exception is passed to Logger.VerboseError and not rethrown.
            try
            {
                if (_cmbSupplier != null)
                {
                    _cmbSupplier.SelectedItem =null ;
                }
                _txtSellPromoCode.Text = null ;
                _txtDescription.Text = null ;
                _dtpFromDatetime.SelectedDate = null ;
                _dtpToDatetime.SelectedDate = null ;
                // The flags go back to null, which is the same state CreateFastTabFilter gives
                // them.
                _chkConfirmed.IsChecked = null;
                _chkActive.IsChecked = null;
                _chkExpired.IsChecked = null;
                // The grid is emptied, not searched again. Clearing does not call Search.
                _virtualNavigator?.Clear();
			}
			catch(Exception ex)
			{
				Logger.VerboseError(ex);
			}
		}

        protected override object GetVirtualNavigator()
        {
            return _virtualNavigator;
        }

        /// <summary>
        /// Builds a SuppliersFilter whose Society is the text shown in the supplier combo. On the
        /// Sell page there is no combo, so the filter stays as it was constructed.
        /// </summary>
        private SuppliersFilter getFilterSupp()
        {
            var filter = new SuppliersFilter("");
            if (_cmbSupplier != null)
            {
                filter.Society = _cmbSupplier.Text;
            }
            return filter;
        }

        private void btnDeleteRow(object sender, RoutedEventArgs e)
        {
            // The confirmation always asks about exactly one item, because only the current row is
            // deleted.
            if (!PopUp.ShowConfirmDelete(1))
            {
                return;
            }

            var item = _virtualNavigator.CurrentItem;

            if (item != null)
            {
                if (_service.DeleteSellPromos(new[] { item }))
                {
                    // The reload runs on a thread-pool task so the UI thread is not held.
                    // GetFilter's Dispatcher.Invoke is what lets the filter controls be read from
                    // that task.
                    Task.Run(() =>
                    {
                        _virtualNavigator.Refresh();
                    });
                }
                else
                {
                    // When DeleteSellPromos returns false, an error popup is shown and the list is
                    // not reloaded.
                    var popup = new PopUp(TypePopUp.Error, Labels.DeleteError, this);
                    popup.ShowEx();
                }
            }
        }

        private void EditBtn_OnClick(object sender, RoutedEventArgs e)
        {
            var item = _virtualNavigator.CurrentItem;
            // The promo is fetched again by ID with its lines, so the wizard gets the full record
            // instead of the grid row. If the service returns null or finds no match, no window
            // opens.
            var filter = new SellPromoFilter(_sellPromoType)
            {
                WithLine = true,
                IsOrLogic = false,
                ID = _virtualNavigator.CurrentItem.ID
            };
            item = _service.GetSellPromos(filter)?.SellPromoModels.FirstOrDefault();

            if (item != null)
            {
                if (_sellPromoType == PromoType.Buy)
                {
                    // The window key is the wizard type name followed by the ID. For example, ID
                    // 42 on the Buy page gives "Wizard_SellPromoBuy42".
                    ShowWindows(typeof(Wizard_SellPromoBuy), $"{nameof(Wizard_SellPromoBuy)}{_virtualNavigator.CurrentItem.ID}",
                        _client, item, Labels.EditSellPromoBuy, Labels.SellPromo_Img.ToBitmap(), _service);
                }
                else if (_sellPromoType == PromoType.Sell)
                {
                    ShowWindows(typeof(Wizard_SellPromoSell), $"{nameof(Wizard_SellPromoSell)}{_virtualNavigator.CurrentItem.ID}",
                        _client, item, Labels.EditSellPromoSell, Labels.SellPromo_Img.ToBitmap(), _service);
                }
            }
        }

        private void btnExportClick(object sender, RoutedEventArgs e) => Export(_virtualNavigator);

        private void btnDeleteTopClick(object sender, RoutedEventArgs e)
        {
            // GetSelectedRow(false) returns the checked rows. The confirmation is shown even when
            // the count is 0, and in that case nothing is deleted afterwards.
            var items = _virtualNavigator.GetSelectedRow(false).Cast<SellPromoModel>().ToList();

            if (!PopUp.ShowConfirmDelete(items.Count))
            {
                return;
            }

            if (items.Count > 0)
            {
                // All checked promos go to the service in one call. For example, 3 checked rows
                // mean one call with a 3-element array, followed by a synchronous Search, not a
                // background refresh.
                if (_service.DeleteSellPromos(items.ToArray()))
                {
                    Search();
                }
                else
                {
                    var popup = new PopUp(TypePopUp.Error, Labels.DeleteError, this);
                    popup.ShowEx();
                }
            }
        }

        private void btnAddClick(object sender, RoutedEventArgs e)
        {
            if (_sellPromoType == PromoType.Buy)
            {
                // A new promo of the page's type is opened. The key ends in 0 because it has no ID
                // yet, which gives "Wizard_SellPromoBuy0" or "Wizard_SellPromoSell0".
                ShowWindows(typeof(Wizard_SellPromoBuy), $"{nameof(Wizard_SellPromoBuy)}{0}",
                    _client, new SellPromoModel(_sellPromoType), Labels.AddSellPromoBuy, Labels.SellPromo_Img.ToBitmap(), _service);
            }
            else if (_sellPromoType == PromoType.Sell)
            {
                ShowWindows(typeof(Wizard_SellPromoSell), $"{nameof(Wizard_SellPromoSell)}{0}",
                    _client, new SellPromoModel(_sellPromoType), Labels.AddSellPromoSell, Labels.SellPromo_Img.ToBitmap(), _service);
            }
        }

        private void btnClearClick(object sender, RoutedEventArgs e)
        {
            // The toolbar is disabled around the reset, like in Search, but no exception handling
            // is added because ClearFieldFilter catches its own errors.
            ButtonEnable(false);
            ClearFieldFilter();
            ButtonEnable(true);
        }

        private void btnSearchClick(object sender, RoutedEventArgs e)
        {
            Search();
        }

        protected override void OnDispose()
        {
            // After this, _virtualNavigator is null, so members that use it without a null check,
            // such as Search, the delete handlers and EditBtn_OnClick, must not run on a disposed
            // page.
            _virtualNavigator.Dispose();
            _virtualNavigator = null;
            _provider = null;
        }

        protected override void OnFinalize()
        {
            // pas besoin d'etre terminé
        }
    }
}
