/*
 * Builds a single-step wizard page that creates or edits a user, draws its form in code and, when
 * editing, fills the form from the UserModel passed in. Validate copies the inputs back into that
 * same model and hands it over as the wizard result, but only after the required fields pass. The
 * user level combo drives the cash privilege and maximum discount controls: the Operator level, or
 * no level, enables both and selects all privileges, while any other level clears and disables
 * them. On a master server, a server map tab is also drawn from the fetched slave list and is
 * written back during Validate.
 */
using Common.Enum;
using Common.GlobalProperties;
using Common.Helper.Extention;
using Common.Model;
using Common.Model.Filter;
using _Labels = NerpLabels._Labels;
using System;
using System.Windows;
using System.Windows.Controls;
using VisualApplicationFramework;
using VisualApplicationFramework.Wizard;

namespace Client.Modules.Users.Wizard
{
    public partial class Wizard_User : AncestralStepWizard
    {
        Client.Services.Service _service;

        TabItem _tabGeneral;
        PasswordBox _pswPassword;
        TextBox _txtName;
        TextBox _txtSurname;
        TextBox _txtUsername;
        TextBox _txtCell;
        TextBox _txtEmail;
        TextBox _txtInfo;
        Xceed.Wpf.Toolkit.DoubleUpDown _dblMaxDisOp;
        ComboBox _cmbUserLevel;
        Xceed.Wpf.Toolkit.CheckComboBox _cmbChkCashPrivilege;
        UserModel _currModel;

        /// <summary>
        /// A model with ID 0 is treated as new and gets the Empty step flag; any other ID adds
        /// HasTabServerMap.
        /// </summary>
        public Wizard_User(Client.Services.Service service, UserModel userModel, string title) : base((object)userModel, title, StepType.Normal | (userModel.ID == 0? StepType.Empty : StepType.HasTabServerMap))
        {
            this.InitializeComponent();
            _currModel = userModel;
            this._service = service;
        }
        protected override void AfterLoad(object sender, EventArgs e)
        {
            base.AfterLoad(sender, e);
            _txtName.Focus();
            // Cleared after the base load so the page starts out counting as unchanged.
            _currModel.IsChanged = false;
        }
        protected override void Drawing()
        {
            _tab = CiD.AddTabControl();
            this.Content = _tab;

            _tabGeneral = CiD.AddTabItem(_tab, _Labels.Labels.General);
            WrapPanel wrap = CiD.AddWrapPanel(_tabGeneral);
            _cmbUserLevel = CiD.AddComboBox(wrap, _Labels.Labels.UserLevel);
            CiD.AddSourceEnum(_cmbUserLevel, typeof(UserLevel));
            // The handler is attached before the edit values are loaded, so setting SelectedValue
            // below already fires it.
            _cmbUserLevel.SelectionChanged += cmbUserLevel_SelectionChanged;
            _txtUsername = CiD.AddTextBox(wrap, _Labels.Labels.User);
            _pswPassword= CiD.AddPasswordBox(wrap, _Labels.Labels.Password);
            _txtName = CiD.AddTextBox(wrap, _Labels.Labels.Name);
            _txtSurname = CiD.AddTextBox(wrap, _Labels.Labels.Surname);
            _txtCell = CiD.AddTextBox(wrap, _Labels.Labels.Cell);
            _txtEmail = CiD.AddTextBox(wrap, _Labels.Labels.Email);
            _txtInfo = CiD.AddTextBox(wrap, _Labels.Labels.Info);
            _cmbChkCashPrivilege = CiD.AddCheckComboBox(wrap, _Labels.Labels.CashPrivilege);
            // The returned source items are kept so the saved flag value can be mapped back to
            // combo items.
            var dataSourceCashPriviledges = CiD.AddSourceEnum(_cmbChkCashPrivilege, typeof(StandardHelper.Enum.CashPriviledge));
            _dblMaxDisOp = CiD.AddDoubleUpDown(wrap, _Labels.Labels.MaxDisOp);
            if (base.IsEdit)
            {
                _txtUsername.Text = _currModel.Username;
                // Setting the level fires cmbUserLevel_SelectionChanged, which resets privileges
                // and discount, so the stored discount and privileges must be applied after this
                // line or they would be overwritten.
                _cmbUserLevel.SelectedValue = (int)_currModel.UserLevel;
                _pswPassword.Password = _currModel.Password;
                _txtName.Text = _currModel.Name;
                _txtSurname.Text = _currModel.Surname;
                _txtCell.Text = _currModel.Cell;
                _txtEmail.Text = _currModel.Email;
                _txtInfo.Text = _currModel.Info;
                // The discount is rounded to two decimals for display, and null stays empty.
                _dblMaxDisOp.Value = (_currModel.MaxDiscountOperator != null) ? Math.Round(_currModel.MaxDiscountOperator.Value, 2) : (double?)null;
                _cmbChkCashPrivilege.SelectedItems.Clear();
                // Each enum item is selected when the stored flags contain it, so a combined value
                // selects several items.
                foreach (Common.Model.Internal.KeyValue item in dataSourceCashPriviledges)
                {
                    var cashPriviledge = (StandardHelper.Enum.CashPriviledge)item.Value;
                    if (_currModel.CashPriviledges.HasFlag(cashPriviledge))
                    {
                        _cmbChkCashPrivilege.SelectedItems.Add(item);
                    }
                }
            }
            // New users start with every cash privilege selected.
            if (this.IsEdit == false)
                _cmbChkCashPrivilege.SelectAll();

            // Only a master server fetches all slaves and draws the server map tab.
            if (GlobalProperty.Instance().Token.ServerType == ServerType.Master)
            {
                ServerSlaveModel[] serverSlaveModel = _service.GetServerSlaves(new ServerSlaveFilter(false, false) { All = true });
                base.DrawingTabServerMap(serverSlaveModel, _currModel, true);
            }
        }

        private void cmbUserLevel_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A null or non-convertible selection falls back to Operator through
            // GetValueOrDefault.
            if (IntExtender.ToEnumOrNull<UserLevel>(EnumsExtend.ToIntOrNull(_cmbUserLevel.SelectedValue)).GetValueOrDefault(UserLevel.Operator) == UserLevel.Operator)
            {
                _cmbChkCashPrivilege.SelectAll();
                _cmbChkCashPrivilege.IsEnabled = true;
                _dblMaxDisOp.IsEnabled = true;
                // The discount is cleared in both branches, so changing the level always drops any
                // typed value.
                _dblMaxDisOp.Value = null;
            }
            else
            {
                _cmbChkCashPrivilege.UnSelectAll();
                _cmbChkCashPrivilege.IsEnabled = false;
                _dblMaxDisOp.IsEnabled = false;
                _dblMaxDisOp.Value = null;
            }
        }
        /// <summary>
        /// Both step links return null, so this page is the wizard's only step.
        /// </summary>
        public override AncestralStepWizard GetNextStepPage()
        {
            return null;
        }
        public override AncestralStepWizard GetPreviousStepPage()
        {
            return null;
        }
        /// <summary>
        /// Checks run in order: username, name, password, then level. The first failure shows a
        /// notice and returns false before the model is touched. Surname, cell, email and info may
        /// be empty.
        /// </summary>
        public override bool Validate()
        {
            if (string.IsNullOrEmpty(_txtUsername.Text))
            {
                new PopUp(TypePopUp.Notify, _Labels.Labels.UsernameNotValid).ShowEx();
                return false;
            }
            if (string.IsNullOrEmpty(_txtName.Text))
            {
                new PopUp(TypePopUp.Notify, _Labels.Labels.NameNotValid).ShowEx();
                return false;
            }
            if (string.IsNullOrEmpty(_pswPassword.Password))
            {
                new PopUp(TypePopUp.Notify, _Labels.Labels.PasswordNotValid).ShowEx();
                return false;
            }
            if (_cmbUserLevel.SelectedValue == null)
            {
                new PopUp(TypePopUp.Notify, _Labels.Labels.UserLevelNotValid).ShowEx();
                return false;
            }
            // Enum.ToObject turns the boxed combo value into a UserLevel.
            _currModel.UserLevel = (UserLevel)Enum.ToObject(typeof(UserLevel), _cmbUserLevel.SelectedValue);
            _currModel.Username = _txtUsername.Text;
            _currModel.Password = _pswPassword.Password;
            _currModel.Name = _txtName.Text;
            _currModel.Surname = _txtSurname.Text;
            _currModel.Cell = _txtCell.Text;
            _currModel.Email = _txtEmail.Text;
            _currModel.Info = _txtInfo.Text;
            _currModel.MaxDiscountOperator = _dblMaxDisOp.Value;
            // The increment limit is not on the form and is always reset to null.
            _currModel.MaxIncrementOperator = null;
            // The selected items are OR-ed into one flag value, so items with values 1 and 4 give
            // 5, and no selection gives 0.
            StandardHelper.Enum.CashPriviledge flagCashPriviledges = 0;
            foreach (Common.Model.Internal.KeyValue item in _cmbChkCashPrivilege.SelectedItems)
            {
                var flag = (StandardHelper.Enum.CashPriviledge)item.Value;
                flagCashPriviledges |= flag;
            }
            _currModel.CashPriviledges = flagCashPriviledges;
            _currModel.UpdateBy = GlobalProperty.Instance().User;
            _currModel.UpdateDate = DateTime.Now;

            // The server map is written into the model before it becomes the result.
            base.SetServerMap(_currModel);

            base.ModelResult = _currModel;

            ((base.PageWizard) as PageWizard).RefreshView = true;
            return true;
        }
    }
}
