/*
 * Lists ticket types in a virtual repeater, filters them by code, and adds, edits or deletes them
 * through the shared Service, using a wizard dialog for add and edit. The constructor creates the
 * Service and a provider, and CreateVirtualNavigator later wraps that provider in the repeater.
 * The provider calls back into GetFilter for the current code text. After a change, the grid is
 * refreshed, searched again, or patched in place with the saved model. Button state and filter
 * reads go through the Dispatcher, so Search and GetFilter can be called from a thread other than
 * the UI thread.
 */
using Common;
using Common.Enum;
using Common.Helper.Extention;
using Common.MessageDictionary;
using Common.Model;
using Common.Model.Filter;
using Client.ObjectProviders;
using Client.Modules.TicketsTypes.Wizard;
using Client.Services;
using SolteRel.Utility;
using NerpLabels._Labels;
using System;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using VisualApplicationFramework;
using VisualApplicationFramework.Controls.CustomControl;
using VisualApplicationFramework.Controls.CustomControl.CustomDateColums;
using VisualApplicationFramework.Controls.Virtualization;
using CR_ClientManagerService;

namespace Client.Modules.TicketsTypes
{
    public partial class TicketsTypeConfig : PageAncestralNavigator
    {
        private TextBox _txtCode;

        private ClientManagerService _client;
        private VirtualRepeater<TicketsTypeModel> _virtualNavigator;
        private TicketsTypeProvider _provider;
        private Service _service;

        public TicketsTypeConfig(string namePage, ClientManagerService clientManager) : base(Labels.TicketsTypes, Labels.TicketsType_Img, namePage, UtilityModules.CanAdd, UtilityModules.CanDelete, false)
        {
            InitializeComponent();

            this._client = clientManager;
            this._service = new Service(_client);

            // The provider gets a delegate rather than a filter object, so each fetch reads the
            // code box as it is at that moment.
            this._provider = new TicketsTypeProvider(_service, this.GetFilter);
        }

        protected override void AfterLoad(object sender, EventArgs e)
        {
            base.AfterLoad(sender, e);

            // The server-slave button gets the service calls and the repeater's GetSelectedIds as
            // delegates, so the checked rows are read when the button acts; the repeater must
            // already exist when AfterLoad runs.
            DrawingBtnAssingServerSlave(Common.Enum.EntityType.TicketsType, _service.GetServerSlaves, _service.AssignServerSlave, _virtualNavigator.GetSelectedIds);
        }

        protected override void CreateButton(WrapPanel wrapPanel)
        {
            _btnSearch = CiD.AddButton(wrapPanel, Labels.Search, Labels.Search_Img);
            _btnSearch.Click += new RoutedEventHandler(btnSearchClick);
            _btnSearch.IsDefault = true;// Enter=Search

            _btnClear = CiD.AddButton(wrapPanel, Labels.Clear, Labels.Clear_Img);
            _btnClear.Click += new RoutedEventHandler(btnClearClick);

            _btnAdd = CiD.AddButton(wrapPanel, Labels.Add, Labels.Add_Img);
            _btnAdd.Click += new RoutedEventHandler(btnAddClick);

            _btnDeleteTop = CiD.AddButton(wrapPanel, Labels.Delete, Labels.Delete_Img);
            _btnDeleteTop.Click += new RoutedEventHandler(btnDeleteTopClick);

            _btnExport = CiD.AddButton(wrapPanel, Labels.Export, Labels.Export_Img);
            _btnExport.Click += new RoutedEventHandler(btnExportClick);
        }

        protected override void CreateFastTabFilter(WrapPanel wrapPanel)
        {
            _txtCode = CiD.AddTextBox(wrapPanel, Labels.Code);
        }

        protected override void CreateVirtualNavigator()
        {
            //Creo il virtual navigator
            _virtualNavigator = new VirtualRepeater<TicketsTypeModel>(_provider, new VirtualRepeater<TicketsTypeModel>.InitColumnsBinding(this.InitColumnsBinding), 100, true, new VirtualRepeater<TicketsTypeModel>.StartingMethods(this.Search));

            // The repeater calls InitColumnsBinding to build its grid and uses Search as its
            // starting method; it only shows on the page once it is added to DetailBlock.
            DetailBlock.Children.Add(_virtualNavigator);
        }

        protected override void InitColumnsBinding(DataGridCustom gridView)
        {
            MessageDictonaryManager instance = MessageDictonaryManager.Instance();

            //Visualizzo la possibilita di selezionare le righe
            gridView.Columns.Add(new DataGridCheckBoxColumnCustom("Selected", "", new System.Windows.Controls.DataGridLength(30, System.Windows.Controls.DataGridLengthUnitType.Pixel), false, true, gridView, SelectorHandler));

            #region Colonne Binding
            // The first argument of each text column names the TicketsTypeModel property it binds
            // to, and it must match the property names the wizard writes.
            gridView.Columns.Add(new DataGridColumnTxt("Code", Labels.Code, new DataGridLength(1, System.Windows.Controls.DataGridLengthUnitType.Star)));

            gridView.Columns.Add(new DataGridColumnTxt("Description", Labels.Description, new DataGridLength(1, System.Windows.Controls.DataGridLengthUnitType.Star)));

            gridView.Columns.Add(new DataGridColumnTxt("ValueForTicket", Labels.Value, new DataGridLength(1, System.Windows.Controls.DataGridLengthUnitType.Star)));
            #endregion
            #region Bottone Modifica_CANCELLA

            // Automatic CommandColumn didn't works with virtual repeater!

            _btnEditRow = new DataGridColumnButtonCustom(Labels.Edit_Img, new DataGridLength(50, DataGridLengthUnitType.Pixel), ButtonDictionary.btnCommand);
            // The row edit and delete buttons act on the repeater's CurrentItem, not on the
            // checkbox selection that the top Delete button uses.
            gridView.Columns.Add(_btnEditRow);
            _btnEditRow.OnClick += new DataGridColumnButtonCustom.OnClickEvent(btnEditRow);

            _btnDeleteRow = new DataGridColumnButtonCustom(Labels.Delete_Img, new DataGridLength(50, DataGridLengthUnitType.Pixel), ButtonDictionary.btnCommand);
            gridView.Columns.Add(_btnDeleteRow);
            _btnDeleteRow.OnClick += new DataGridColumnButtonCustom.OnClickEvent(btnDeleteRow);

            #endregion
        }

        protected override GenericFilter GetFilter()
        {
            string vatCode = null;
            // Invoke blocks until the UI thread has read the box, so vatCode is set before the
            // filter is built; it stays null if the text box has not been created yet.
            this.Dispatcher.Invoke(() => { vatCode = _txtCode?.Text; });

            return new TicketsTypeFilter() { Code = vatCode };
        }

        /// <summary>
        /// If Refresh throws, the error is logged and the buttons are enabled again.
        /// </summary>
        protected override void Search()
        {
            try
            {
                // Every path through Search re-enables the buttons, so a completed or failed
                // Refresh never leaves the toolbar disabled.
                ButtonEnable(false);

                _virtualNavigator.Refresh();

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
            // BeginInvoke only queues the change on the UI thread and returns at once, so the
            // buttons may update after the caller has moved on.
            this.Dispatcher.BeginInvoke(new Action(() =>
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
            // The null checks let ClearFieldFilter run before the filter box or the repeater
            // exists.
            if (_txtCode != null) _txtCode.Text = null;

            if (_virtualNavigator != null) _virtualNavigator.Clear();
        }

        protected override object GetVirtualNavigator()
        {
            return _virtualNavigator;
        }

        private void btnDeleteRow(object sender, RoutedEventArgs e)
        {
            // The prompt is shown for a single record, and cancelling returns before any item is
            // read.
            var uscita = PopUp.ShowConfirmDelete(1);
            if (!uscita) return;

            TicketsTypeModel toDelete = (TicketsTypeModel)this._virtualNavigator.CurrentItem;

            if (toDelete != null)
            {
                var ret = _service.DeleteTicketsTypes(new TicketsTypeModel[] { toDelete });
                if (ret)
                {
                    // The Task only posts the Refresh to the Dispatcher, so the grid reloads on
                    // the UI thread after this handler has returned.
                    Task.Run(() => { this.Dispatcher.BeginInvoke(new Action(() => { _virtualNavigator.Refresh(); })); });
                }
                else
                {
                    PopUp popUp = new PopUp(TypePopUp.error, Labels.DeleteError, this);
                    popUp.ShowEx();
                }
            }
        }

        private void btnEditRow(object sender, RoutedEventArgs e)
        {
            // The record is fetched again by the ID of the current row, so the wizard edits a
            // fresh copy and the grid row stays unchanged if the dialog is cancelled; if nothing
            // is found, no dialog opens.
            TicketsTypeModel toEdit = _service.GetTicketsTypes(new TicketsTypeFilter() { ID = ((TicketsTypeModel)this._virtualNavigator.CurrentItem).ID })?.FirstOrDefault();
            if (toEdit != null)
            {
                var saved = addOrUpdate(new Wizard_TicketsType(_service, toEdit, Labels.WizardTicketsType), Labels.Edit_Img.ToBitmap());

                // UpdateGrid gets the saved model addOrUpdate returns; nothing changes when the
                // dialog was cancelled or the save failed.
                if (saved != null)
                    _virtualNavigator.UpdateGrid(saved);
            }
        }

        private void btnExportClick(object sender, RoutedEventArgs e)
        {
            Export<TicketsTypeModel>(_virtualNavigator);
        }

        private void btnDeleteTopClick(object sender, RoutedEventArgs e)
        {
            // The selection is read before confirming. With no rows checked the prompt still
            // appears with a count of 0, and the guard below then skips the delete.
            var selectedDelete = _virtualNavigator.GetSelectedRow().Cast<TicketsTypeModel>().ToList();

            var uscita = PopUp.ShowConfirmDelete(selectedDelete.Count);
            if (!uscita) return;

            // One call deletes the whole batch. On success a full Search reloads the grid; on
            // failure an error popup is shown and the grid is left as it was.
            if (selectedDelete.Count > 0) { if (_service.DeleteTicketsTypes(selectedDelete.ToArray())) Search(); else { PopUp popUp = new PopUp(TypePopUp.error, Labels.DeleteError, this); popUp.ShowEx(); } }
        }

        private void btnAddClick(object sender, RoutedEventArgs e)
        {
            // A new model has ID 0, which opens the wizard in add mode. The return value is
            // ignored, and Search runs after the dialog closes whether or not anything was saved.
            addOrUpdate(new Wizard_TicketsType(_service, new TicketsTypeModel(), Labels.WizardTicketsType), Labels.Edit_Img.ToBitmap());

            Search();
        }

        private void btnClearClick(object sender, RoutedEventArgs e)
        {
            ButtonEnable(false);

            ClearFieldFilter();

            ButtonEnable(true);
        }

        private void btnSearchClick(object sender, RoutedEventArgs e)
        {
            Search();
        }

        private TicketsTypeModel addOrUpdate(AncestralStepWizard ancestralStepWizard, Bitmap logo)
        {
            PageWizard wizPage = new PageWizard(this, ancestralStepWizard, Labels.TicketsTypes, logo, UtilityModules.CanSave, false, VisualApplicationFramework.WindowsDictionary.WizProcurement_VatType);
            // ShowDialog blocks until the wizard closes, so the code below runs only after the
            // user has confirmed or cancelled.
            var ret = wizPage.ShowDialog();

            if (ret.Value)
            {
                // The wizard's model goes to AddOrUpdateTicketsType, and the model the service
                // returns replaces it; a null return is treated as a failed save.
                if (wizPage.TryGetModel<TicketsTypeModel>(out var toAdd))
                {
                    toAdd = _service.AddOrUpdateTicketsType(toAdd);
                    if (toAdd == null)
                    {
                        PopUp popUp = new PopUp(TypePopUp.error, Labels.AddOrUpdateError, this);
                        popUp.ShowEx();
                    }
                    else
                        return toAdd;
                }
                else
                {
                    // The dialog was confirmed but no model could be taken from it, so the same
                    // save error is shown.
                    PopUp popUp = new PopUp(TypePopUp.error, Labels.AddOrUpdateError, this);
                    popUp.ShowEx();
                }
            }
            // Null means cancelled, failed, or no model; callers use it to skip updating the grid.
            return null;
        }

        protected override void OnDispose()
        {
            // Only the repeater is disposed here; the provider reference is dropped, while
            // _service and _client are kept.
            _virtualNavigator.Dispose();
            _virtualNavigator = null;
            _provider = null;
        }

        protected override void OnFinalize()
        {
        }
    }
}
