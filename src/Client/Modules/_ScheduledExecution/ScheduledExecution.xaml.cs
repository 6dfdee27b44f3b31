/*
 * Drives a page that lists scheduled executions in a virtualized grid, with a filter panel and
 * buttons to search, clear, add, delete and export. The constructor builds the service wrapper and
 * hands the provider a GetFilter callback, so the filter controls are read whenever the provider
 * asks for data. Search refreshes the grid. Add and edit both go through addOrUpdate, which shows
 * a modal wizard and saves its model through the service. Deletes call the service and then
 * refresh the grid.
 */
using Common;
using Common.Enum;
using Common.Helper;
using Common.Helper.Extention;
using Common.Model;
using Common.Model.Filter;
using Common.Service.ServiceHelper;
using Common.BindingConverter;
using Common.MessageDictionary;
using VisualApplicationFramework;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using VisualApplicationFramework.Controls;
using Controls = VisualApplicationFramework.Controls;
using SolteRel.Utility;
using CR_ClientManagerService;
using Client.ObjectProviders;
using VisualApplicationFramework.Controls.Virtualization;
using VisualApplicationFramework.Controls.CustomControl;

namespace Client.Modules._ScheduledExecution
{
    /// <summary>
    /// Logica di interazione per ScheduledExecution.xaml
    /// </summary>
    public partial class ScheduledExecution : PageAncestralNavigator
    {
        /// <summary>
        /// Filter controls created in CreateFastTabFilter, read by GetFilter and reset to null by
        /// ClearFieldFilter.
        /// </summary>
        private ComboBox _cmbExecutionType;
        private ComboBox _cmbRepeatType;
        private CheckBox _chkEnabled;
        private TextBox _txtName;
        /// <summary>
        /// The same client object is passed to the service wrapper and to every wizard opened from
        /// this page.
        /// </summary>
        private ClientManagerService _client;
        /// <summary>
        /// Created in CreateVirtualNavigator and released and set to null in OnDispose.
        /// </summary>
        private VirtualRepeater<ScheduledExecutionModel> _virtualNavigator;
        private ScheduledExecutionProvider _provider;
        private Services.Service _service;

        /// <summary>
        /// The CanAdd and CanDelete delegates passed to the base come from UtilityModules, not from
        /// this class.
        /// </summary>
        public ScheduledExecution(string namePage, ClientManagerService clientManager) : base(CynerenLabels._Labels.Labels.ScheduledExecution, CynerenLabels._Labels.Labels.ScheduledExecution_Img, namePage, 
            new CanAdd(UtilityModules.CanAdd), new CanDelete(UtilityModules.CanDelete), false)
        {
            InitializeComponent();
            _client = clientManager;
            _service = new Services.Service(_client);
            // GetFilter is passed as a delegate rather than called here, so the provider gets the
            // current filter values each time it asks, not those at construction.
            _provider = new ScheduledExecutionProvider(_service, GetFilter);
        }

        protected override void AfterLoad(object sender, EventArgs e)
        {
            base.AfterLoad(sender, e);
        }

        protected override void CreateButton(WrapPanel wrapPanel)
        {
            _btnSearch = CiD.AddButton(wrapPanel, CynerenLabels._Labels.Labels.Search, CynerenLabels._Labels.Labels.Search_Img, ButtonDictionary.BUTTON_LIGHT_X32, ImageDictionary.IMG_WHITE_X24, LabelDictionary.TEXT_GREEN_BLACK_X14);
            _btnSearch.Click += btnSearchClick;
            // IsDefault makes pressing Enter on the page activate Search.
            _btnSearch.IsDefault = true;

            _btnClear = CiD.AddButton(wrapPanel, CynerenLabels._Labels.Labels.Clear, CynerenLabels._Labels.Labels.Clear_Img, ButtonDictionary.BUTTON_LIGHT_X32, ImageDictionary.IMG_WHITE_X24, LabelDictionary.TEXT_GREEN_BLACK_X14);
            _btnClear.Click += btnClearClick;

            _btnAdd = CiD.AddButton(wrapPanel, CynerenLabels._Labels.Labels.Add, CynerenLabels._Labels.Labels.Add_Img, ButtonDictionary.BUTTON_LIGHT_X32, ImageDictionary.IMG_WHITE_X24, LabelDictionary.TEXT_GREEN_BLACK_X14);
            _btnAdd.Click += btnAddClick;

            _btnDeleteTop = CiD.AddButton(wrapPanel, CynerenLabels._Labels.Labels.Delete, CynerenLabels._Labels.Labels.Delete_Img, ButtonDictionary.BUTTON_LIGHT_X32, ImageDictionary.IMG_WHITE_X24, LabelDictionary.TEXT_GREEN_BLACK_X14);
            _btnDeleteTop.Click += btnDeleteTopClick;

            _btnExport = CiD.AddButton(wrapPanel, CynerenLabels._Labels.Labels.Export, CynerenLabels._Labels.Labels.Export_Img, ButtonDictionary.BUTTON_LIGHT_X32, ImageDictionary.IMG_WHITE_X24, LabelDictionary.TEXT_GREEN_BLACK_X14);
            _btnExport.Click += btnExportClick;
        }

        protected override void CreateFastTabFilter(WrapPanel wrapPanel)
        {
            _txtName = CiD.AddTextBox(wrapPanel, CynerenLabels._Labels.Labels.Name, TextBoxDictionary.TextBox36Search, LabelDictionary.TEXT_GREEN_BLACK_X13);
            _chkEnabled = CiD.AddCheckBox(wrapPanel, CynerenLabels._Labels.Labels.Enabled, LabelDictionary.TEXT_GREEN_BLACK_X15, CheckBoxDictionary.CheckBoxMessage, true, false, false);
            // With three states the checkbox starts indeterminate (null), and GetFilter passes
            // that null straight into Enabled.
            _chkEnabled.IsThreeState = true;
            _chkEnabled.IsChecked = null;

            _cmbExecutionType = CiD.AddComboBox(wrapPanel, CynerenLabels._Labels.Labels.ExecutionType, LabelDictionary.TEXT_GREEN_BLACK_X13, ComboboxDictionary.ComboBox36Standard);
            // The combo items come from the enum, and GetFilter converts the selected value back
            // with ToIntOrNull and ToEnumOrNull.
            CiD.AddSourceEnum(_cmbExecutionType, typeof(ExecutionType));
            _cmbRepeatType = CiD.AddComboBox(wrapPanel, CynerenLabels._Labels.Labels.RepeatType, LabelDictionary.TEXT_GREEN_BLACK_X13, ComboboxDictionary.ComboBox36Standard);
            CiD.AddSourceEnum(_cmbRepeatType, typeof(RepeatType));
        }

        protected override void CreateVirtualNavigator()
        {
            // Search is handed to the repeater as a callback, and InitColumnsBinding supplies its
            // columns.
            _virtualNavigator = new VirtualRepeater<ScheduledExecutionModel>(_provider, InitColumnsBinding, 100, true, Search);

            DetailBlock.Children.Add(_virtualNavigator);
        }

        protected override void InitColumnsBinding(DataGridCustom gridView)
        {
            MessageDictonaryManager messageDictonaryManager = MessageDictonaryManager.Instance();

            // Checkbox column bound to the row's Selected property, wired to SelectorHandler for
            // row selection.
            gridView.Columns.Add(new Controls.CustomControl.CustomDateColums.DataGridCheckBoxColumnCustom("Selected", "", new System.Windows.Controls.DataGridLength(30, DataGridLengthUnitType.Pixel), false, true, gridView, SelectorHandler, 0, null));

            gridView.Columns.Add(new Controls.CustomControl.CustomDateColums.DataGridColumnTxt("Name", CynerenLabels._Labels.Labels.Operation, new DataGridLength(1, DataGridLengthUnitType.Star), true));

            // BindConvEnumToText shows the enum value as text instead of its raw value.
            gridView.Columns.Add(new Controls.CustomControl.CustomDateColums.DataGridColumnTxt("ExecutionType", CynerenLabels._Labels.Labels.ExecutionType, new DataGridLength(1, DataGridLengthUnitType.Star), true, "", System.Windows.Data.BindingMode.TwoWay, System.Windows.Data.UpdateSourceTrigger.PropertyChanged, 0, new BindConvEnumToText(typeof(ExecutionType))));

            gridView.Columns.Add(new Controls.CustomControl.CustomDateColums.DataGridColumnTxt("RepeatType", CynerenLabels._Labels.Labels.RepeatType, new DataGridLength(1, DataGridLengthUnitType.Star), true, "", System.Windows.Data.BindingMode.TwoWay, System.Windows.Data.UpdateSourceTrigger.PropertyChanged, 0, new BindConvEnumToText(typeof(RepeatType))));

            gridView.Columns.Add(new Controls.CustomControl.CustomDateColums.DataGridCheckBoxColumnCustom("Active", CynerenLabels._Labels.Labels.Active, new System.Windows.Controls.DataGridLength(1, DataGridLengthUnitType.Star), true, false, gridView));

            gridView.Columns.Add(new Controls.CustomControl.CustomDateColums.DataGridColumnTxt("LastExecution", CynerenLabels._Labels.Labels.LastExecution, new DataGridLength(1, DataGridLengthUnitType.Star), true));

            gridView.Columns.Add(new Controls.CustomControl.CustomDateColums.DataGridColumnTxt("ExecutionResult", CynerenLabels._Labels.Labels.ExecutionResult, new DataGridLength(1, DataGridLengthUnitType.Star), true));
            
            // The edit and delete row buttons act on the repeater's CurrentItem, not on the
            // checked rows.
            _btnEditRow = new Controls.CustomControl.CustomDateColums.DataGridColumnButtonCustom(CynerenLabels._Labels.Labels.Edit_Img, new DataGridLength(50, DataGridLengthUnitType.Pixel), ButtonDictionary.BUTTON_LIGHT_X24);
            gridView.Columns.Add(_btnEditRow);
            _btnEditRow.OnClick += btnEditRow;

            _btnDeleteRow = new Controls.CustomControl.CustomDateColums.DataGridColumnButtonCustom(CynerenLabels._Labels.Labels.Delete_Img, new DataGridLength(50, DataGridLengthUnitType.Pixel), ButtonDictionary.BUTTON_LIGHT_X24);
            gridView.Columns.Add(_btnDeleteRow);
            _btnDeleteRow.OnClick += btnDeleteRow;
        }

        /// <summary>
        /// Errors are logged and swallowed. The buttons are enabled again whether or not Refresh
        /// throws.
        /// </summary>
        protected override void Search()
        {
            try
            {
                ButtonEnable(false);

                _virtualNavigator.Refresh();
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
            finally
            {
                ButtonEnable(true);
            }
        }

        protected override void ButtonEnable(bool enable)
        {
            // BeginInvoke queues the change on the UI thread and returns at once, so this can be
            // called from any thread. Queued actions run in the order they were posted, so a
            // disable followed by an enable leaves the buttons enabled.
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
            // Every field is set back to null, the same state GetFilter treats as no selection.
            _txtName.Text = null;
            _cmbExecutionType.SelectedValue = null;
            _cmbRepeatType.SelectedValue = null;
            _chkEnabled.IsChecked = null;

            // The null-conditional call covers a repeater that has not been created yet or was set
            // to null in OnDispose.
            _virtualNavigator?.Clear();
        }

        protected override GenericFilter GetFilter()
        {
            ScheduledExecutionFilter scheduledExecutionFilter = null;
            // Invoke runs synchronously on the UI thread, so the controls are read there even when
            // the provider calls from another thread. The local is assigned before the return
            // below.
            this.Dispatcher.Invoke(new Action(() =>
            {
                scheduledExecutionFilter = new ScheduledExecutionFilter()
                {
                    Name = _txtName.Text,
                    ExecutionType = _cmbExecutionType.SelectedValue.ToIntOrNull().ToEnumOrNull<Common.Enum.ExecutionType>(),
                    RepeatType = _cmbRepeatType.SelectedValue.ToIntOrNull().ToEnumOrNull<Common.Enum.RepeatType>(),
                    Enabled = _chkEnabled.IsChecked
                };
            }));

            return scheduledExecutionFilter;
        }

        /// <summary>
        /// Gives the base class the repeater as a plain object.
        /// </summary>
        protected override object GetVirtualNavigator()
        {
            return _virtualNavigator;
        }

        private void btnDeleteRow(object sender, RoutedEventArgs e)
        {
            // When the user cancels the confirmation, the method returns before any row is read.
            if (!PopUp.ShowConfirmDelete())
            {
                return;
            }

            ScheduledExecutionModel group = _virtualNavigator.CurrentItem;
            if (group != null)
            {
                // Result blocks until the delete completes. A true result refreshes the grid and a
                // false one shows the delete error.
                if (_service.DeleteScheduledExecutions(new ScheduledExecutionModel[] { group }).Result)
                {
                    // The refresh runs on a worker thread instead of the UI thread.
                    Task.Run(() =>
                    {
                        _virtualNavigator.Refresh();
                    });
                }
                else
                {
                    new PopUp(TypePopUp.Exp, CynerenLabels._Labels.Labels.DeleteError, this).ShowEx();
                }
            }
        }

        private void btnEditRow(object sender, RoutedEventArgs e)
        {
            // The record is reloaded from the service by ID instead of editing the grid's row
            // object. When the service returns null, ?.Model yields null and nothing else happens.
            ScheduledExecutionModel vatModel = _service.GetScheduledExecution(_virtualNavigator.CurrentItem.ID)?.Model;
            if (vatModel != null)
            {
                // addOrUpdate returns the saved model, or null on cancel or failure.
                ScheduledExecutionModel savedModel = this.addOrUpdate(new Wizard.Wizard_ScheduledExecution(_client, _service, vatModel, CynerenLabels._Labels.Labels.WizardScheduledExecution), 
                    CynerenLabels._Labels.Labels.Edit_Img.ToBitmap());
                
                // The grid is updated only with the model saved by the service, if any.
                if (savedModel != null)
                {
                    // Only the edited row is updated, where adding re-runs a full Search.
                    _virtualNavigator.UpdateGrid(savedModel);
                }
            }
        }

        private void btnExportClick(object sender, RoutedEventArgs e)
        {
            Export<ScheduledExecutionModel>(_virtualNavigator);
        }

        private void btnDeleteTopClick(object sender, RoutedEventArgs e)
        {
            // The rows are collected before the confirmation so that their count can be shown in
            // it.
            List<ScheduledExecutionModel> selecteds = _virtualNavigator.GetSelectedRow(false).Cast<ScheduledExecutionModel>().ToList();

            // The prompt appears even with no rows selected. For example, with 0 rows, confirming
            // skips the Count check below and makes no service call.
            if (!PopUp.ShowConfirmDelete(selecteds.Count))
            {
                return;
            }

            if (selecteds.Count > 0)
            {
                // On success a full Search reloads the grid with the current filter.
                if (_service.DeleteScheduledExecutions(selecteds.ToArray()).Result)
                {
                    Search();
                }
                else
                {
                    new PopUp(TypePopUp.Exp, CynerenLabels._Labels.Labels.DeleteError, this).ShowEx();
                }
            }
        }

        private void btnAddClick(object sender, RoutedEventArgs e)
        {
            // The wizard starts from an empty model. The return value is ignored because the
            // Search below reloads the grid whether the dialog was saved or cancelled.
            this.addOrUpdate(new Wizard.Wizard_ScheduledExecution(_client, _service, new ScheduledExecutionModel(), CynerenLabels._Labels.Labels.WizardScheduledExecution),
                CynerenLabels._Labels.Labels.Edit_Img.ToBitmap());
            
            Search();
        }

        private void btnClearClick(object sender, RoutedEventArgs e)
        {
            // Clearing resets the filters and empties the grid but starts no new search.
            ButtonEnable(false);

            ClearFieldFilter();

            ButtonEnable(true);
        }

        private void btnSearchClick(object sender, RoutedEventArgs e)
        {
            Search();
        }

        private ScheduledExecutionModel addOrUpdate(AncestralStepWizard ancestralStepWizard, System.Drawing.Bitmap logo)
        {
            // The wizard is shown modally with this page as owner, and the CanSave delegate is
            // passed in.
            PageWizard pageWizard = new PageWizard(this, ancestralStepWizard, CynerenLabels._Labels.Labels.Vats, logo, new CanSave(UtilityModules.CanSave));

            // Only a true dialog result goes on to save. Any other result falls through to return
            // null with no popup.
            if (pageWizard.ShowDialog().Value == true)
            {
                // When the wizard yields no model, the error popup is shown and null is returned.
                if (pageWizard.TryGetModel(out ScheduledExecutionModel vatModelModify))
                {
                    // The service returns the stored model, or null on failure, which shows the
                    // error popup and returns null.
                    vatModelModify = _service.AddOrUpdateScheduledExecution(vatModelModify);

                    if (vatModelModify == null)
                    {
                        new PopUp(TypePopUp.Exp, CynerenLabels._Labels.Labels.AddOrUpdateError, this).ShowEx();
                    }
                    else
                    {
                        return vatModelModify;
                    }
                }
                else
                {
                    new PopUp(TypePopUp.Exp, CynerenLabels._Labels.Labels.AddOrUpdateError, this).ShowEx();
                }
            }

            return null;
        }

        protected override void OnDispose()
        {
            // The repeater is disposed before its reference is cleared, and ClearFieldFilter's
            // null check copes with the cleared field.
            _virtualNavigator.Dispose();
            _virtualNavigator = null;
            _provider = null;
        }

        protected override void OnFinalize()
        {
        }
    }
}
