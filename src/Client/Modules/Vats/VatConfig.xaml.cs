/*
 * Shows VAT records in a virtualized grid filtered by code and lets the user add, edit, delete and
 * export them. The constructor builds one Service over the client manager and a VatsProvider that
 * is given GetFilter as a callback. CreateVirtualNavigator then wraps that provider in a
 * VirtualRepeater whose columns come from InitColumnsBinding. Add and edit open Wizard_Vat inside
 * a PageWizard through addOrUpdate, which saves through the service and returns the stored model
 * or null. Deletes also go through the service, and the grid is refreshed afterwards.
 */
using Client.ObjectProviders;
using Client.Services;
using Common.Enum;
using Common.GlobalProperties;
using Common.Helper;
using Common.Helper.Extention;
using Common.Model;
using Common.Model.Filter;
using Common.Model.Internal;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using VisualApplicationFramework;
using VisualApplicationFramework.Controls.CustomControl;
using VisualApplicationFramework.Controls.CustomControl.CustomDateColums;
using VisualApplicationFramework.Controls.Virtualization;
using VisualApplicationFramework.Wizard;
using Xceed.Wpf.Toolkit;
using _CiD = VisualApplicationFramework.CiD;

namespace Client.Modules.Vats
{
    /// <summary>
    /// Logica di interazione per VatConfig.xaml
    /// </summary>
    public partial class VatConfig : PageAncestralNavigator
    {
        #region Controls

        /// <summary>
        /// Filter box created in CreateFastTabFilter; it stays null until then, which is why
        /// GetFilter and ClearFieldFilter test it.
        /// </summary>
        private TextBox _txtVatCode;

        #endregion Controls

        #region Messages
        #endregion Messages

        #region Index Grid

        #endregion Index Grid

        #region Binding properties

        #endregion Binding properties

        #region Members

        /// <summary>
        /// Kept only to build _service.
        /// </summary>
        private CR_ClientManagerService.ClientManagerService _client;

        /// <summary>
        /// Created in CreateVirtualNavigator and set back to null in OnDispose; AfterLoad and the
        /// button handlers read it without a null check.
        /// </summary>
        private VirtualRepeater<VatModel> _virtualNavigator;
        private VatsProvider _provider;
        /// <summary>
        /// The same instance is handed to the provider and to every Wizard_Vat, so all reads and
        /// saves share one client.
        /// </summary>
        private global::Client.Services.Service _service;

        #endregion Members

        #region Constructors

        /// <summary>
        /// The base receives the page title, image and name together with the CanAdd and CanDelete
        /// permission flags.
        /// </summary>
        public VatConfig(string namePage,
            CR_ClientManagerService.ClientManagerService clientManager
            ) : base(NerpLabels._Labels.Labels.Vats, 
                NerpLabels._Labels.Labels.Vat_Img, 
                namePage, 
                SolteRel.Utility.UtilityModules.CanAdd,
                SolteRel.Utility.UtilityModules.CanDelete,
                false)
        {
            InitializeComponent();

            _client = clientManager;
            // _service must be assigned before the provider is built, because the provider takes
            // it as an argument.
            _service = new global::Client.Services.Service(_client);
            // GetFilter is passed as a method group, so the provider can ask the page for the
            // current filter values whenever it calls it.
            _provider = new VatsProvider(_service, GetFilter);
        }

        #endregion

        #region AncestralNavigator override

        protected override void AfterLoad(object sender, EventArgs e)
        {
            base.AfterLoad(sender, e);
            // Adds the server-slave assignment button for VATS entities, using the service's
            // delegates and the repeater's selected IDs; this requires CreateVirtualNavigator to
            // have run already.
            DrawingBtnAssingServerSlave(EntityType.VATS, _service.GetServerSlaves, _service.AssignServerSlave, _virtualNavigator.GetSelectedIds);
        }

        protected override void CreateButton(WrapPanel wrapPanel)
        {
            //Create button field filter
            _btnSearch = _CiD.AddButton(wrapPanel, NerpLabels._Labels.Labels.Search, NerpLabels._Labels.Labels.Search_Img);
            _btnSearch.Click += btnSearchClick;
            // Making Search the default button lets Enter in the filter box start a search.
            _btnSearch.IsDefault = true;

            _btnClear = _CiD.AddButton(wrapPanel, NerpLabels._Labels.Labels.Clear, NerpLabels._Labels.Labels.Clear_Img);
            _btnClear.Click += btnClearClick;

            _btnAdd = _CiD.AddButton(wrapPanel, NerpLabels._Labels.Labels.Add, NerpLabels._Labels.Labels.Add_Img);
            _btnAdd.Click += btnAddClick;

            _btnDeleteTop = _CiD.AddButton(wrapPanel, NerpLabels._Labels.Labels.Delete, NerpLabels._Labels.Labels.Delete_Img);
            _btnDeleteTop.Click += btnDeleteTopClick;

            _btnExport = _CiD.AddButton(wrapPanel, NerpLabels._Labels.Labels.Export, NerpLabels._Labels.Labels.Export_Img);
            _btnExport.Click += btnExportClick;
        }

        protected override void CreateFastTabFilter(WrapPanel wrapPanel)
        {
            _txtVatCode = _CiD.AddTextBox(wrapPanel, NerpLabels._Labels.Labels.VatCode);
        }

        protected override void CreateVirtualNavigator()
        {
            // The repeater gets the provider, the column setup callback and Search as a callback;
            // the remaining arguments are passed as they stand.
            _virtualNavigator = new VirtualRepeater<VatModel>(_provider, InitColumnsBinding, 100, true, Search);
            DetailBlock.Children.Add(_virtualNavigator);
        }

        protected override void InitColumnsBinding(DataGridCustom gridView)
        {
            Common.MessageDictionary.MessageDictonaryManager.Instance();

            // Selection checkbox column, 30 px wide and bound to "Selected", with SelectorHandler
            // reacting to changes.
            gridView.Columns.Add(new DataGridCheckBoxColumnCustom("Selected", "", new DataGridLength(30, DataGridLengthUnitType.Pixel), false, true, gridView, SelectorHandler));

            // Code and value each take one star, so they split the remaining width equally.
            gridView.Columns.Add(new DataGridColumnTxt(nameof(VatModel.VatCode), NerpLabels._Labels.Labels.VatCode, new DataGridLength(1, DataGridLengthUnitType.Star), true));
            gridView.Columns.Add(new DataGridColumnTxt(nameof(VatModel.VatValue), NerpLabels._Labels.Labels.VatValue, new DataGridLength(1, DataGridLengthUnitType.Star), true));

            // The row edit and delete columns are created hidden; their handlers act on the
            // repeater's CurrentItem rather than on the sender.
            _btnEditRow = new DataGridColumnButtonCustom(NerpLabels._Labels.Labels.Edit_Img, new DataGridLength(50, DataGridLengthUnitType.Pixel), visible: false);
            gridView.Columns.Add(_btnEditRow);
            _btnEditRow.OnClick += btnEditRow;

            _btnDeleteRow = new DataGridColumnButtonCustom(NerpLabels._Labels.Labels.Delete_Img, new DataGridLength(50, DataGridLengthUnitType.Pixel), visible: false);
            gridView.Columns.Add(_btnDeleteRow);
            _btnDeleteRow.OnClick += btnDeleteRow;
        }

        protected override GenericFilter GetFilter()
        {
            string vatCode = null;
            // Invoke is synchronous, so vatCode is set before the filter is built, and the text
            // box is read on its own thread whichever thread calls GetFilter.
            base.Dispatcher.Invoke(() =>
            {
                vatCode = _txtVatCode?.Text;
            });

            VatFilter filter = new VatFilter();
            // Empty text passes through unchanged, and null is passed when the box does not exist
            // yet.
            filter.VatCode = vatCode;

            return filter;
        }

        /// <summary>
        /// Buttons stay disabled while the grid refreshes; if Refresh throws, the exception is
        /// logged and the buttons are turned back on in finally.
        /// </summary>
        protected override void Search()
        {
            try
            {
                ButtonEnable(false);

                _virtualNavigator.Refresh();
            }
            catch (Exception x)
            {
                Logger.Error(x, (int)App.LoggerEventId.Search);
            }
            finally
            {
                ButtonEnable(true);
            }
        }

        protected override void ButtonEnable(bool enable)
        {
            // BeginInvoke queues the change on the UI thread and returns at once, so callers
            // continue before the buttons change; queued calls run in the order they were posted.
            base.Dispatcher.BeginInvoke(new Action(() =>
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
            // The null checks let this run before the filter box or the repeater has been created.
            if (_txtVatCode != null)
                _txtVatCode.Text = null;

            _virtualNavigator?.Clear();
        }

        protected override Object GetVirtualNavigator()
        {
            return _virtualNavigator;
        }
        #endregion AncestralNavigator override

        #region Private

        private void btnDeleteRow(object sender, RoutedEventArgs e)
        {
            // Confirmation is asked for one item before CurrentItem is checked.
            if (!PopUp.ShowConfirmDelete(1))
                return;

            // The `as` cast yields null when there is no current item, and in that case the method
            // returns without deleting anything.
            VatModel deleteItem = _virtualNavigator.CurrentItem as VatModel;
            if (deleteItem == null)
                return;

            if(_service.DeleteVats(new VatModel[] { deleteItem }))
            {
                // The refresh is posted from a pool thread back to the dispatcher, so it runs
                // after this handler has finished.
                Task.Run(() =>
                {
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        _virtualNavigator.Refresh();
                    }));
                });
            }
            else
                new PopUp(TypePopUp.ERROR, NerpLabels._Labels.Labels.DeleteError, this).ShowEx();
        }

        private void btnEditRow(object sender, RoutedEventArgs e)
        {
            // The record is fetched again by ID instead of using the grid row, so the wizard edits
            // a fresh copy; an empty or null result leaves model null and no wizard opens.
            VatModel model = _service.GetVats(new VatFilter()
            {
                ID = _virtualNavigator.CurrentItem.ID,
            })?.FirstOrDefault();

            if (model != null)
            {
                var saved = addOrUpdate(new Wizard.Wizard_Vat(_service, model, NerpLabels._Labels.Labels.WizardVat), NerpLabels._Labels.Labels.Edit_Img.ToBitmap());

                // The grid row is updated with the saved result that addOrUpdate returns; nothing
                // changes when the wizard was cancelled or the save failed.
                if (saved != null)
                    _virtualNavigator.UpdateGrid(saved);
            }
        }

        private void btnExportClick(object sender, RoutedEventArgs e)
        {
            // Exports through the Export extension, with the repeater as its data source.
            this.Export<VatModel>(_virtualNavigator);
        }

        private ListViewItemExtended<KeyString> constrLine(KeyString keyString)
        {
            // Wraps a KeyString in a list item whose content is a label showing its Value.
            return new ListViewItemExtended<KeyString>(keyString: keyString)
            {
                Content = _CiD.AddLabel(null, keyString.Value, LabelDictionary.LIST_ITEM)
            };
        }

        private void btnDeleteTopClick(object sender, RoutedEventArgs e)
        {
            // Cast throws if any selected row is not a VatModel.
            List<VatModel> lstToDelete = _virtualNavigator.GetSelectedRow().Cast<VatModel>().ToList();

            // The confirmation is shown even for zero rows; the count check below then skips the
            // service call.
            if (!PopUp.ShowConfirmDelete(lstToDelete.Count))
                return;

            if (lstToDelete.Count > 0)
            {
                if(_service.DeleteVats(lstToDelete.ToArray()))
                {
                    // A successful delete runs a full Search, which refreshes the grid.
                    Search();
                }
                else
                    new PopUp(TypePopUp.ERROR, NerpLabels._Labels.Labels.DeleteError, this).ShowEx();
            }
        }

        private void btnAddClick(object sender, RoutedEventArgs e)
        {
            // The returned model is ignored here, and Search runs after cancel, failure or success
            // alike, so the grid is always reloaded.
            addOrUpdate(new Wizard.Wizard_Vat(_service, new VatModel(), NerpLabels._Labels.Labels.WizardVat), NerpLabels._Labels.Labels.Edit_Img.ToBitmap());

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

        private VatModel addOrUpdate(AncestralStepWizard ancestralStepWizard, Bitmap logo)
        {
            // The wizard page is shown as a dialog with the CanSave permission flag.
            PageWizard pageWizard = new PageWizard(this, ancestralStepWizard, NerpLabels._Labels.Labels.Vats, logo, SolteRel.Utility.UtilityModules.CanSave, false);
            // ShowDialog returns bool?, and only true goes on to read and save the model.
            if(pageWizard.ShowDialog().Value)
            {
                VatModel vatModel;

                if(pageWizard.TryGetModel<VatModel>(out vatModel))
                {
                    // AddOrUpdateVat returns the stored model, or null on failure, which triggers
                    // the error popup below.
                    vatModel = _service.AddOrUpdateVat(vatModel);

                    if (vatModel == null)
                        new PopUp(TypePopUp.ERROR, NerpLabels._Labels.Labels.AddOrUpdateError, this).ShowEx();
                    else
                        return vatModel;
                }
                else
                    new PopUp(TypePopUp.ERROR, NerpLabels._Labels.Labels.AddOrUpdateError, this).ShowEx();
            }

            // Reached on cancel and on every error path, so callers treat null as "nothing saved".
            return null;
        }
        #endregion Private

        #region Dispose

        protected override void OnDispose()
        {
            // The repeater is disposed before the references are dropped; the provider is only
            // released.
            _virtualNavigator.Dispose();

            _virtualNavigator = null;
            _provider = null;
        }

        protected override void OnFinalize()
        {

        }
        #endregion Dispose
    }
}
