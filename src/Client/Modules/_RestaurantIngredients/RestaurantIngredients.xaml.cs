/*
 * Shows restaurant ingredients in a virtualized grid page with filters on code, ingredient name
 * and enabled state, and lets the user add, edit, delete and export them. The constructor builds a
 * Service over the client manager, then a RestaurantIngredientsProvider that receives GetFilter as
 * a delegate, so each grid fetch reads the current filter controls. Overridden hooks create the
 * toolbar buttons, the filter fields and the VirtualRepeater, whose columns come from
 * InitColumnsBinding. Add and edit both go through addOrUpdate, which shows a wizard dialog and
 * saves the result through the service. Deletes also go through the service and then reload the
 * grid.
 */
using CR_ClientManagerService;
using Client.Modules._RestaurantIngredients.Wizard;
using Client.ObjectProviders;
using Client.Services;
using Common.Enum;
using Common.Helper;
using Common.Helper.Extention;
using Common.MessageDictionary;
using Common.Model;
using Common.Model.Filter;
using SolteRel.Utility;
using NerpLabels._Labels;
using System;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Common.StringFormat;
using Microsoft.Win32;
using SolteRel;
using VisualApplicationFramework;
using VisualApplicationFramework.Controls.CustomControl;
using VisualApplicationFramework.Controls.CustomControl.CustomDateColums;
using VisualApplicationFramework.Controls.Virtualization;
using _Labels = NerpLabels._Labels.Labels;
using MessageBoxButton = System.Windows.MessageBoxButton;
using MessageBoxImage = System.Windows.MessageBoxImage;

namespace Client.Modules._RestaurantIngredients
{
    public partial class RestaurantIngredients : PageAncestralNavigator
    {
        #region Constructor
        /// <summary>
        /// Passes the module title, image, page name and the add and delete permission flags to the
        /// base page.
        /// </summary>
        public RestaurantIngredients(string namePage, ClientManagerService clientManager)
            : base(_Labels.RestaurantIngredients,
                  _Labels.RestaurantIngredients_Img,
                  namePage,
                  UtilityModules.CanAdd,
                  UtilityModules.CanDelete,
                  false)
        {
            InitializeComponent();
            _client = clientManager;
            // The service must exist before the provider, which is built over it. The provider
            // gets GetFilter itself rather than a filter value, so filter fields are read fresh
            // each time it asks.
            _service = new Service(_client);
            _provider = new RestaurantIngredientsProvider(_service, GetFilter);

        }

        protected override void AfterLoad(object sender, EventArgs e)
        {
            base.AfterLoad(sender, e);
            // Wires the server-slave assignment button for this entity type, handing it the
            // service's lookup and assign calls and the navigator's selected-ids getter.
            // _virtualNavigator must already exist when this runs.
            DrawingBtnAssingServerSlave(EntityType.RestaurantIngredient, _service.GetServerSlaves, _service.AssignServerSlave, _virtualNavigator.GetSelectedIds);
        }

        #endregion

        #region override Method and properties

        protected override void CreateButton(WrapPanel wrapPanel)
        {
            _btnSearch = CiD.AddButton(wrapPanel, _Labels.Search, _Labels.Search_Img, ButtonDictionary._50x50px);
            _btnSearch.Click += btnSearchClick;
            // IsDefault makes pressing Enter trigger Search.
            _btnSearch.IsDefault = true;
            _btnClear = CiD.AddButton(wrapPanel, _Labels.Clear, _Labels.Clear_Img, ButtonDictionary._50x50px);
            _btnClear.Click += btnClearClick;
            _btnAdd = CiD.AddButton(wrapPanel, _Labels.Add, _Labels.Add_Img, ButtonDictionary._50x50px);
            _btnAdd.Click += btnAddClick;
            _btnDeleteTop = CiD.AddButton(wrapPanel, _Labels.Delete, _Labels.Delete_Img, ButtonDictionary._50x50px);
            _btnDeleteTop.Click += btnDeleteTopClick;
            _btnExport = CiD.AddButton(wrapPanel, _Labels.Export, _Labels.Export_Img, ButtonDictionary._50x50px);
            _btnExport.Click += btnExportClick;
        }



        protected override void CreateFastTabFilter(WrapPanel wrapPanel)
        {
            _txtCode = CiD.AddTextBox(wrapPanel, _Labels.Code, TextBoxDictionary._200px);
            _txtIngredient = CiD.AddTextBox(wrapPanel, _Labels.Ingredient, TextBoxDictionary._200px);
            _chkEnabled = CiD.AddCheckBox(wrapPanel, _Labels.Enabled, LabelDictionary._Filter, CheckBoxDictionary._Fix, true, false, false);
            // Three-state lets the enabled filter be true, false or null. It starts at null, the
            // indeterminate state, and ClearFieldFilter resets it to the same value.
            _chkEnabled.IsThreeState = true;
            _chkEnabled.IsChecked = null;
        }

        protected override void CreateVirtualNavigator()
        {
            // Rows are fetched through _provider, and Search is registered as the repeater's
            // starting method.
            _virtualNavigator = new VirtualRepeater<RestaurantIngredientModel>(_provider,
                InitColumnsBinding, 100, true, new VirtualRepeater<RestaurantIngredientModel>.StartingMethods(Search));
            DetailBlock.Children.Add(_virtualNavigator);
        }


        protected override void InitColumnsBinding(DataGridCustom gridView)
        {
            MessageDictonaryManager.Instance();
            gridView.Columns.Add(new DataGridCheckBoxColumnCustom(nameof(RestaurantIngredientModel.Selected),
                "",
                new DataGridLength(30),
                false,
                true,
                gridView,
                SelectorHandler));

            // Star widths share the width left after the fixed 30-pixel column and the two
            // 50-pixel button columns. The stars sum to 9.3, so on a 1060-pixel grid the remaining
            // 930 pixels give about Code 100, Ingredient 150, Description 200 and Enabled 80.
            gridView.Columns.Add(new DataGridColumnTxt("Code",
                _Labels.Code,
                new DataGridLength(1.0, DataGridLengthUnitType.Star),
                true));

            gridView.Columns.Add(new DataGridColumnTxt("Ingredient",
                _Labels.Ingredient,
                new DataGridLength(1.5, DataGridLengthUnitType.Star),
                true));

            gridView.Columns.Add(new DataGridColumnTxt("Description",
                _Labels.Description,
                new DataGridLength(2.0, DataGridLengthUnitType.Star),
                true));

            // AddPrice and RemoveDiscount use the currency format string, while the other text
            // columns show their raw values.
            gridView.Columns.Add(new DataGridColumnTxt("AddPrice",
                _Labels.AddPrice,
                new DataGridLength(1.0, DataGridLengthUnitType.Star),
                true, LR_StringFormat.CurrencyDateGridColumn));

            gridView.Columns.Add(new DataGridColumnTxt("RemoveDiscount",
                _Labels.RemoveDiscount,
                new DataGridLength(1.0, DataGridLengthUnitType.Star),
                true, LR_StringFormat.CurrencyDateGridColumn));


            gridView.Columns.Add(new DataGridColumnTxt("ItemCode",
                _Labels.Item,
                new DataGridLength(1.0, DataGridLengthUnitType.Star),
                true));

            gridView.Columns.Add(new DataGridColumnTxt("ItemDescription",
                _Labels.MainItemDesc,
                new DataGridLength(1.0, DataGridLengthUnitType.Star),
                true));

            gridView.Columns.Add(new DataGridCheckBoxColumnCustom("Enabled",
                _Labels.Enabled,
                new DataGridLength(0.8, DataGridLengthUnitType.Star),
                true, false, gridView));




            // The edit and delete row buttons act on the navigator's CurrentItem rather than on a
            // row passed in with the click.
            _btnEditRow = new DataGridColumnButtonCustom(_Labels.Edit_Img, new DataGridLength(50), ButtonDictionary._Admin);
            gridView.Columns.Add(_btnEditRow);
            _btnEditRow.OnClick += btnEditRow;

            _btnDeleteRow = new DataGridColumnButtonCustom(_Labels.Delete_Img, new DataGridLength(50), ButtonDictionary._Admin);
            gridView.Columns.Add(_btnDeleteRow);
            _btnDeleteRow.OnClick += btnDeleteRow;
        }

        protected override void ClearFieldFilter()
        {
            // The null checks let this run before the filter controls are created. Clearing also
            // empties the grid through the navigator.
            if (_txtCode != null)
                _txtCode.Text = null;
            if (_txtIngredient != null)
                _txtIngredient.Text = null;
            if (_chkEnabled != null)
                _chkEnabled.IsChecked = null;
            _virtualNavigator?.Clear();
        }

        protected override GenericFilter GetFilter()
        {
            var filter = new RestaurantIngredientsFilter();
            // Invoke runs synchronously on the UI thread, so the controls can be read even when
            // the provider calls this from another thread. The filter is fully filled before it is
            // returned.
            Dispatcher.Invoke(new Action(() =>
              {
                  filter.Code = _txtCode?.Text;
                  filter.Ingredient = _txtIngredient?.Text;
                  filter.Enabled = _chkEnabled?.IsChecked;


              }));
            return filter;
        }

        protected override void Search()
        {
            // Any exception from Refresh is logged and swallowed, and the buttons are re-enabled
            // in finally either way.
            try
            {
                ButtonEnable(false);
                _virtualNavigator.Refresh();
            }
            catch (Exception e)
            {
                Logger.Error(e);
            }
            finally
            {
                ButtonEnable(true);
            }
        }

        protected override void ButtonEnable(bool enable)
        {
            // BeginInvoke only queues the change. When Search runs on the UI thread, the disable
            // and the re-enable it posts both run after it returns, in that order.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                _btnSearch.IsEnabled = enable;
                _btnClear.IsEnabled = enable;
                _btnAdd.IsEnabled = enable;
                _btnDeleteTop.IsEnabled = enable;
                _btnExport.IsEnabled = enable;
            }));
        }

        protected override object GetVirtualNavigator()
        {
            return _virtualNavigator;
        }


        #endregion

        #region Control EVENT HANDLERS

        private void btnDeleteRow(object sender, RoutedEventArgs e)
        {
            // Declining the confirmation leaves the grid untouched. The else below pairs with the
            // inner if, so the error popup shows when the service reports that the delete failed.
            if (!PopUp.ShowConfirmDelete(1)) return;
            var restaurantIngredient = _virtualNavigator.CurrentItem;
            if (restaurantIngredient != null)
                if (_service.DeleteRestaurantIngredients(new[]{restaurantIngredient}))
                    Task.Run(() =>
                    {
                        // The refresh is marshalled back onto the dispatcher from the background
                        // task.
                        Dispatcher.BeginInvoke(new Action(() =>
                        {
                            _virtualNavigator.Refresh();
                        }));
                    });
                else
                {
                    var popUpError = new PopUp(TypePopUp._1Button_INV,
                        _Labels.DeleteError, this, windowsDictionary: WindowsDictionary.PopUp);
                    popUpError.ShowEx();
                }
        }

        private void btnEditRow(object sender, RoutedEventArgs e)
        {
            // The record is reloaded from the service by the current row's ID, so the wizard edits
            // the stored version rather than the grid row object.
            var restaurantIngredient = _service.GetRestaurantIngredient(_virtualNavigator.CurrentItem.ID);
            if (restaurantIngredient != null)
            {
                var saved = addOrUpdate(new Wizard_RestaurantIngredient(restaurantIngredient, _Labels.WizardRestaurantIngredient,
                        _service, _client),
                    _Labels.Edit_Img.ToBitmap());
                // The grid row is refreshed from the model the service returned, only when the
                // dialog was saved.
                if (saved != null)
                    _virtualNavigator.UpdateGrid(saved);
            }
        }
        private void btnExportClick(object sender, RoutedEventArgs e)
        {
            Export<RestaurantIngredientModel>(_virtualNavigator);
        }
        private void btnDeleteTopClick(object sender, RoutedEventArgs e)
        {
            // Selected rows are gathered before confirming, so the prompt can show their count.
            var selecteds = _virtualNavigator.GetSelectedRow().Cast<RestaurantIngredientModel>().ToList();

            if (!PopUp.ShowConfirmDelete(selecteds.Count)) return;
            // As in btnDeleteRow, the else pairs with the inner if. With no rows nothing happens,
            // a successful delete reruns Search, and a failed one shows the error popup.
            if (selecteds.Count > 0)
                if (_service.DeleteRestaurantIngredients(selecteds.ToArray()))
                    Search();
            else
            {
                var popUpError = new PopUp(TypePopUp._1Button_INV,
                    _Labels.DeleteError, this, windowsDictionary: WindowsDictionary.PopUp);
                popUpError.ShowEx();
            }
        }
        private void btnAddClick(object sender, RoutedEventArgs e)
        {
            // A new empty model seeds the wizard. Search reloads the grid after the dialog closes,
            // whatever its outcome.
            var model = addOrUpdate(
                   new Wizard_RestaurantIngredient(new RestaurantIngredientModel(), _Labels.RestaurantIngredients,
                       _service, _client)
                   , _Labels.Edit_Img.ToBitmap());
            Search();
        }
        private void btnClearClick(object sender, RoutedEventArgs e)
        {
            // Buttons are disabled around the clear so it cannot overlap a search or add.
            ButtonEnable(false);
            ClearFieldFilter();
            ButtonEnable(true);
        }
        private void btnSearchClick(object sender, RoutedEventArgs e)
        {
            Search();
        }

        #endregion


        #region private Methods

        /// <summary>
        /// Returns the service's saved model, or null when the dialog is cancelled, the wizard
        /// yields no model, or the service returns null. The last two cases show an
        /// AddOrUpdateError popup, while a cancel shows nothing.
        /// </summary>
        private RestaurantIngredientModel addOrUpdate(AncestralStepWizard ancestralStepWizard, Bitmap logo)
        {
            var pageWizard = new PageWizard(this, ancestralStepWizard, _Labels.RestaurantIngredients, logo,
                UtilityModules.CanSave, false, WindowsDictionary.Wizard);

            // Value reads the nullable dialog result, and only a true result leads to a save.
            if (pageWizard.ShowDialog().Value)
                if (pageWizard.TryGetModel(out RestaurantIngredientModel _model))
                {
                    // What the service returns, not the wizard's _model, is passed back to
                    // callers.
                    var model = _service.AddOrUpdateRestaurantIngredient(_model);
                    if (model == null)
                    {
                        var popUp = new PopUp(TypePopUp._1Button_INV,
                            _Labels.AddOrUpdateError, this, windowsDictionary: WindowsDictionary.PopUp);
                        popUp.ShowEx();
                    }
                    else return model;

                }
                else
                {
                    var popUp = new PopUp(TypePopUp._1Button_INV,
                        _Labels.AddOrUpdateError, this, windowsDictionary: WindowsDictionary.PopUp);
                    popUp.ShowEx();
                }
            return null;
        }

        #endregion

        #region OnPropertyChanged Handling

        protected override void OnDispose()
        {
            // After this, members that use _virtualNavigator, such as Search and ButtonEnable's
            // callers, must not run.
            _virtualNavigator.Dispose(); _virtualNavigator = null;
            _provider = null;
        }

        protected override void OnFinalize()
        {
           
        }


        #endregion

        #region Private and protected Fields

        /// <summary>
        /// Filter controls are created in CreateFastTabFilter and stay null until then, which is
        /// why ClearFieldFilter and GetFilter check them.
        /// </summary>
        private TextBox _txtCode;
        private TextBox _txtIngredient;
        private CheckBox _chkEnabled;

        /// <summary>
        /// Shared by the provider, the wizards and the delete and assign calls.
        /// </summary>
        private Service _service;
        private VirtualRepeater<RestaurantIngredientModel> _virtualNavigator;
        /// <summary>
        /// Holds the GetFilter delegate and supplies the repeater's rows. It is set to null on
        /// dispose.
        /// </summary>
        private RestaurantIngredientsProvider _provider;

        /// <summary>
        /// Passed on to each Wizard_RestaurantIngredient along with _service.
        /// </summary>
        private ClientManagerService _client;

        #endregion


	}
}
