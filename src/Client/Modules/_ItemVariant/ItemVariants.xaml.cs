/*
 * Drives a WPF search page for item variants: code and description text boxes feed a filter, and a
 * VirtualRepeater grid loads rows through an ItemVariantProvider that calls back into GetFilter
 * for the current criteria. Toolbar and row buttons search, clear, export, delete through the
 * Service wrapper, or open Wizard_ItemVariant with a new or freshly fetched model. Search and
 * Clear switch the toolbar off while they run and back on afterwards. The provider is built in the
 * constructor because CreateVirtualNavigator passes it to the repeater.
 */
using Client.ObjectProviders;
using Client.Services;
using Common;
using Common.Helper;
using Common.Helper.Extention;
using Common.Model;
using Common.Model.Filter;
using CR_ClientManagerService;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using static NerpLabels._Labels.Labels;
using Labels = NerpLabels._Labels.Labels;
using _Labels = NerpLabels._Labels;
using VisualApplicationFramework;
using SolteRel.Utility;
using Common.MessageDictionary;
using Client.Modules._ItemVariant.Wizard;
using System.Linq;
using Xceed.Wpf.Toolkit;
using Common.Service.ServiceHelper;
using System.Threading.Tasks;
using VisualApplicationFramework.Controls.CustomControl;
using VisualApplicationFramework.Controls.CustomControl.CustomDateColums;

namespace Client.Modules._ItemVariant
{

    public partial class ItemVariants : PageAncestralNavigator
    {
        #region Variables
        /// <summary>
        /// Created in CreateFastTabFilter and null before that, which is why GetFilter and
        /// ClearFieldFilter check them before reading or writing.
        /// </summary>
        TextBox _txtCode;
        TextBox _txtDescription;

        Service _service;
        ItemVariantProvider _provider;
        /// <summary>
        /// The raw client is kept because the wizard windows receive it directly, while page calls
        /// go through _service, which wraps it.
        /// </summary>
        ClientManagerService _client;

        protected VirtualRepeater<ItemVariantModel> _virtualNavigator;
        #endregion

        #region Constructor
        public ItemVariants(string namePage, ClientManagerService service) : base(Labels.ItemVariant, Labels.ItemVariant_Img.ToBitmap(), namePage, UtilityModules.CanAdd, UtilityModules.CanDelete)
        {
            InitializeComponent();          
            _client = service;
            _service = new Service(service);
            // GetFilter is passed as a delegate, so each provider fetch reads the text boxes as
            // they are then, not as they were at construction.
            _provider = new ItemVariantProvider(_service, GetFilter);
            
        }
        #endregion

        #region Overrides

        protected override void AfterLoad(object sender, EventArgs e)
        {
            base.AfterLoad(sender, e);          
        }
        protected override void CreateButton(WrapPanel wrapPanel)
        {
            _btnSearch = CiD.AddButton(wrapPanel, Labels.Search, Labels.Search_Img, ButtonDictionary.Search);
            _btnSearch.Click += btnSearchClick;
            // IsDefault makes the Enter key trigger a search.
            _btnSearch.IsDefault = true;

            _btnClear = CiD.AddButton(wrapPanel, Labels.Clear, Labels.Clear_Img, ButtonDictionary.Search);
            _btnClear.Click += btnClearClick;

            _btnAdd = CiD.AddButton(wrapPanel, Labels.Add, Labels.Add_Img, ButtonDictionary.Search);
            _btnAdd.Click += btnAddClick;

            _btnDeleteTop = CiD.AddButton(wrapPanel, Labels.Delete, Labels.Delete_Img, ButtonDictionary.Search);
            _btnDeleteTop.Click += btnDeleteTopClick;

            _btnExport = CiD.AddButton(wrapPanel, Labels.Export, Labels.Export_Img, ButtonDictionary.Search);
            _btnExport.Click += btnExportClick;

        }


        protected override void CreateFastTabFilter(WrapPanel wrapPanel)
        {

            _txtCode = CiD.AddTextBox(wrapPanel, Labels.Code, TextBoxDictionary.NonNumberOnly);
            _txtDescription = CiD.AddTextBox(wrapPanel, Labels.Description, TextBoxDictionary.NonNumberOnly);
        }

        protected override void CreateVirtualNavigator()
        {
            // The repeater gets this page's column setup and Search as callbacks along with the
            // provider.
            _virtualNavigator = new VirtualRepeater<ItemVariantModel>(_provider, InitColumnsBinding, 100, true, Search);
            DetailBlock.Children.Add(_virtualNavigator);
        }

        protected override void InitColumnsBinding(VisualApplicationFramework.Controls.CustomControl.DataGridCustom gridView)
        {
            var _localizatioMD = MessageDictonaryManager.Instance();

            // select checkbox column

            gridView.Columns.Add(new DataGridCheckBoxColumnCustom("Selected", "", new DataGridLength(30, DataGridLengthUnitType.Pixel), false, true, gridView, SelectorHandler, 0, null, null));
            // Both text columns take a star width of 1, so they split the space left after the
            // fixed-width checkbox and button columns equally.
            gridView.Columns.Add(new DataGridColumnTxt("Code", ItemListCode, new DataGridLength(1, DataGridLengthUnitType.Star), true, "", BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged));
            gridView.Columns.Add(new DataGridColumnTxt("Description", Description, new DataGridLength(1, DataGridLengthUnitType.Star), true, "", BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged));
            // The edit and delete button columns act on the repeater's CurrentItem, not on the
            // checkbox selection.
            _btnEditRow = new DataGridColumnButtonCustom(Edit_Img, new DataGridLength(50, DataGridLengthUnitType.Pixel));
            gridView.Columns.Add(_btnEditRow);
            _btnEditRow.OnClick += btnEditRow;

            _btnDeleteRow = new DataGridColumnButtonCustom(Delete_Img, new DataGridLength(50, DataGridLengthUnitType.Pixel));
            gridView.Columns.Add(_btnDeleteRow);
            _btnDeleteRow.OnClick += btnDeleteRow;



        }


        /// <summary>
        /// The provider may call this off the UI thread, so the text boxes are read inside the
        /// synchronous Dispatcher.Invoke, and both locals are set before the filter is built; for
        /// code "AB" and an empty description the result is Code = "AB", Description = null.
        /// </summary>
        protected override GenericFilter GetFilter()
        {
            string code = null;
            string description = null;

            Dispatcher.Invoke(() =>
            {
                if (_txtCode != null && !_txtCode.Text.IsNullOrEmpties())
                {
                    code = _txtCode.Text;
                }
                if (_txtDescription != null && !_txtDescription.Text.IsNullOrEmpties())
                {
                    description = _txtDescription.Text;
                }
            });

            return new ItemVariantFilter(false)
            {
                Description = description,
                Code = code
            };
        }

        protected override void Search()
        {
            try
            {
                // The toolbar is switched off during the refresh; the catch block switches it back
                // on after logging, so an error cannot leave it disabled.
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


        protected override void ButtonEnable(bool enable)
        {

            // BeginInvoke queues the change on the UI thread without waiting, so this can be
            // called from any thread; it needs CreateButton to have run, since all five buttons
            // are read without null checks.
            this.Dispatcher.BeginInvoke(
               new Action(() =>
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
            if (_txtCode != null)
            {
                _txtCode.Text = null;
            }

            if (_txtDescription != null)
            {
                _txtDescription.Text = null;
            }

            // The repeater's rows are cleared, not reloaded, so the grid stays empty until the
            // next search.
            _virtualNavigator?.Clear();
        }

        protected override object GetVirtualNavigator()
        {
            return _virtualNavigator;
        }
        #endregion

        #region Events        

        private void btnDeleteRow(object sender, RoutedEventArgs e)
        {
            // Nothing is deleted unless the user confirms, and a null CurrentItem also ends the
            // handler silently.
            if (!PopUp.ShowConfirmDelete())
                return;
            var itémVariant = _virtualNavigator.CurrentItem;
            if (itémVariant != null)
            {
                // Reading Result blocks the UI thread until the service reports whether the delete
                // succeeded.
                if (_service.DeleteItemVariants(new ItemVariantModel[] { itémVariant }).Result)
                {
                    // On success the refresh is queued back onto the dispatcher instead of running
                    // inline; on failure a DeleteError popup is shown and the grid is left as it
                    // is.
                    Task.Run(() =>
                    {
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            _virtualNavigator.Refresh();
                        }));
                    });
                }
                else
                {
                    PopUp popUp = new PopUp(TypePopUp.YellowCyan, _Labels.Labels.DeleteError, this, TextBlockDictionary.Header, LabelDictionary.PageClientReach, WindowsDictionary.PopUpWithButton);

                    popUp.ShowEx();
                }
            }
        }

        private void btnEditRow(object sender, RoutedEventArgs e)
        {
            // The model is fetched again by ID rather than taken from the grid row, and the window
            // key embeds that ID, so each variant gets its own key.
            var model = _service.GetItemVariant(_virtualNavigator.CurrentItem.ID).ItemVariantModel;
            if (model != null)
            {
                ShowWindows(typeof(Wizard.Wizard_ItemVariant), $"ItemVariant{_virtualNavigator.CurrentItem.ID}", _client, model, ItemVariant, _Labels.Labels.ItemVariant_Img.ToBitmap());
            }
        }

        private void btnExportClick(object sender, RoutedEventArgs e)
        {
            Export<ItemVariantModel>(_virtualNavigator);
        }

        private void btnDeleteTopClick(object sender, RoutedEventArgs e)
        {
            // Checked rows are collected first so the confirmation can show their count; with zero
            // rows the confirmation still appears but nothing further happens.
            List<ItemVariantModel> selectedList = _virtualNavigator.GetSelectedRow(false).Cast<ItemVariantModel>().ToList();

            if (!PopUp.ShowConfirmDelete(selectedList.Count))
                return;

            if (selectedList.Count > 0)
            {
                if (_service.DeleteItemVariants(selectedList.ToArray()).Result)
                {
                    // After a successful bulk delete the list is reloaded through Search, which
                    // also handles the button state.
                    Search();
                }
                else
                {
                    PopUp popUp = new PopUp(TypePopUp.YellowCyan, _Labels.Labels.DeleteError, this, TextBlockDictionary.Header, LabelDictionary.PageClientReach, WindowsDictionary.PopUpWithButton);

                    popUp.ShowEx();
                }
            }

        }

        private void btnAddClick(object sender, RoutedEventArgs e)
        {
            // The interpolation formats the constant 0, so every add uses the same key,
            // "Wizard_ItemVariant0", and always starts from an empty model.
            ShowWindows(typeof(Wizard.Wizard_ItemVariant), $"Wizard_ItemVariant{0}", _client, new ItemVariantModel(), ItemVariant, _Labels.Labels.ItemVariant_Img.ToBitmap());
        }

        private void btnClearClick(object sender, RoutedEventArgs e)
        {
            // Clearing is wrapped in the same disable/enable pair as Search.
            ButtonEnable(false);
            ClearFieldFilter();
            ButtonEnable(true);
        }

        private void btnSearchClick(object sender, RoutedEventArgs e)
        {
            Search();
        }
        #endregion

        protected override void OnDispose()
        {
            // The repeater is disposed and both references are dropped, so the page holds neither
            // the grid nor the provider afterwards.
            _virtualNavigator.Dispose();
            _virtualNavigator = null;
            _provider = null;
        }

        protected override void OnFinalize()
        {
        }
    }
}
