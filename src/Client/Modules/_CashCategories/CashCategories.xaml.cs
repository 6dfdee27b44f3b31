/*
 * Lists cash categories in a virtualized grid filtered by name, and lets the user add, edit,
 * delete and export them and assign them to slave servers. The service built in the constructor is
 * shared by the provider, the grid callbacks and the wizards. The provider pulls its filter
 * through GetFilter, which reads the name text box, and the VirtualRepeater built in
 * CreateVirtualNavigator is handed InitColumnsBinding and Search as callbacks. Add and edit open
 * Wizard_CashCategory through addOrUpdate, which saves the model the wizard returns. Deletes go
 * straight to the service and then reload the grid.
 */
using System;
using System.Linq;
using CR_ClientManagerService;
using System.Threading.Tasks;
using System.Windows;
using NerpLabels._Labels;
using _Labels = NerpLabels._Labels;
using SolteRel.Utility;
using Common.Helper;
using VisualApplicationFramework.Controls.CustomControl;
using Common.Model;
using Common.MessageDictionary;
using Common.Enum;
using Common.StringFormat;
using Common.Model.Filter;
using VisualApplicationFramework;
using VisualApplicationFramework.Controls.Virtualization;
using Common.Helper.Extention;
using Common.GlobalProperties;
using VisualApplicationFramework.Controls.CustomControl.CustomDateColums;
using Client.Services;
using Client.Modules._CashCategories.Wizard;
using Client.ObjectProviders;

namespace Client.Modules._CashCategories {
    /// <summary>
    /// Logica di interazione per CashCategories.xaml
    /// </summary>
    public partial class CashCategories : PageAncestralNavigator {
        /// <summary>
        /// Name filter box, null until CreateFastTabFilter runs, which is why ClearFieldFilter and
        /// GetFilter check it for null.
        /// </summary>
        private System.Windows.Controls.TextBox _txtName;
     private Service _service;
    private VirtualRepeater<CashCategoryModel> _virtualNavigator;
    private CashCategoriesProvider _provider;

        /// <summary>
        /// Kept so wizards opened from this page receive the same client manager the service was
        /// built on.
        /// </summary>
        private ClientManagerService _client;

        public CashCategories(string namePage, ClientManagerService clientManager) :
            base(_Labels.Labels.CashCategories, _Labels.Labels.CashCategory_Img, namePage, UtilityModules.CanAdd, UtilityModules.CanDelete,false) {
            InitializeComponent();
            _client = clientManager;
            _service = new Service(_client);
            // The provider receives GetFilter as a delegate rather than a filter value, so each
            // fetch reads the filter text as it is at that moment.
            _provider = new CashCategoriesProvider(_service, this.GetFilter);
        }

        protected override void AfterLoad(object sender, EventArgs e) {
            base.AfterLoad(sender, e);
            // The assignment button receives service callbacks and the grid's selected IDs as
            // delegates. _virtualNavigator must already exist here, because taking a method group
            // from a null instance throws.
            DrawingBtnAssingServerSlave(EntityType.CashCategory, _service.GetServerSlaves, _service.AssignServerSlave, _virtualNavigator.GetSelectedIds);
        }
        #region Creat UI

        /// <summary>
        /// The buttons are stored in inherited fields so that ButtonEnable can toggle all five
        /// together. Search is marked as the default button.
        /// </summary>
        protected override void CreateButton(System.Windows.Controls.WrapPanel wrapPanel) {
            _btnSearch = CiD.AddButton(wrapPanel, _Labels.Labels.Search, _Labels.Labels.Search_Img, ButtonDictionary.DimButtonLongWidth, ImageDictionary.Button_Size, LabelDictionary.Button_ArialRoundMT_12_Bold_N_White);
            _btnSearch.Click += btnSearchClick;
            _btnSearch.IsDefault = true;
            _btnClear = CiD.AddButton(wrapPanel, _Labels.Labels.Clear, _Labels.Labels.Clear_Img, ButtonDictionary.DimButtonLongWidth, ImageDictionary.Button_Size, LabelDictionary.Button_ArialRoundMT_12_Bold_N_White);
            _btnClear.Click += btnClearClick;
            _btnAdd = CiD.AddButton(wrapPanel, _Labels.Labels.Add, _Labels.Labels.Add_Img, ButtonDictionary.DimButtonLongWidth, ImageDictionary.Button_Size, LabelDictionary.Button_ArialRoundMT_12_Bold_N_White);
            _btnAdd.Click += btnAddClick;
            _btnDeleteTop = CiD.AddButton(wrapPanel, _Labels.Labels.Delete, _Labels.Labels.Delete_Img, ButtonDictionary.DimButtonLongWidth, ImageDictionary.Button_Size, LabelDictionary.Button_ArialRoundMT_12_Bold_N_White);
            _btnDeleteTop.Click += btnDeleteTopClick;
            _btnExport = CiD.AddButton(wrapPanel, _Labels.Labels.Export, _Labels.Labels.Export_Img, ButtonDictionary.DimButtonLongWidth, ImageDictionary.Button_Size, LabelDictionary.Button_ArialRoundMT_12_Bold_N_White);
            _btnExport.Click += btnExportClick;
        }

        protected override void CreateFastTabFilter(System.Windows.Controls.WrapPanel wrapPanel) {
            _txtName = CiD.AddTextBox(wrapPanel, _Labels.Labels.Name, TextBoxDictionary.FilterTextBoxLarge, LabelDictionary.WrapLabel_Food_Arial_Bold_N_Black);
        }
       protected override void CreateVirtualNavigator()
    {
                // The repeater gets the provider for its data, InitColumnsBinding to build its
                // columns, and Search as a callback.
                _virtualNavigator = new VirtualRepeater<CashCategoryModel>(_provider, InitColumnsBinding, 100, true, Search);

        DetailBlock.Children.Add(_virtualNavigator);
    }
        #endregion
        #region InitColumnsBinding
        protected override void InitColumnsBinding(DataGridCustom gridView) {
            var dic = MessageDictonaryManager.Instance();
            // Columns bind to CashCategoryModel properties by name. The unlabeled 30-pixel
            // checkbox column binds Selected and reports changes through SelectorHandler.
            gridView.Columns.Add(new DataGridCheckBoxColumnCustom("Selected", "", new System.Windows.Controls.DataGridLength(30, System.Windows.Controls.DataGridLengthUnitType.Pixel), false, true, gridView, SelectorHandler, 0));
            gridView.Columns.Add(new DataGridColumnTxt("Name", _Labels.Labels.Name, new System.Windows.Controls.DataGridLength(1, System.Windows.Controls.DataGridLengthUnitType.Star), true, "", System.Windows.Data.BindingMode.TwoWay, System.Windows.Data.UpdateSourceTrigger.PropertyChanged, 0));
            gridView.Columns.Add(new DataGridColumnTxt("VatCode", _Labels.Labels.VatCode, new System.Windows.Controls.DataGridLength(1, System.Windows.Controls.DataGridLengthUnitType.Star), true, "", System.Windows.Data.BindingMode.TwoWay, System.Windows.Data.UpdateSourceTrigger.PropertyChanged, 0));
            // VatValue is shown using the shared percentage format string.
            gridView.Columns.Add(new DataGridColumnTxt("VatValue", _Labels.Labels.VatValue, new System.Windows.Controls.DataGridLength(1, System.Windows.Controls.DataGridLengthUnitType.Star), true, LR_StringFormat.Percentage, System.Windows.Data.BindingMode.TwoWay, System.Windows.Data.UpdateSourceTrigger.PropertyChanged, 0));
            gridView.Columns.Add(new DataGridColumnColorPicker("Color", _Labels.Labels.Color, new System.Windows.Controls.DataGridLength(200, System.Windows.Controls.DataGridLengthUnitType.Pixel), false, true, 0));

            // Both row buttons act on the grid's CurrentItem, so edit and delete target the row
            // the user is on, not the checked rows.
            _btnEditRow = new DataGridColumnButtonCustom(_Labels.Labels.Edit_Img, new System.Windows.Controls.DataGridLength(50, System.Windows.Controls.DataGridLengthUnitType.Pixel), ButtonDictionary.GridButton, false);
            gridView.Columns.Add(_btnEditRow);
            _btnEditRow.OnClick += btnEditRow;

            _btnDeleteRow = new DataGridColumnButtonCustom(_Labels.Labels.Delete_Img, new System.Windows.Controls.DataGridLength(50, System.Windows.Controls.DataGridLengthUnitType.Pixel), ButtonDictionary.GridButton, false);
            gridView.Columns.Add(_btnDeleteRow);
            _btnDeleteRow.OnClick += btnDeleteRow;
        }
        #endregion
      
        #region Handled
        protected override void ClearFieldFilter() {
            if (_txtName != null) {
               // Clearing the text also clears the grid, so no rows from the old filter remain
               // until the next search.
               _txtName.Text = null;
}
_virtualNavigator?.Clear();
        }
protected override GenericFilter GetFilter()
     {
       var filter = new Common.Model.Filter.CashCategoryFilter(false, false);
    // Dispatcher.Invoke runs synchronously on the UI thread, so the text box can be read even when
    // GetFilter is called from another thread. The filter is fully set before it is returned.
    Dispatcher.Invoke(() =>
            {
   filter.Name = _txtName?.Text;
            });
return filter;
   }
     protected override void Search()
  {
   try
   {
      // ButtonEnable only queues its work with BeginInvoke, so the disable and re-enable run later
      // on the UI thread in the order they were queued. If Refresh throws, the error is logged and
      // the buttons are still re-enabled.
      ButtonEnable(false);
         _virtualNavigator.Refresh();
 ButtonEnable(true);
     }
  catch (Exception ex)
     {
 Logger.Error(ex);
 ButtonEnable(true);
     }
     }
protected override void ButtonEnable(bool enable) {
            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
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
        private void btnDeleteRow(object sender, RoutedEventArgs e) {
            // Confirmation is asked for one row before the current item is read.
            if (!PopUp.ShowConfirmDelete(1))
                return;
            var model = (CashCategoryModel)_virtualNavigator.CurrentItem;
            if (model != null)
            {
                if (_service.DeleteCashCategories(model))
                {
                    // On success, the refresh is queued back onto the UI thread and the method
                    // returns without a popup. A false result falls through to the delete error.
                    Task.Run(() =>
                    {
                        Dispatcher.BeginInvoke(new Action(() =>
                        {
                            _virtualNavigator.Refresh();
                        }));
                    });
                    return;
                }

                var error = new PopUp(TypePopUp.Ko, _Labels.Labels.DeleteError, this);
                error.ShowEx();
            }
        }
        private void btnEditRow(object sender, RoutedEventArgs e){
            // A fresh copy is fetched by the current row's ID with WithImage set, so the wizard
            // also sees the stored image. If the lookup finds nothing, no wizard opens.
            var catedit = _service.GetCashCategories(new CashCategoryFilter(false, false){ID= ((CashCategoryModel)_virtualNavigator.CurrentItem).ID, WithImage = true}).FirstOrDefault();
            if (catedit != null) {
                var saved = addOrUpdate(new Wizard_CashCategory(catedit,NerpLabels._Labels.Labels.WizardCashCategory, _service, _client), NerpLabels._Labels.Labels.Edit_Img.ToBitmap());
                // Only the saved model is pushed into the grid row.
                if (saved != null)
                    _virtualNavigator.UpdateGrid(saved);
            }
        }
        private void btnExportClick(object sender, RoutedEventArgs e){
            this.Export<CashCategoryModel>(_virtualNavigator);
        }
        private void btnDeleteTopClick(object sender, RoutedEventArgs e) {
            var models = _virtualNavigator.GetSelectedRow(false).Cast<CashCategoryModel>().ToList();
            // Chiedo conferma all'utente
            if (!PopUp.ShowConfirmDelete(models.Count))
                return;
           
            if (models.Count > 0) {
                // All checked rows are deleted in one service call. On success Search reruns; on
                // failure the delete error is shown. With no rows checked, nothing is sent.
                if (_service.DeleteCashCategories(models.ToArray())) {
                    Search();
                    return;
                }
                var error = new PopUp(TypePopUp.Ko, _Labels.Labels.DeleteError, this);
                error.ShowEx();
            }
        }
        private void btnAddClick(object sender, RoutedEventArgs e) {
           // Search runs whatever the wizard returns, so a cancelled or failed add still reloads
           // the grid.
           addOrUpdate(new Wizard_CashCategory(new CashCategoryModel(),NerpLabels._Labels.Labels.CashCategory, _service, _client), NerpLabels._Labels.Labels.Edit_Img.ToBitmap());
           Search();
        }
        private void btnClearClick(object sender, RoutedEventArgs e) {
            ButtonEnable(false);
            ClearFieldFilter();
            ButtonEnable(true);
        }
        private void btnSearchClick(object sender, RoutedEventArgs e) {
            Search();
        }
        #endregion

        #region Aux
        /// <summary>
        /// Shows the wizard modally and saves the model it produced. It returns the model the
        /// service saved, or null when the dialog is not confirmed, the wizard yields no model, or
        /// the service returns null. The last two cases show the same add-or-update error.
        /// </summary>
        private CashCategoryModel addOrUpdate(AncestralStepWizard ancestralStepWizard,System.Drawing.Bitmap logo) {
            var wizard = new PageWizard(this, ancestralStepWizard, NerpLabels._Labels.Labels.CashCategory, logo, UtilityModules.CanSave, false, WindowsDictionary.Base);
            if (wizard.ShowDialog().Value) {
                CashCategoryModel model;
                if (wizard.TryGetModel(out model)) {
                    var result = _service.AddOrUpdateCashCategory(model);
                    if (result is null) {
                        var error = new PopUp(TypePopUp.Ko, _Labels.Labels.AddOrUpdateError, this);
                        error.ShowEx();
                    }                        
                    else
                        return result;
                    
                }
                else {
                    var error = new PopUp(TypePopUp.Ko, _Labels.Labels.AddOrUpdateError, this);
                    error.ShowEx();
                }
            }
            return null;
        }
        #endregion

  protected override void OnDispose()
{
    // Releases the grid first, then drops the references to the grid and the provider, so the page
    // holds neither after disposal.
    _virtualNavigator.Dispose();
    _virtualNavigator = null;
    _provider = null;
}
 protected override void OnFinalize() {

   }
    }
}
