/*
 * Shows the groups of one GroupsType in a paged grid, with a name filter, add and edit through the
 * Wizard_GroupItem window, single and bulk delete, and export. The constructor builds a Service
 * from the client and a GroupsProvider that receives GetFilter; CreateVirtualNavigator then wires
 * that provider, the column setup and Search into a VirtualRepeater. Search refreshes the
 * repeater, and each refresh can pull the current filter through GetFilter. Every base override
 * and button handler switches on the group type, and only the ProductGroup branch does any work.
 * For the other types, no filter controls or columns are added and the actions do nothing.
 */
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using VisualApplicationFramework;
using VisualApplicationFramework.Controls.CustomControl;
using VisualApplicationFramework.Controls.CustomControl.CustomDateColums;
using Client.ObjectProviders;
using Client.Services;
using Common;
using GlobalProperties = Common.GlobalProperties;
using MessageDictionary = Common.MessageDictionary;
using Common.BindingConverter;
using Common.Enum;
using Common.Helper.Extention;
using Common.Model;
using Common.Model.Filter;
using System.Threading.Tasks;
using Client.Modules._Groups.Wizard;
using CR_ClientManagerService;
using Common.Service.ServiceHelper;

namespace Client.Modules._Groups
{
    public partial class Groups : PageAncestralNavigator
    {
        #region Fields

        //========================== Items filter =====================================

        private TextBox _txtGroups = null;

        //=============================================================================

        private Service _service = null;

        /// <summary>
        /// Service proxy passed in by the caller; it is used to build _service and is handed on to
        /// every wizard window opened from this page.
        /// </summary>
        private CR_ClientManagerService.ClientManagerService _client = null;

        /// <summary>
        /// Grid that pages group rows from _provider; it is created in CreateVirtualNavigator and
        /// set to null in OnDispose, and most handlers below dereference it without a null check.
        /// </summary>
        private VirtualRepeater<GroupsModel> _virtualNavigator = null;

        /// <summary>
        /// Row source for the repeater; it is given the GetFilter method, which returns the filter
        /// for the page's group type.
        /// </summary>
        private GroupsProvider _provider = null;
        /// <summary>
        /// Set once in the constructor and read by every switch in the page to pick the
        /// ProductGroup branch or an empty one.
        /// </summary>
        private GroupsType _groupsType;

        private WarehouseModel[] _warehouses = null;
        #endregion
        #region Method

        #region CreateFastTabFilter

        /// <summary>
        /// Builds the ProductGroup filter row: one wrap panel holding the group-name text box that
        /// GetFilterItems reads and clearFieldFilterItems resets.
        /// </summary>
        private void createFastTabFilterItems(WrapPanel wrapPanel)
        {
            WrapPanel wrapItem = CiD.AddWrapPanel(wrapPanel);

             _txtGroups = CiD.AddTextBox(wrapItem, NerpLabels._Labels.Labels.Group);

        }

        #endregion

        #region InitColumnsBinding
        /// <summary>
        /// Adds the ProductGroup columns in this order: selection check box, code, name, edit
        /// button, delete button.
        /// </summary>
        private void InitColumnsBindingItems(DataGrid gridView)
        {
            // Initial all Columns

            MessageDictionary.MessageDictonaryManager manager =MessageDictionary.MessageDictonaryManager.Instance();


            //Check All
            gridView.Columns.Add(new DataGridCheckBoxColumnCustom("Selected",
                                                                      "",
                                                                      new DataGridLength(30, DataGridLengthUnitType.Pixel),
                                                                      false, true,
                                                                      gridView,
                                                                      new SelectorHandler(base.SelectorHandler),
                                                                      0));

            // Code and name each take one star of width, so they split whatever the fixed 30 and
            // 50 pixel columns leave over equally.
            gridView.Columns.Add(new DataGridColumnTxt("GroupCode",
                                                                   NerpLabels._Labels.Labels.GroupCode,
                                                                   new DataGridLength(1, DataGridLengthUnitType.Star),
                                                                  true));

            gridView.Columns.Add(new DataGridColumnTxt("GroupName",
                                                                   NerpLabels._Labels.Labels.GroupName,
                                                                   new DataGridLength(1, DataGridLengthUnitType.Star),
                                                                  true));


            //Edit
            _btnEditRow =
            new DataGridColumnButtonCustom(
                NerpLabels._Labels.Labels.Edit_Img,
                new DataGridLength(50, DataGridLengthUnitType.Pixel),
                VisualApplicationFramework.ButtonDictionary.Edit,
                false, null,
                null,
                null,
                null);
            // The handler is attached to the column object, so every row's edit button raises
            // btnEditRow, which works on the grid's current item.
            gridView.Columns.Add(_btnEditRow);
            _btnEditRow.OnClick += btnEditRow;

            //Delete

            _btnDeleteRow =
            new DataGridColumnButtonCustom(
                NerpLabels._Labels.Labels.Delete_Img,
                new DataGridLength(50, DataGridLengthUnitType.Pixel),
                VisualApplicationFramework.ButtonDictionary.Edit,
                false, "Confirmed",
                UIElement.VisibilityProperty,
                new BindConvBoolToVisibility(true),
                null);

            // The delete button's Visibility is bound to the row's Confirmed property through
            // BindConvBoolToVisibility(true), so whether it shows depends on that field per row.
            gridView.Columns.Add(_btnDeleteRow);
            _btnDeleteRow.OnClick += btnDeleteRow;

        }

        #endregion

        #region ButtonClick

        // BtnDelete Click
        private void btnDeleteItems()
        {


            // Generic confirmation for one row; answering no leaves before any head-office check
            // or service call.
            if (PopUp.ShowConfirmDelete(1) == false) return;

            // Current row of the grid; it may be null, which is why the check below uses ?. and
            // the delete call is guarded further down.
            var model = _virtualNavigator.CurrentItem;

            // On a head-office server, a row with a ServerID cannot be removed from this page; a
            // null model passes this test because model?.ServerID is then null.
            if (GlobalProperties.GlobalProperty.Instance().Token.ServerType == ServerType.HeadOffice
                                                                &&
                model?.ServerID != null)
            {
                  new PopUp(VisualApplicationFramework.TypePopUp.Information,NerpLabels._Labels.Labels.CannotRemoveEntityFromHO).ShowEx();
                  return ;
            }


            // A second, group-specific confirmation follows the generic one, so both must be
            // accepted before anything is deleted.
            PopUp confirmDeleteItemBox = new PopUp(typePopUp: VisualApplicationFramework.TypePopUp.Confirmation,
                message: NerpLabels._Labels.Labels.ConfirmDeleteGroup, owner: this);
            confirmDeleteItemBox.ShowEx();
            if (confirmDeleteItemBox.DialogResult == false) return;


            if (model != null)
            {
                // Only this row's ID is sent; a true Result leads to a refresh, anything else
                // shows the error popup and leaves the grid unchanged.
                if (_service.DeleteGroups(new [] { model.ID }).Result)
                {
                    // The worker task only posts the refresh back to the UI thread with
                    // BeginInvoke, where the repeater control can be touched.
                    Task.Run(() =>
                    {
                       
                        this.Dispatcher.BeginInvoke(new System.Action(() =>
                        {
                            _virtualNavigator.Refresh();

                        }));
                    });
                }
                else
                {
                    new PopUp(VisualApplicationFramework.TypePopUp.Error, NerpLabels._Labels.Labels.DeleteError, this).ShowEx();
                }
            }
        }

        #endregion

        #region Filter Clicked
        /// <summary>
        /// Builds a ProductGroup filter with includeAll false and the typed name. Dispatcher.Invoke
        /// reads the text box on the UI thread and waits for it, so the method returns a filled
        /// filter even when called from another thread; if the text box was never created,
        /// GroupName stays null.
        /// </summary>
        private GenericFilter GetFilterItems()
        {
            GroupsFilter filter = null;
            Dispatcher.Invoke(() =>
           {
               filter = new GroupsFilter(_groupsType, includeAll: false)
               {
                   GroupName = _txtGroups?.Text,

               };
           });
            return filter;
        }

        #endregion

        #region BtnTopClick

        /// <summary>
        /// Bulk delete of the checked rows, as opposed to btnDeleteItems, which acts on the current
        /// row.
        /// </summary>
        private void btnDeleteTopClickItems()
        {

            var rowDelete = _virtualNavigator.GetSelectedRow().Cast<GroupsModel>().ToList();

            // The confirmation is asked even when nothing is checked; with zero rows, accepting it
            // does nothing because of the count test below.
            if (PopUp.ShowConfirmDelete(rowDelete.Count) == false) return;

            if (rowDelete.Count > 0)
            {
                // If any checked row has a ServerID on a head-office server, the whole batch is
                // refused, including rows without one.
                if (GlobalProperties.GlobalProperty.Instance().Token.ServerType == ServerType.HeadOffice
                                            &&
                    rowDelete.Where(w => w.ServerID != null).Any())
                {
                     new  PopUp(VisualApplicationFramework.TypePopUp.Information,
                                NerpLabels._Labels.Labels.CannotEditEntityFromHO)
                                .ShowEx();
                     return;
                }

                // All IDs go in one call, e.g. checked rows with IDs 4, 7 and 9 send [4, 7, 9]; on
                // a true Result, Search refreshes the grid and toggles the buttons.
                var groups=_service.DeleteGroups(rowDelete.Select(s => s.ID).ToArray());

                if (groups.Result)
                {
                    Search();
                }
                else
                {
                    new PopUp(VisualApplicationFramework.TypePopUp.Error, NerpLabels._Labels.Labels.DeleteError, this).ShowEx();
                }
            }
        }

        // BtnTop Add
        private void btnAddClickItems()
        {
            // The new model carries the page's group type, so the wizard starts with the same kind
            // of group that is listed.
            GroupsModel groupsModel = new GroupsModel(groupsType:this._groupsType);

            // Window key is the wizard name followed by 0, e.g. Wizard_GroupItem0; edit windows
            // use the group ID instead. The argument order is model, title, image, client,
            // service.
            ShowWindows(typeof(Wizard_GroupItem), $"{nameof(Wizard_GroupItem)}{0}", new object[] { groupsModel
                , NerpLabels._Labels.Labels.EditGroupItem
                , NerpLabels._Labels.Labels.GroupItem_Img.ToBitmap()
                , _client, _service });

        }

        #endregion

        #region Row Handler

        private void btnEditClickItems(GroupsModel groupsModel)
        {
            if (groupsModel != null)
            {
                // Keyed by ID, e.g. a group with ID 42 gives Wizard_GroupItem42, so each edited
                // group gets its own key.
                ShowWindows(typeof(Wizard_GroupItem), $"{nameof(Wizard_GroupItem)}{groupsModel.ID}"
                    , new object[] {
                        groupsModel
                    , NerpLabels._Labels.Labels.EditGroupItem
                    , NerpLabels._Labels.Labels.GroupItem_Img.ToBitmap()
                    , _client, _service });


            }


        }

        #endregion

        #region Clear Field Filter

        /// <summary>
        /// Resets the name box and empties the repeater; no search runs here, so the grid stays
        /// empty until the next Search.
        /// </summary>
        private void clearFieldFilterItems()
        {
            if (_txtGroups != null)
            {
                _txtGroups.Text = null;
            }
          

            _virtualNavigator?.Clear();

        }

        #endregion

        #endregion

        /// <summary>
        /// Add and delete permissions come from UtilityModules and are passed to the base page
        /// together with showSummary true.
        /// </summary>
        public Groups(string namePage, CR_ClientManagerService.ClientManagerService client,
            Common.Enum.GroupsType groupsType,
 string title, System.Drawing.Bitmap logo = null)
            : base(title, logo, namePage, CanAdd: SolteRel.Utility.UtilityModules.CanAdd, CanDelete: SolteRel.Utility.UtilityModules.CanDelete, showSummary: true)
        {
            // Init Component
            InitializeComponent();

            _client = client;
            _groupsType = groupsType;
            // _service is created before the provider that receives it, and both are in place
            // before any grid refresh can need rows.
            _service = new Service(this._client);
            _provider = new GroupsProvider(_service, GetFilter);
            _warehouses = _service.GetWarehouses();

        }



        protected override void AfterLoad(object sender,System.EventArgs args)
        {
            base.AfterLoad(sender,args);
        }

        #region Override Methods

        /// <summary>
        /// Creates the five top buttons in display order; ButtonEnable sets all five, so each has
        /// to exist before it is called.
        /// </summary>
        protected override void CreateButton(WrapPanel wrapPanel)
        {
            // Add Search Button
            _btnSearch = CiD.AddButton( 
               wrapPanel,
               NerpLabels._Labels.Labels.Search,
               NerpLabels._Labels.Labels.Search_Img);
            _btnSearch.Click += btnSearchClick;
            // As the default button, Search is activated when the user presses Enter on the page.
            _btnSearch.IsDefault = true;

            // Add Clear Button
            _btnClear =CiD.AddButton(wrapPanel, NerpLabels._Labels.Labels.Clear, NerpLabels._Labels.Labels.Clear_Img);
            _btnClear.Click += btnClearClick;

            // Add Add Button
            _btnAdd =
            CiD.AddButton(
                wrapPanel,
                NerpLabels._Labels.Labels.Add,
                NerpLabels._Labels.Labels.Add_Img);
            _btnAdd.Click += btnAddClick;

            // Add Delete Button
            _btnDeleteTop =
           CiD.AddButton(
               wrapPanel,
               NerpLabels._Labels.Labels.Delete,
               NerpLabels._Labels.Labels.Delete_Img);
            _btnDeleteTop.Click += btnDeleteTopClick;

            // Add Export Button
            _btnExport = CiD.AddButton(wrapPanel, NerpLabels._Labels.Labels.Export, NerpLabels._Labels.Labels.Export_Img);
            _btnExport.Click += btnExportClick;

        }

        /// <summary>
        /// Only ProductGroup adds filter controls; for other types _txtGroups stays null, which
        /// GetFilterItems and clearFieldFilterItems allow for.
        /// </summary>
        protected override void CreateFastTabFilter(WrapPanel wrapPanel)
        {
            
            switch (_groupsType)
            {
                case GroupsType.ProductGroup:
                    createFastTabFilterItems(wrapPanel);
                    break;
                case GroupsType.SupplierGroup:
                    
                    break;
                case GroupsType.ClientGroup:
                   
                    break;
                case GroupsType.PriceListGroup:
                   
                    break;
            }

        }

        // Create VirtualNavigator
        protected override void CreateVirtualNavigator()
        {
            // Set Virtual Navigator
            _virtualNavigator = new VirtualRepeater<GroupsModel>(_provider, InitColumnsBinding, 100, true, Search);
            // The repeater is given the provider, the column initializer, Search as its callback,
            // and then placed in DetailBlock.
            DetailBlock.Children.Add(_virtualNavigator);
        }

        protected override WrapPanel CreateSummary()
        {

            // The base summary panel is kept in _wrapSummary and returned without changes.
            _wrapSummary= base.CreateSummary();

            return _wrapSummary;
        }

        private void loadSummary()
        {
            switch (_groupsType)
            {
                case GroupsType.ProductGroup:
                    break;
                case GroupsType.SupplierGroup:
                    break;
                case GroupsType.ClientGroup:
                    break;
                case GroupsType.PriceListGroup:
                    break;
            }

        }

        /// <summary>
        /// Columns exist only for ProductGroup; any other type gets a grid with no columns.
        /// </summary>
        protected override void InitColumnsBinding(DataGridCustom gridView)
        {
            switch (_groupsType)
            {
                case GroupsType.ProductGroup:
                    InitColumnsBindingItems(gridView);
                    break;
                case GroupsType.SupplierGroup:
                    break;
                case GroupsType.ClientGroup:
                    break;
                case GroupsType.PriceListGroup:
                    break;
            }
        }

        // Search (Refresh)
        protected override void Search()
        {
            // Buttons are turned off for the refresh and back on in finally, so they return even
            // if Refresh throws; the exception is logged and not rethrown.
            try
            {
                // Set Button Enable
                this.ButtonEnable(false);

                _virtualNavigator.Refresh();
                this.loadSummary();



            }
            catch (System.Exception ex)
            {
                Common.Helper.Logger.Error(ex, 1000);

            }
            finally
            {
                this.ButtonEnable(true);
            }
        }

        /// <summary>
        /// Posted with BeginInvoke, so the change can run after the caller has moved on; in Search
        /// the disable and enable posts are queued in that order and run in that order.
        /// </summary>
        protected override void ButtonEnable(bool enable)
        {
            Dispatcher.BeginInvoke(new System.Action(() =>
            {
          
                _btnSearch.IsEnabled = enable;

                _btnClear.IsEnabled = enable;

                _btnAdd.IsEnabled = enable;

                _btnDeleteTop.IsEnabled = enable;

                _btnExport.IsEnabled = enable;


            }));
        }

        // Clear Filter
        protected override void ClearFieldFilter()
        {
            switch (_groupsType)
            {
                case GroupsType.ProductGroup:
                    clearFieldFilterItems();
                    break;
                case GroupsType.SupplierGroup:
                    break;
                case GroupsType.ClientGroup:
                    break;
                case GroupsType.PriceListGroup:
                    break;
            }
        }

        /// <summary>
        /// Every type except ProductGroup yields null, so the provider gets no filter for them.
        /// </summary>
        protected override GenericFilter GetFilter()
        {
            switch (_groupsType)
            {
                case GroupsType.ProductGroup:
                    return GetFilterItems();
                case GroupsType.SupplierGroup:
                    return null;
                case GroupsType.ClientGroup:
                    return null;
                case GroupsType.PriceListGroup:
                    return null;
                default:
                    return null;
            }
        }

        protected override object GetVirtualNavigator()
        {
            return _virtualNavigator;
        }
        #endregion

        #region Button Click

        #region Columns Event

        /// <summary>
        /// Row delete handler; it acts on the grid's current item rather than the row the button
        /// sender belongs to.
        /// </summary>
        private void btnDeleteRow(object sender, RoutedEventArgs e)
        {
            switch (_groupsType)
            {
                case GroupsType.ProductGroup:
                    btnDeleteItems();
                    break;
                case GroupsType.SupplierGroup:
                    break;
                case GroupsType.ClientGroup:
                    break;
                case GroupsType.PriceListGroup:
                    break;
            }

        }

        /// <summary>
        /// Takes the current row's ID on the UI thread, then loads the full group with its use
        /// count on a worker thread, and opens the wizard back on the UI thread with that fresh
        /// copy instead of the grid's row object. It needs a current row, since CurrentItem is
        /// dereferenced directly.
        /// </summary>
        private void btnEditRow(object sender, RoutedEventArgs e)
        {
            long id = _virtualNavigator.CurrentItem.ID;

            Task.Run(() =>
            {
                var tempProduct = _service.GetGroup(id,includeUseCount:true);


                // ?. skips the post if the page has no Dispatcher by the time the load finishes.
                this.Dispatcher?.BeginInvoke(new System.Action(() =>
                {

                    switch (_groupsType)
                    {
                        case GroupsType.ProductGroup:
                             btnEditClickItems(tempProduct);
                            break;
                        case GroupsType.SupplierGroup:
                            break;
                        case GroupsType.ClientGroup:
                            break;
                        case GroupsType.PriceListGroup:
                            break;
                    }


                }));
            });

          
        }

        #endregion

        #region TopButton Click

        // BtnMenu Export
        private void btnExportClick(object sender, System.Windows.RoutedEventArgs e)
        {
            // Exports through the repeater, typed as GroupsModel rows.
            this.Export<GroupsModel>(_virtualNavigator);
        }

        // BtnMenu Delete
        private void btnDeleteTopClick(object sender, System.Windows.RoutedEventArgs e)
        {
            // Top delete works on the checked rows, only for ProductGroup.
            switch (_groupsType)
            {
                case GroupsType.ProductGroup:
                    btnDeleteTopClickItems();
                    break;
                case GroupsType.SupplierGroup:
                    break;
                case GroupsType.ClientGroup:
                    break;
                case GroupsType.PriceListGroup:
                    break;
            }



        }

        // BtnMenu Add
        private void btnAddClick(object sender, System.Windows.RoutedEventArgs e)
        {
            switch (_groupsType)
            {
                case GroupsType.ProductGroup:
                    btnAddClickItems();
                    break;
                case GroupsType.SupplierGroup:
                    break;
                case GroupsType.ClientGroup:
                    break;
                case GroupsType.PriceListGroup:
                    break;
            }

        }

        #endregion

        #region Button Page Menu

        // btn Clear
        private void btnClearClick(object sender, System.Windows.RoutedEventArgs e)
        {
            // ClearFieldFilter runs synchronously between the two posted calls, and both posts run
            // after it, so the buttons are off only briefly.
            this.ButtonEnable(false);
            this.ClearFieldFilter();
            this.ButtonEnable(true);

        }

        // btn Search
        private void btnSearchClick(object sender, System.Windows.RoutedEventArgs e)
        {
            // Same path as pressing Enter, because Search is the default button.
            Search();
        }


        #endregion

        #endregion

        #region Dispose
        /// <summary>
        /// Disposes the repeater and drops the references; it assumes CreateVirtualNavigator ran,
        /// since _virtualNavigator is used without a null check.
        /// </summary>
        protected override void OnDispose()
        {
            _virtualNavigator.Dispose();
            _virtualNavigator = null;
            _provider = null;
        }

        protected override void OnFinalize()
        {

        }
        #endregion
    }
}
