/*
 * Shows the application's users in a virtualized grid that can be filtered by user level,
 * username, name and surname, and lets the operator add, edit, delete and export them. The
 * constructor wraps the client manager in a Service and builds a UserConfigProvider from that
 * service and the GetFilter callback. The overridden Create methods build the toolbar, the filter
 * controls and a VirtualRepeater, which receives the provider and is given Search as its starting
 * method. Search refreshes the grid, and GetFilter reads the filter controls on the UI thread to
 * build a UsersFilter. Add and edit open a wizard dialog through addOrUpdate, deletes go straight
 * to the service, and each ends by refreshing or updating the grid.
 */
using Client.ObjectProviders;
using Client.Services;
using Common.Helper.Extention;
using Common.MessageDictionary;
using Common.Model;
using Common.Model.Filter;
using CR_ClientManagerService;
using SolteRel.Utility;
using NerpLabels._Labels;
using System;
using System.Drawing;
using System.Linq;
using System.Resources;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using VisualApplicationFramework;
using VisualApplicationFramework.Controls.CustomControl;
using VisualApplicationFramework.Controls.CustomControl.CustomDateColums;
using VisualApplicationFramework.Controls.Virtualization;
using static VisualApplicationFramework.CiD;

namespace Client.Modules.Users
{
    public partial class UserConfig : PageAncestralNavigator
    {

        /// <summary>
        /// Filter inputs: CreateFastTabFilter creates them, GetFilter reads them and
        /// ClearFieldFilter resets them.
        /// </summary>
        private TextBox _txtName;
        private TextBox _txtSurname;
        private TextBox _txtUsername;
        private ComboBox _cmbUserLevel;


        #region Navigation

        //Client
        private ClientManagerService _client;

        //VritualNavigation
        private VirtualRepeater<UserModel> _virtualNavigator;
        /// <summary>
        /// Row source for the grid; it is built with the shared service and the GetFilter delegate.
        /// </summary>
        private UserConfigProvider _provider;
        /// <summary>
        /// One Service over the client manager, shared by the provider, the wizards, the
        /// server-slave button and the delete handlers.
        /// </summary>
        private Service _service;
        #endregion //Navigation 

        public UserConfig(string namePage, ClientManagerService clientManager) : base(Labels.Users,
                Labels.Users_Img,
                 namePage, new CanAdd(UtilityModules.CanAdd), new CanDelete(UtilityModules.CanDelete), false)
        {
            this.InitializeComponent();
            this._client = clientManager;
            // The service has to exist before the provider is built, because the provider takes it
            // in its constructor.
            this._service = new Service(this._client);
            this._provider = new UserConfigProvider(this._service, new GetFilter(this.GetFilter));
        }

        protected override void AfterLoad(object sender, EventArgs e)
        {
            base.AfterLoad(sender, e);
            // The GetSelectedIds delegate binds to the _virtualNavigator instance at this moment,
            // so the grid must already be created here; a null navigator would throw on this line.
            this.DrawingBtnAssingServerSlave(Common.Enum.EntityType.arcTire, new GetServerSlaves(this._service.GetServerSlaves), new AssignServerSlave(this._service.AssignServerSlave), 
                new GetSelectedElements(_virtualNavigator.GetSelectedIds));
        }

        #region "Override"
        protected override void CreateButton(WrapPanel wrapPanel)
        {
            this._btnSearch = AddButton(wrapPanel, Labels.Search, Labels.Search_Img, ButtonDictionary.Search, ImageDictionary.Search, LabelDictionary.WindowsLabel);
            this._btnSearch.Click += new RoutedEventHandler(this.btnSearchClick);
            // IsDefault makes Enter inside the filter fields start a search.
            this._btnSearch.IsDefault = true;

            this._btnClear = AddButton(wrapPanel, Labels.Clear, Labels.Clear_Img, ButtonDictionary.Search, ImageDictionary.Search, LabelDictionary.WindowsLabel);
            this._btnClear.Click += new RoutedEventHandler(this.btnClearClick);

            this._btnAdd = AddButton(wrapPanel, Labels.Add, Labels.Add_Img, ButtonDictionary.Search, ImageDictionary.Search, LabelDictionary.WindowsLabel);
            this._btnAdd.Click += new RoutedEventHandler(this.btnAddClick);

            this._btnDeleteTop = AddButton(wrapPanel, Labels.Delete, Labels.Delete_Img, ButtonDictionary.Search, ImageDictionary.Search, LabelDictionary.WindowsLabel);
            this._btnDeleteTop.Click += new RoutedEventHandler(this.btnDeleteTopClick);

            this._btnExport = AddButton(wrapPanel, Labels.Export, Labels.Export_Img, ButtonDictionary.Search, ImageDictionary.Search, LabelDictionary.WindowsLabel);
            this._btnExport.Click += new RoutedEventHandler(this.btnExportClick);
        }
        protected override void CreateFastTabFilter(WrapPanel wrapPanel)
        {
  
            this._cmbUserLevel = AddComboBox(wrapPanel, Labels.UserLevel, LabelDictionary.BindingLabel, ComboboxDictionary.Action);
            // The combo is filled from the UserLevel enum; GetFilter turns its SelectedValue back
            // into an int and then into that enum.
            AddSourceEnum(this._cmbUserLevel, typeof(Common.Enum.UserLevel), null);
            this._txtUsername = AddTextBox(wrapPanel, Labels.User, TextBoxDictionary.Action, LabelDictionary.BindingLabel);
            _txtName= AddTextBox(wrapPanel, Labels.Name, TextBoxDictionary.Action, LabelDictionary.BindingLabel);
            _txtSurname = AddTextBox(wrapPanel, Labels.Surname, TextBoxDictionary.Action, LabelDictionary.BindingLabel);

        }

        protected override void CreateVirtualNavigator()
        {
            // The repeater gets the provider for data, InitColumnsBinding to build its columns and
            // Search as its starting method.
            _virtualNavigator = new VirtualRepeater<UserModel>(this._provider, new VirtualRepeater<UserModel>.InitColumnsBinding(this.InitColumnsBinding), 100, true, new VirtualRepeater<UserModel>.StartingMethods(this.Search));
            base.DetailBlock.Children.Add(this._virtualNavigator);
        }
        protected override void InitColumnsBinding(DataGridCustom gridView)
        {
            MessageDictonaryManager.Instance();
            gridView.Columns.Add(new DataGridCheckBoxColumnCustom("Selected", "", new DataGridLength(30, DataGridLengthUnitType.Pixel), false, true, gridView, new SelectorHandler(base.SelectorHandler)));
            // Each of the seven text columns has a star width of 1, so they share equally the
            // space left after the 30-pixel checkbox column and the two 50-pixel button columns.
            gridView.Columns.Add(new DataGridColumnTxt("Username", Labels.User, new DataGridLength(1, DataGridLengthUnitType.Star), true, ""));
            gridView.Columns.Add(new DataGridColumnTxt("_UserLevelLocal", Labels.UserLevel, new DataGridLength(1, DataGridLengthUnitType.Star), true, ""));
            gridView.Columns.Add(new DataGridColumnTxt("Name", Labels.Name, new DataGridLength(1, DataGridLengthUnitType.Star), true, ""));
            gridView.Columns.Add(new DataGridColumnTxt("Surname", Labels.Surname, new DataGridLength(1, DataGridLengthUnitType.Star), true, ""));
            gridView.Columns.Add(new DataGridColumnTxt("Cell", Labels.Cell, new DataGridLength(1, DataGridLengthUnitType.Star), true, ""));
            gridView.Columns.Add(new DataGridColumnTxt("Email", Labels.Email, new DataGridLength(1, DataGridLengthUnitType.Star), true, ""));
            gridView.Columns.Add(new DataGridColumnTxt("Info", Labels.Info, new DataGridLength(1, DataGridLengthUnitType.Star), true, ""));
            // The per-row edit and delete buttons act on the grid's CurrentItem, not on the
            // checked rows that the toolbar delete uses.
            this._btnEditRow = new DataGridColumnButtonCustom(Labels.Edit_Img, new DataGridLength(50, DataGridLengthUnitType.Pixel), ButtonDictionary.GridViewButton, false);
            gridView.Columns.Add(_btnEditRow);
            this._btnEditRow.OnClick += new DataGridColumnButtonCustom.OnClickEvent(btnEditRow);
            this._btnDeleteRow = new DataGridColumnButtonCustom(Labels.Delete_Img, new DataGridLength(50, DataGridLengthUnitType.Pixel), ButtonDictionary.GridViewButton, false);
            gridView.Columns.Add(_btnDeleteRow);
            this._btnDeleteRow.OnClick += new DataGridColumnButtonCustom.OnClickEvent(btnDeleteRow);


        }

        protected override void Search()
        {
            // Search disables the buttons, refreshes the grid and re-enables them; if Refresh
            // throws, the error is logged and the buttons are enabled again.
            try
            {
                this.ButtonEnable(false);
                _virtualNavigator.Refresh();
                this.ButtonEnable(true);
            }
            catch (Exception er)
            {
                Common.Helper.Logger.Error(er);
                this.ButtonEnable(true);
            }

        }

        protected override void ClearFieldFilter()
        {

            this._cmbUserLevel.SelectedItem = null;
            this._txtUsername.Text = null;
            _txtName.Text = null;
            _txtSurname.Text = null;
            // The null-conditional covers the case where the grid has not been created yet;
            // clearing then resets only the fields.
            this._virtualNavigator?.Clear();
        }

        protected override void ButtonEnable(bool enable)
        {
            // BeginInvoke queues the change on the UI thread and returns at once, so this can be
            // called from any thread; queued updates of equal priority run in the order they were
            // queued.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                this._btnSearch.IsEnabled = enable;
                this._btnClear.IsEnabled = enable;
                this._btnAdd.IsEnabled = enable;
                this._btnDeleteTop.IsEnabled = enable;
                this._btnExport.IsEnabled = enable;
            }));

        }
        protected override GenericFilter GetFilter()
        {
            string username = null;
            string name= null;
            string surname = null;

            Common.Enum.UserLevel? userLevel = null;

            // Invoke runs the lambda on the UI thread and waits for it, so the controls can be
            // read even when GetFilter is called off that thread, and the locals are filled before
            // the filter is built.
            base.Dispatcher.Invoke(new Action(() =>
            {
                username = _txtUsername?.Text;
                name=_txtName?.Text;
                surname = _txtSurname?.Text;

                // When the combo is null, the whole chain short-circuits and the level stays null.
                userLevel = _cmbUserLevel?.SelectedValue.ToIntOrNull()?.ToEnum<Common.Enum.UserLevel>();

            }));

            GenericFilter filter = new UsersFilter(false,false)
            {
                Username = username,
                UserLevel= userLevel,
                Name = name,
                Surname = surname
            };
            return filter;
        }

        protected override object GetVirtualNavigator()
        {
            return this._virtualNavigator;
        }

        #endregion

        #region Events

        private void btnDeleteRow(object sender, RoutedEventArgs e)
        {
            // Confirmation is asked for one row before the current item is checked; if the current
            // item is not a UserModel, nothing is deleted and no message appears.
            if (!PopUp.ShowConfirmDelete(1))
            {
                return;
            }
            UserModel tup = this._virtualNavigator.CurrentItem as UserModel;
            if (tup != null)
            {
                if (_service.DeleteUsers(new UserModel[] { tup }))
                { 
                    // The refresh runs on a thread-pool task, so the click handler returns without
                    // waiting for the reload.
                    Task.Run(() => { this._virtualNavigator.Refresh(); });
                    return;
                }
                else
                {
                    PopUp popUp = new PopUp(TypePopUp.BadWithMenu, Labels.DeleteError, this);
                    popUp.ShowEx();
                }
                return;
            }
        }

        private void btnEditRow(object sender, RoutedEventArgs e)
        {
            // The row's ID is used to fetch a fresh copy from the service, so the wizard edits the
            // stored user rather than the grid's row object; if no user comes back, no wizard
            // opens.
            var model = _service.GetUsers(new UsersFilter(false,false) { ID = ((UserModel)this._virtualNavigator.CurrentItem).ID })?.FirstOrDefault();
            if (model != null)
            {
                // The grid is updated with the saved model returned by addOrUpdate; nothing
                // changes when the dialog was cancelled or the save failed.
                var x = addOrUpdate(new Wizard.Wizard_User(_service, model, Labels.WizardUser), Labels.Edit_Img.ToBitmap());
                // UpdateGrid is called only when addOrUpdate returns a model.
                if (x != null)
                    this._virtualNavigator.UpdateGrid(x);
            }

        }

        private void btnExportClick(object sender, RoutedEventArgs e)
        {
            base.Export<UserModel>(_virtualNavigator);
        }

        private void btnDeleteTopClick(object sender, RoutedEventArgs e)
        {
            // The checked rows are cast to UserModel, and their count goes into the confirmation
            // prompt; with no rows checked the prompt still appears, but nothing is sent to the
            // service.
            var models = this._virtualNavigator.GetSelectedRow(false).Cast<UserModel>().ToList();
            if (!PopUp.ShowConfirmDelete(models.Count))
            {
                return;
            }
            if (models.Count > 0)
            {
                if (this._service.DeleteUsers(models.ToArray()))
                {
                    // After a bulk delete, the grid is reloaded synchronously through Search,
                    // which also disables and re-enables the toolbar.
                    this.Search();
                    return;
                }

                // A failed bulk delete leaves the grid as it was and only shows the delete error.
                PopUp popUp = new PopUp(TypePopUp.BadWithMenu, Labels.DeleteError, this);
                popUp.ShowEx();
            }
        }
       
        
        private void btnAddClick(object sender, RoutedEventArgs e)
        {
            // A new empty UserModel seeds the wizard; the grid is searched again whether the
            // wizard saved, was cancelled or failed.
            var x = addOrUpdate(new Wizard.Wizard_User(_service, new UserModel() { }, Labels.WizardUser), Labels.Edit_Img.ToBitmap());
            this.Search();
        }

        private void btnClearClick(object sender, RoutedEventArgs e)
        {
            // The toolbar is disabled while the fields and grid are cleared, then enabled again.
            this.ButtonEnable(false);
            this.ClearFieldFilter();
            this.ButtonEnable(true);
        }

        private void btnSearchClick(object sender, RoutedEventArgs e)
        {
            this.Search();
        }

        #endregion
        #region methods

        /// <summary>
        /// Shows the wizard as a modal dialog and returns the user as saved by the service. It
        /// returns null when the dialog gives false or null, when the wizard yields no model, or
        /// when the service returns null; the last two cases also show the add-or-update error
        /// popup.
        /// </summary>
        private UserModel addOrUpdate(AncestralStepWizard ancestralStepWizard, Bitmap logo)
        {
            var wizard = new PageWizard(this, ancestralStepWizard, Labels.Users, logo, new CanSave(UtilityModules.CanSave));

            bool? dialogResult = wizard.ShowDialog();
            if (dialogResult == null || dialogResult == false) 
            {
                return null;
            }

            UserModel model;
            if (!(wizard.TryGetModel(out model)))
            {
                PopUp popUp = new PopUp(TypePopUp.BadWithMenu, Labels.AddOrUpdateError, this);
                popUp.ShowEx();
                return null;
            }

            // The model returned by the service replaces the wizard's copy, so callers receive
            // what the service gave back.
            model = _service.AddOrUpdate(model);
            if (model == null)
            {
                PopUp popUp = new PopUp(TypePopUp.BadWithMenu, Labels.AddOrUpdateError, this);
                popUp.ShowEx();
                return null;
            }
            return model;
        }

        #endregion

        #region Logic->OnDispose

        protected override void OnDispose()
        {
            // The navigator is disposed before its reference is dropped; the navigator and
            // provider fields are then null, so page code that reads them after this would meet
            // null.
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
