/*
 * Runs a page that lists numeration records (type, name, prefix, suffix, start, step, current
 * value and flags), filters them, and adds, edits, deletes or exports them. The constructor builds
 * one Services.Service and a NumerationsProvider that is handed GetFilter as a delegate, so every
 * fetch by the grid reads the filter controls as they are at that moment. The overridden hooks
 * build the buttons, the filter panel and the virtual grid; Search then disables the buttons,
 * refreshes the grid through the provider and re-enables them. Add and edit go through
 * addOrUpdate, which shows a modal wizard and saves its model through the shared service.
 */
using Client.ObjectProviders;
using Client.Services;
using Common.Enum;
using Common.Helper;
using Common.Helper.Extention;
using Common.MessageDictionary;
using Common.Model;
using Common.Model.Filter;
using Common.Service;
using Common.Service.ServiceModel.Numerations.Response;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using VisualApplicationFramework;
using VisualApplicationFramework.Controls.CustomControl;
using VisualApplicationFramework.Controls.CustomControl.CustomDateColums;
using CustomDateColums = VisualApplicationFramework.Controls.CustomControl.CustomDateColums;
using static NerpLabels._Labels.Labels;

namespace Client.Modules._ItemPrefix
{
    /// <summary>
    /// Interaction logic for ItemPrefix.xaml
    /// </summary>
    public partial class ItemPrefix : VisualApplicationFramework.PageAncestralNavigator
    {
        /// <summary>
        /// The filter controls stay null until CreateFastTabFilter runs, and GetFilter dereferences
        /// _chkCashOperation, _chkClosed and _txtName without a null check, so it must not be
        /// called before then.
        /// </summary>
        private TextBox _txtPrefix;
        private TextBox _txtSuffix;
        private TextBox _txtName;
        private CheckBox _chkClosed;
        private CheckBox _chkCashOperation;
        private ComboBox _cmbType;
        /// <summary>
        /// One service instance is shared by the provider, the delete handlers, the edit lookup and
        /// every wizard.
        /// </summary>
        private Services.Service _service;
        /// <summary>
        /// Created in CreateVirtualNavigator and set to null in OnDispose, after which
        /// GetVirtualNavigator returns null.
        /// </summary>
        private VisualApplicationFramework.Controls.CustomControl.VirtualRepeater<NumerationsModel> _virtualNavigator;
        private NumerationsProvider _provider;
        private CR_ClientManagerService.ClientManagerService _client;

        public ItemPrefix(string namePage, CR_ClientManagerService.ClientManagerService clientManager) : base(
            NerpLabels._Labels.Labels.Numerations, NerpLabels._Labels.Labels.ItemPrefix_Img, namePage,
            SolteRel.Utility.UtilityModules.CanAdd, SolteRel.Utility.UtilityModules.CanDelete, false)
        {
            InitializeComponent();
            _client = clientManager;
            _service = new Services.Service(clientManager);
            // GetFilter is passed as a method group rather than as a filter object, so the
            // provider sees filter edits made after construction.
            _provider = new NumerationsProvider(_service, GetFilter);
        }

        protected override void AfterLoad(object sender, EventArgs e)
        {
            base.AfterLoad(sender, e);
        }

        protected override void CreateButton(WrapPanel wrapPanel)
        {
            _btnSearch = VisualApplicationFramework.CiD.AddButton(wrapPanel, NerpLabels._Labels.Labels.Search,
                NerpLabels._Labels.Labels.Search_Img);

            _btnSearch.Click += btnSearchClick;
            // With IsDefault set, pressing Enter on the page runs btnSearchClick.
            _btnSearch.IsDefault = true;

            _btnClear = VisualApplicationFramework.CiD.AddButton(wrapPanel, NerpLabels._Labels.Labels.Clear,
                NerpLabels._Labels.Labels.Clear_Img);
            _btnClear.Click += btnClearClick;

            _btnAdd = VisualApplicationFramework.CiD.AddButton(wrapPanel, NerpLabels._Labels.Labels.Add,
                NerpLabels._Labels.Labels.Add_Img);
            _btnAdd.Click += btnAddClick;

            _btnDeleteTop = VisualApplicationFramework.CiD.AddButton(wrapPanel, NerpLabels._Labels.Labels.Delete,
                NerpLabels._Labels.Labels.Delete_Img);
            _btnDeleteTop.Click += btnDeleteTopClick;

            _btnExport = VisualApplicationFramework.CiD.AddButton(wrapPanel, NerpLabels._Labels.Labels.Export,
                NerpLabels._Labels.Labels.Export_Img);
            _btnExport.Click += btnExportClick;
        }

        protected override void CreateFastTabFilter(WrapPanel wrapPanel)
        {
            _cmbType = VisualApplicationFramework.CiD.AddComboBox(wrapPanel, ItemTypeNumeration, labelDictionary: LabelDictionary.Width140);
            // The items come from the NumerationType enum; GetFilter turns the selected value back
            // into that enum.
            CiD.AddSourceEnum(_cmbType, typeof(NumerationType));
            _txtPrefix = VisualApplicationFramework.CiD.AddTextBox(wrapPanel, Prefix, labelDictionary: LabelDictionary.Width140);
            _txtSuffix = VisualApplicationFramework.CiD.AddTextBox(wrapPanel, Suffix, labelDictionary: LabelDictionary.Width140);
            _txtName = VisualApplicationFramework.CiD.AddTextBox(wrapPanel, NerpLabels._Labels.Labels.Name, labelDictionary: LabelDictionary.Width140);
            _chkCashOperation = VisualApplicationFramework.CiD.AddCheckBox(wrapPanel, CashOperation,
                labelDictionary: LabelDictionary.Width140, hasThreeState: true);
            // Three states let null mean no cash-operation filter, while Closed starts at false
            // instead. A fresh form therefore filters with CashOperation null and Closed false,
            // and ClearFieldFilter restores these same defaults.
            _chkCashOperation.IsThreeState = true;
            _chkCashOperation.IsChecked = null;
            _chkClosed = VisualApplicationFramework.CiD.AddCheckBox(wrapPanel, NerpLabels._Labels.Labels.Closed, labelDictionary: LabelDictionary.Width140, hasThreeState: true);
            _chkClosed.IsThreeState = true;
            _chkClosed.IsChecked = false;
        }

        protected override void CreateVirtualNavigator()
        {
            // Search is handed to the repeater as its starting method, and multiSelect enables the
            // row check boxes that btnDeleteTopClick reads through GetSelectedRow.
            _virtualNavigator = new VisualApplicationFramework.Controls.CustomControl.VirtualRepeater<NumerationsModel>(_provider, InitColumnsBinding,
                100, multiSelect: true, new VisualApplicationFramework.Controls.CustomControl.VirtualRepeater<NumerationsModel>.StartingMethods(Search));
            DetailBlock.Children.Add(_virtualNavigator);
        }

        protected override void InitColumnsBinding(DataGridCustom gridView)
        {
            MessageDictonaryManager.Instance();

            // The first column is the row-selection check box bound to Selected and wired to
            // SelectorHandler.
            gridView.Columns.Add(new DataGridCheckBoxColumnCustom("Selected", "", new DataGridLength(30, DataGridLengthUnitType.Pixel), false, true,
                gridView, SelectorHandler));

                // Binds to _NumerationTypeLocal rather than to the enum property itself.
                gridView.Columns.Add(new CustomDateColums.DataGridColumnTxt("_NumerationTypeLocal",
                    NerpLabels._Labels.Labels.NumerationType, new DataGridLength(1.0, DataGridLengthUnitType.Star)));

           gridView.Columns.Add(new CustomDateColums.DataGridColumnTxt("Name",
                NerpLabels._Labels.Labels.Name, new DataGridLength(1.0, DataGridLengthUnitType.Star)));
            gridView.Columns.Add(new CustomDateColums.DataGridColumnTxt("Prefix",
                NerpLabels._Labels.Labels.Prefix, new DataGridLength(1.0, DataGridLengthUnitType.Star)));
            gridView.Columns.Add(new CustomDateColums.DataGridColumnTxt("Suffix",
                NerpLabels._Labels.Labels.Suffix, new DataGridLength(1.0, DataGridLengthUnitType.Star)));
            gridView.Columns.Add(new CustomDateColums.DataGridColumnTxt("Start",
                NerpLabels._Labels.Labels.Start, new DataGridLength(1.0, DataGridLengthUnitType.Star)));
            gridView.Columns.Add(new CustomDateColums.DataGridColumnTxt("Step",
                NerpLabels._Labels.Labels.Step, new DataGridLength(1.0, DataGridLengthUnitType.Star)));
            gridView.Columns.Add(new CustomDateColums.DataGridColumnTxt("CurrValue",
                NerpLabels._Labels.Labels.Current, new DataGridLength(1.0, DataGridLengthUnitType.Star)));

            gridView.Columns.Add(new CustomDateColums.DataGridCheckBoxColumnCustom("SetDefault"
                , NerpLabels._Labels.Labels.SetDefault, new DataGridLength(1.0, DataGridLengthUnitType.Star)
                , true, false, gridView));

            gridView.Columns.Add(new CustomDateColums.DataGridCheckBoxColumnCustom("CashOperation"
                , NerpLabels._Labels.Labels.CashOperation, new DataGridLength(1.0, DataGridLengthUnitType.Star)
                , true, false, gridView));

            gridView.Columns.Add(new CustomDateColums.DataGridCheckBoxColumnCustom("Closed"
                , NerpLabels._Labels.Labels.Closed, new DataGridLength(1.0, DataGridLengthUnitType.Star)
                , true, false, gridView));

            // Both row buttons act on the grid's CurrentItem, not on the checked rows.
            _btnEditRow = new DataGridColumnButtonCustom(
                NerpLabels._Labels.Labels.Edit_Img,
                new DataGridLength(50, DataGridLengthUnitType.Pixel),
                buttonDictionary: ButtonDictionary.ImageW16H16);
            gridView.Columns.Add(_btnEditRow);
            _btnEditRow.OnClick += btnEditRow;

            _btnDeleteRow = new DataGridColumnButtonCustom(
                NerpLabels._Labels.Labels.Delete_Img,
                new DataGridLength(50, DataGridLengthUnitType.Pixel),
                buttonDictionary: ButtonDictionary.ImageW16H16);
            gridView.Columns.Add(_btnDeleteRow);
            _btnDeleteRow.OnClick += btnDeleteRow;

        }

        protected override Common.Model.Filter.GenericFilter GetFilter()
        {
            // The combo value goes to int or null and then to the enum or null, so an empty combo
            // sends NumerationType null. After ClearFieldFilter the filter is NumerationType null,
            // Prefix, Suffix and Name null, CashOperation null and Closed false.
            return new NumerationsFilter()
            {
                NumerationType = EnumsExtend.ToIntOrNull(_cmbType.SelectedValue).ToEnumOrNull<NumerationType>(),
                Prefix = _txtPrefix?.Text,
                Suffix = _txtSuffix?.Text,
                CashOperation = _chkCashOperation.IsChecked,
                Closed = _chkClosed.IsChecked,
                Name = _txtName.Text
            };

        }

        protected override void Search()
        {
            try
            {
                // Buttons are disabled before Refresh and re-enabled in the finally block, so a
                // failing refresh still leaves them usable.
                ButtonEnable(false);
                _virtualNavigator.Refresh();
            }
            catch (Exception ex)
            {
                // Exceptions from Refresh are only logged. The buttons are re-enabled in the
                // finally block.
                Logger.Error(ex);
            }
            finally
            {
                ButtonEnable(true);
            }
        }

        protected override void ButtonEnable(bool enable)
        {
            // BeginInvoke queues the change on the UI dispatcher instead of applying it at once.
            // The disable and enable that Search queues therefore run later, in the order they
            // were queued.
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
            // The defaults match those set in CreateFastTabFilter. The null-conditional on the
            // navigator lets this run before the grid exists.
            _cmbType.SelectedValue = null;
            _txtPrefix.Text = null;
            _txtName.Text = null;
            _txtSuffix.Text = null;
            _chkClosed.IsChecked = false;
            _chkCashOperation.IsChecked = null;
            _virtualNavigator?.Clear();
        }

        protected override object GetVirtualNavigator()
        {
            return _virtualNavigator;
        }

        private void btnDeleteRow(object sender, RoutedEventArgs e)
        {
            // The user confirms first, and only then is the current row checked for null. Reading
            // .Result blocks the UI thread until the delete call finishes.
            if (!PopUp.ShowConfirmDelete()) return;
            var viewModel = _virtualNavigator.CurrentItem;
            if (viewModel is null)
                return;

            if (_service.DeleteItemPrefix(new []{ viewModel}).Result)
            {
                // Only the grid refresh runs on the thread pool, not Search, so the page buttons
                // are not toggled here.
                Task.Run(() =>
                {
                    _virtualNavigator.Refresh();
                });
            }
            else
            {
               new PopUp(TypePopUp.tpError, NerpLabels._Labels.Labels.DeleteError, this).ShowEx();
            }
        }
        private void btnEditRow(object sender, RoutedEventArgs e)
        {
            // The record is fetched again by ID, so the wizard edits the stored copy and not the
            // grid row. A null response or an empty list leaves viewModel null, and nothing
            // happens.
            NumerationsModel viewModel = _service.GetItemPrefix(new NumerationsFilter() { ID = _virtualNavigator.CurrentItem.ID })?.NumerationsModels.FirstOrDefault();
            
            if (viewModel != null)
            {
                var saved = addOrUpdate(new Wizard_ItemPrefix(viewModel, NerpLabels._Labels.Labels.AddItemPrefix,
                    _service)
                    , NerpLabels._Labels.Labels.Edit_Img.ToBitmap());
                // The grid row is updated with the saved model that addOrUpdate returns; nothing
                // changes when the wizard was cancelled or the save failed.
                if (saved != null)
                    _virtualNavigator.UpdateGrid(saved);
            }
        }

        private void btnExportClick(object sender, RoutedEventArgs e)
        {
            Export<NumerationsModel>(_virtualNavigator);
        }

        private void btnDeleteTopClick(object sender, RoutedEventArgs e)
        {
            // GetSelectedRow returns the checked rows, and the confirmation shows their count.
            // Nothing is deleted when the list is empty.
            List<NumerationsModel> viewModel =
                _virtualNavigator.GetSelectedRow(false)
                    .Cast<NumerationsModel>()
                    .ToList();
            if (!PopUp.ShowConfirmDelete(viewModel.Count)) return;

            if (viewModel.Count > 0)
            {
                if (_service.DeleteItemPrefix(viewModel.ToArray()).Result)
                {
                    // After a successful multi-row delete, a full Search runs again with the
                    // current filter.
                    Search();
                }
                else
                {
                    new PopUp(TypePopUp.tpError, NerpLabels._Labels.Labels.DeleteError, this).ShowEx();
                }
            }
        }


        private void btnAddClick(object sender, RoutedEventArgs e)
        {
            // The model that addOrUpdate returns is ignored here. Search runs whether the wizard
            // saved, failed or was cancelled.
            addOrUpdate(new Wizard_ItemPrefix(new NumerationsModel(), NerpLabels._Labels.Labels.AddItemPrefix, _service)
                , NerpLabels._Labels.Labels.Edit_Img.ToBitmap());
            Search();
        }
        
        private void btnClearClick(object sender, RoutedEventArgs e)
        {
            // The buttons are disabled around the reset, and the reset empties the grid through
            // ClearFieldFilter.
            ButtonEnable(false);
            ClearFieldFilter();
            ButtonEnable(true);
        }

        private void btnSearchClick(object sender, RoutedEventArgs e)
        {
            Search();
        }
        private NumerationsModel addOrUpdate(VisualApplicationFramework.AncestralStepWizard ancestralStepWizard,
            Bitmap logo)
        {
            // The wizard is modal, and ShowDialog returns a nullable bool whose Value decides
            // whether to save. The method returns null on cancel, when no model can be taken from
            // the wizard, or when the save fails. It shows an error popup in the last two cases.
            PageWizard pageWizard = new PageWizard(this, ancestralStepWizard,
                NerpLabels._Labels.Labels.ItemPrefix, logo, SolteRel.Utility.UtilityModules.CanSave, false);

            if (pageWizard.ShowDialog().Value)
            {
                if (pageWizard.TryGetModel<NumerationsModel>(out var model))
                {
                    AddOrUpdateNumerationResponse persons = _service.AddOrUpdateItemPrefix(model);

                    // The comparison with true treats both a null response and a false Result as a
                    // failure.
                    if (persons?.Result != true)
                    {
                        new PopUp(TypePopUp.tpError, NerpLabels._Labels.Labels.AddOrUpdateError, this)
                            .ShowEx();
                    }

                    else
                    {
                        // The saved model from the response is returned, so callers such as
                        // btnEditRow can update the grid with the values the service stored.
                        return persons.NumerationsModel;
                    }
                }
                else
                {
                    new PopUp(TypePopUp.tpError, NerpLabels._Labels.Labels.AddOrUpdateError, this)
                        .ShowEx();
                }
            }

            return null;
        }

        protected override void OnDispose()
        {
            // The navigator is disposed, and both references are dropped so the grid and provider
            // are not held after the page is closed.
            _virtualNavigator.Dispose();
            _virtualNavigator = null;
            _provider = null;
        }

        protected override void OnFinalize()
        {
        }
    }
}
