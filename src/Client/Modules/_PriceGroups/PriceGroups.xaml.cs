/*
 * Hosts a page that lists price groups in a virtualized grid, filters them by a name typed into a
 * fast-tab text box, and lets the user add, edit, delete, export and assign them. The provider
 * fetches rows through the service and calls GetFilter on each query, so the text box is read when
 * the grid refreshes rather than kept as state. Toolbar and row buttons call the service directly
 * and then either refresh the whole grid or update one row with the model the service returns. Add
 * and edit both go through addOrUpdate, which shows a modal wizard and saves its result.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using CynerenLabels._Labels;
using SolteRel.Utility;
using VisualApplicationFramework;
using VisualApplicationFramework.Controls.CustomControl;
using VisualApplicationFramework.Controls.CustomControl.CustomDateColums;
using Common.Model;
using Common.MessageDictionary;
using Client.Services;
using CR_ClientManagerService;
using Common.Helper.Extention;
using Common.Model.Filter;
using Client.ObjectProviders;
using VisualApplicationFramework.Controls.Virtualization;

namespace Client.Modules._PriceGroups
{
    public partial class PriceGroups : PageAncestralNavigator, IComponentConnector
    {
        /// <summary>
        /// Assigned in CreateFastTabFilter and null before that, which is why GetFilter and
        /// ClearFieldFilter both check it for null.
        /// </summary>
        TextBox _txtPriceGroup;
        /// <summary>
        /// Assigned in CreateVirtualNavigator and set back to null in OnDispose. Search, the delete
        /// handlers and AfterLoad all use it without a null check.
        /// </summary>
        private VisualApplicationFramework.Controls.CustomControl.VirtualRepeater<Common.Model.PriceGroupsModel> _virtualNavigator = null;

        /// <summary>
        /// Built in the constructor with GetFilter as a delegate, so every query uses the text the
        /// box holds at that moment.
        /// </summary>
        private PriceGroupsProvider _provider;                
        private ClientManagerService _client;
        private Service _service;
        /// <summary>
        /// The base constructor receives the add and delete permissions from UtilityModules; the
        /// page title and image come from Labels.
        /// </summary>
        public PriceGroups(string namePage, ClientManagerService clientManager)
            : base(Labels.PriceGroups, Labels.PriceGroups_Img, namePage, UtilityModules.CanAdd, UtilityModules.CanDelete, false)
		{            
            this.InitializeComponent();
            _client = clientManager;
            // One Service wraps the client manager. The provider, the delete handlers and the
            // wizards all share this instance.
            _service = new Service(_client);
            _provider = new PriceGroupsProvider(_service, GetFilter);
        }        

        protected override void AfterLoad(object sender, EventArgs e)
        {
            base.AfterLoad(sender, e);

            // Passes the service's fetch and assign methods as delegates, along with the
            // navigator's GetSelectedIds. The navigator must already exist here, because its
            // method group is bound at this point.
            DrawingBtnAssingServerSlave(Common.Enum.EntityType.POS_PriceGroups,
                                        _service.GetServerSlaves,
                                        _service.AssignServerSlave, _virtualNavigator.GetSelectedIds);
        }


        protected override void CreateButton(WrapPanel wrapPanel)
        {
            // Search is marked IsDefault, so pressing Enter on the page triggers it. The other
            // four buttons use the same styles and only differ in label, image and handler.
            _btnSearch = CiD.AddButton(wrapPanel, Labels.Search, Labels.Search_Img,
                ButtonDictionary.Button_Search, ImageDictionary.Button_Image_Thin, LabelDictionary.Virtualized_ToolBar_Button_Label);
            _btnSearch.Click += new RoutedEventHandler(btnSearchClick);
            _btnSearch.IsDefault = true;

            _btnClear = CiD.AddButton(wrapPanel, Labels.Clear, Labels.Clear_Img,
                ButtonDictionary.Button_Search, ImageDictionary.Button_Image_Thin, LabelDictionary.Virtualized_ToolBar_Button_Label);
            _btnClear.Click += new RoutedEventHandler(btnClearClick);

            _btnAdd = CiD.AddButton(wrapPanel, Labels.Add, Labels.Add_Img,
                ButtonDictionary.Button_Search, ImageDictionary.Button_Image_Thin, LabelDictionary.Virtualized_ToolBar_Button_Label);
            _btnAdd.Click += new RoutedEventHandler(btnAddClick);

            _btnDeleteTop = CiD.AddButton(wrapPanel, Labels.Delete, Labels.Delete_Img,
                ButtonDictionary.Button_Search, ImageDictionary.Button_Image_Thin, LabelDictionary.Virtualized_ToolBar_Button_Label);
            _btnDeleteTop.Click += new RoutedEventHandler(btnDeleteTopClick);

            _btnExport = CiD.AddButton(wrapPanel, Labels.Export, Labels.Export_Img,
                ButtonDictionary.Button_Search, ImageDictionary.Button_Image_Thin, LabelDictionary.Virtualized_ToolBar_Button_Label);
            _btnExport.Click += new RoutedEventHandler(btnExportClick);
        }
        protected override void CreateFastTabFilter(WrapPanel wrapPanel)
        {            
            this._txtPriceGroup = CiD.AddTextBox(wrapPanel, Labels.PriceGroup, TextBoxDictionary.FastTab_TextBox, LabelDictionary.FastTab_Label_UpperLeft_TextBox);
        }
        protected override void CreateVirtualNavigator()
        {
            // The provider supplies the rows, InitColumnsBinding builds the columns, and Search is
            // given as the starting method. The remaining arguments go through to VirtualRepeater
            // unchanged.
            this._virtualNavigator = new VirtualRepeater<Common.Model.PriceGroupsModel>(this._provider,
                    new VirtualRepeater<Common.Model.PriceGroupsModel>.InitColumnsBinding(this.InitColumnsBinding),
                        100, true,
                        new VirtualRepeater<Common.Model.PriceGroupsModel>.StartingMethods(this.Search));

            // The grid only appears on the page after it is added to DetailBlock.
            this.DetailBlock.Children.Add(this._virtualNavigator);
        }

        protected override void InitColumnsBinding(DataGridCustom gridView)
        {
            #region Dictonary
            MessageDictonaryManager _messageDictManager = MessageDictonaryManager.Instance();
            #endregion

            //Selected
            gridView.Columns.Add(new DataGridCheckBoxColumnCustom("Selected", "", new DataGridLength(30, DataGridLengthUnitType.Pixel), false, true, gridView, SelectorHandler));

            //Nome
            gridView.Columns.Add(new DataGridColumnTxt("PriceGroup", Labels.PriceGroup, new DataGridLength(1, DataGridLengthUnitType.Star), true, "", BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged));

            //Blocked
            gridView.Columns.Add(new DataGridCheckBoxColumnCustom("Blocked", Labels.Blocked, new DataGridLength(1, DataGridLengthUnitType.Star), true, false, gridView));

            //CanPromo
            gridView.Columns.Add(new DataGridCheckBoxColumnCustom("CanPromo", Labels.CanPromo, new DataGridLength(1, DataGridLengthUnitType.Star), true, false, gridView));

            //CanDiscount
            gridView.Columns.Add(new DataGridCheckBoxColumnCustom("CanDiscount", Labels.CanDiscount, new DataGridLength(1, DataGridLengthUnitType.Star), true, false, gridView));

            //MaxPromoPercent
            gridView.Columns.Add(new DataGridColumnTxt("MaxDiscountPercent", Labels.MaxPromoPercent, new DataGridLength(1, DataGridLengthUnitType.Star), true, "", BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged));

            //CardDiscountPercent
            gridView.Columns.Add(new DataGridColumnTxt("CardDiscountPercent", Labels.CardDiscountPercent, new DataGridLength(1, DataGridLengthUnitType.Star), true, "", BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged));        

            //BtnEdit
            _btnEditRow = new DataGridColumnButtonCustom(Labels.Edit_Img, new DataGridLength(50, DataGridLengthUnitType.Pixel), ButtonDictionary.General, false);
            gridView.Columns.Add(_btnEditRow);
            // The edit and delete row buttons do not get the row as an argument. Their handlers
            // act on the navigator's CurrentItem.
            this._btnEditRow.OnClick += new DataGridColumnButtonCustom.OnClickEvent(btnEditRow);

            //BtnDelete
            _btnDeleteRow = new DataGridColumnButtonCustom(Labels.Delete_Img, new DataGridLength(50, DataGridLengthUnitType.Pixel), ButtonDictionary.General, false);
            gridView.Columns.Add(_btnDeleteRow);
            this._btnDeleteRow.OnClick += new DataGridColumnButtonCustom.OnClickEvent(btnDeleteRow);
        }
        protected override Common.Model.Filter.GenericFilter GetFilter()
        {
            string priceGroup = null;
            // Dispatcher.Invoke is synchronous, so priceGroup is set before the filter is built,
            // even when the provider calls this method from a background thread.
            this.Dispatcher.Invoke(() =>
            {
                priceGroup = this._txtPriceGroup?.Text;
            });
           
            // Only the name reaches the filter. When the box is empty or missing, the name
            // argument is null.
            return new Common.Model.Filter.PriceGroupsFilter(priceGroup, null,false,false);
        }
        protected override void Search()
        {
            try
            {
                // The toolbar is disabled for the refresh so a second search or delete cannot
                // start while one is running; the buttons are turned back on even if the refresh
                // throws.
                this.ButtonEnable(false);                
                // The refresh runs on the calling thread, and any exception is logged instead of
                // being passed to the caller.
                this._virtualNavigator.Refresh();
            }
            catch (Exception ex)
            {
                Common.Helper.Logger.Error(ex);
            }
            finally
            {
                this.ButtonEnable(true);
            }
        }
        protected override void ClearFieldFilter()
        {
            // The text box is cleared first and the grid afterwards. Since GetFilter reads the box
            // lazily, the next refresh runs with no name.
            if (this._txtPriceGroup != null)
                this._txtPriceGroup.Text = null;

            this._virtualNavigator?.Clear();
        }
        protected override void ButtonEnable(bool enable)
        {
            // BeginInvoke queues the change and returns at once, so the buttons change state only
            // after the UI thread handles it. It does not happen inside the caller's try block.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                this._btnSearch.IsEnabled = enable;
                this._btnClear.IsEnabled = enable;                
                this._btnAdd.IsEnabled = enable;
                this._btnDeleteTop.IsEnabled = enable;
                this._btnExport.IsEnabled = enable;
            }));
        }

        protected override object GetVirtualNavigator()
        {
            return this._virtualNavigator;
        }

        void btnDeleteRow(object sender, RoutedEventArgs e)
        {          
            // The prompt is for one item, since the row button acts on a single group.
            var msg = PopUp.ShowConfirmDelete(1);
            if (!msg)
                return;

            Common.Model.PriceGroupsModel currentPriceGroups = this._virtualNavigator.CurrentItem;
            if (currentPriceGroups != null)
            {
                // Wraps the single current row in an array because DeletePriceGroups accepts a
                // batch. On success the grid is refreshed on a pool thread, without going through
                // Search, so the toolbar stays enabled.
                if (_service.DeletePriceGroups(new Common.Model.PriceGroupsModel[] { currentPriceGroups }))
                    System.Threading.Tasks.Task.Run(() =>
                        {
                            this._virtualNavigator.Refresh();
                        });
                else
                {
                    // A false result from the service is shown as a delete error, and the grid is
                    // left as it was.
                    PopUp ppu = new PopUp(TypePopUp.AcceptOnly, Labels.DeleteError, this);
                    ppu.ShowEx();
                }
            }
        }
        void btnEditRow(object sender, RoutedEventArgs e)
        {
            // Instead of using the grid row, it loads a fresh copy of the group by the current
            // item's ID. The name is empty and the last two arguments match those in GetFilter. A
            // null result or an empty list means nothing opens.
            var priceGroup =

             this._service.GetPriceGroups(new PriceGroupsFilter("", null,false,false)
             {
                 ID = this._virtualNavigator.CurrentItem.ID
             })

             ?.FirstOrDefault();

            if (priceGroup != null)
            {
                // If the user cancels or the save fails, addOrUpdate returns null, so the grid row
                // stays as it is.
                var saved = this.addOrUpdate(new Modules._PriceGroups.Wizard.Wizard_PriceGroups(this._client, this._service, priceGroup, Labels.WizardPriceGroups), Labels.Edit_Img.ToBitmap());

                // The grid row is updated only with the group saved by the service.
                if (saved != null)
                    this._virtualNavigator.UpdateGrid(saved);
            }
        }
        void btnExportClick(object sender, RoutedEventArgs e)
        {
            this.Export<PriceGroupsModel>(this._virtualNavigator);
        }
        void btnDeleteTopClick(object sender, RoutedEventArgs e)
        {
            // Collects the rows ticked in the check-box column. The count shown in the
            // confirmation prompt is the number of rows selected.
            var priceGroups = this._virtualNavigator.GetSelectedRow(false).Cast<PriceGroupsModel>().ToList();

            var msg = PopUp.ShowConfirmDelete(priceGroups.Count());
            if (!msg)
                return;

            if (priceGroups.Count > 0)
            {
                // On success Search refreshes the whole grid, which removes the deleted rows. On
                // failure the error popup is shown and the grid is not reloaded.
                if (_service.DeletePriceGroups(priceGroups.ToArray()))
                {                    
                    this.Search();
                }
                else
                {
                    PopUp ppu = new PopUp(TypePopUp.AcceptOnly, Labels.DeleteError, this);
                    ppu.ShowEx();
                }
            }
        }
		void btnAddClick(object sender, RoutedEventArgs e)
		{            
            // The wizard starts with an empty model. The saved result is discarded because the
            // Search that follows reloads the grid, and it runs whether the dialog was saved or
            // cancelled.
            this.addOrUpdate(new Modules._PriceGroups.Wizard.Wizard_PriceGroups(this._client, this._service, new PriceGroupsModel(), Labels.PriceGroups), Labels.Edit_Img.ToBitmap());
            this.Search();
        }
		void btnClearClick(object sender, RoutedEventArgs e)
		{                        
            // Because ButtonEnable uses BeginInvoke, both changes are queued behind this handler,
            // and the buttons end up enabled.
            this.ButtonEnable(false);
            this.ClearFieldFilter();
            this.ButtonEnable(true);
        }
        void btnSearchClick(object sender, RoutedEventArgs e)
        {
            this.Search();
        }
        /// <summary>
        /// Returns the model the service saved, or null in three cases: the dialog was cancelled,
        /// the wizard had no PriceGroupsModel, or the service returned null. The last two show the
        /// same error popup.
        /// </summary>
        private PriceGroupsModel addOrUpdate(AncestralStepWizard ancestralStepWizard, System.Drawing.Bitmap logo)
        {
            var wizard = new PageWizard(this, ancestralStepWizard, Labels.PriceGroups, logo, UtilityModules.CanSave, false, WindowsDictionary.CynerenWindow);
            // ShowDialog blocks until the wizard closes, so callers act only after the user has
            // finished.
            if (wizard.ShowDialog().Value)
            {
                if (wizard.TryGetModel<PriceGroupsModel>(out var priceGroups))
                {
                    // The model is replaced with the service's return value, so callers get the
                    // saved state and not what the user entered.
                    priceGroups = this._service.AddOrUpdatePriceGroup(priceGroups);
                    if (priceGroups == null)
                    {
                        PopUp ppu = new PopUp(TypePopUp.AcceptOnly, Labels.AddOrUpdateError, this);
                        ppu.ShowEx();
                    }
                    else
                        return priceGroups;
                }
                else
                {
                    PopUp ppu = new PopUp(TypePopUp.AcceptOnly, Labels.AddOrUpdateError, this);
                    ppu.ShowEx();
                }
            }
            return null;
        }
        protected override void OnDispose()
        {            
            // Disposes the grid and drops the references, so the page cannot be used after this
            // point.
            this._virtualNavigator.Dispose();            
            this._virtualNavigator = null;
            this._provider = null;
        }
        protected override void OnFinalize()
        {
        }
    }

}
