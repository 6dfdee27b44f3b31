/*
 * Provides a one-page wizard step for creating or editing a cash barrier record. The constructor
 * stores the model and the service. Drawing builds a General tab whose inputs are two-way bound to
 * that model, and on a master server it also adds a server-map tab listing every slave server.
 * AfterLoad focuses the name box and marks the model unchanged. Validate checks the required
 * fields, stamps the updating user and time, writes back the server map and hands the model to the
 * wizard as its result.
 */
using Common;
using Common.BindingConverter;
using Common.Enum;
using Common.GlobalProperties;
using Common.Helper;
using Common.Helper.Extention;
using Common.Model;
using Common.Model.Filter;
using Client.Services;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using VisualApplicationFramework;
using VisualApplicationFramework.Wizard;
using Xceed.Wpf.Toolkit;
using NerpLabels._Labels;
using System.Windows.Data;
using Xceed.Wpf.Toolkit.Primitives;

namespace Client.Modules._CashBarriers.Wizard
{
    /// <summary>
    /// Interaction logic for Wizard_CashBarrier.xaml
    /// </summary>
    public partial class Wizard_CashBarrier : AncestralStepWizard
    {
        #region - Declarations -

        private TextBox _txtCashName;
        private TextBox _txtAddress;
        private TextBox _txtDescription;
        private TextBox _txtSerialNo;
        private ComboBox _cmbCashType;
        private ComboBox _cmbWarehouse;
        private CheckBox _chkEnabled;
        private IntegerUpDown _intCashCode;
        private CashBarrierModel _currModel;
        private Service _service;
        private TabItem _tabGeneral;

        #endregion

        #region - Constructor 1 -

        /// <summary>
        /// The step type always includes First. A model with ID 0 combines it with None, and any
        /// other ID combines it with Last.
        /// </summary>
        public Wizard_CashBarrier(CashBarrierModel cashBarrierModel, string title, Service service)
            : base(cashBarrierModel, title, StepType.First | (cashBarrierModel.ID == 0L ? StepType.None : StepType.Last))
        {
            InitializeComponent();

            _service = service;
            _currModel = cashBarrierModel;
        }

        #endregion

        #region - Overriders -

        protected override void AfterLoad(object sender, EventArgs e)
        {
            base.AfterLoad(sender, e);
            _txtCashName.Focus();
            // Cleared after the base load and focus, so the page opens with the model counted as
            // unedited.
            _currModel.IsChanged = false;
        }

        protected override void Drawing()
        {
            //Tab
            _tab = CiD.AddTabControl();
            this.Content = _tab;

            //Tab : General
            _tabGeneral = CiD.AddTabItem(_tab, Labels.General);
            WrapPanel wrapGeneral = CiD.AddWrapPanel(_tabGeneral);
            _txtCashName = CiD.AddTextBox(wrapGeneral, Labels.CashName);
            CiD.AddBinding(_txtCashName, "CashName", TextBox.TextProperty, _currModel, BindingMode.TwoWay);
                
            _cmbCashType = CiD.AddComboBox(wrapGeneral, Labels.CashType);
            CiD.AddSourceEnum(_cmbCashType, typeof(CashType));
            // The enum converter translates between the model's CashType value and the combo's
            // selected item in both directions.
            CiD.AddBinding(_cmbCashType, "CashType", Selector.SelectedValueProperty, _currModel, BindingMode.TwoWay, new BindConvEnumCmb(typeof(CashType)));
            
            _txtAddress = CiD.AddTextBox(wrapGeneral, Labels.Address);
            CiD.AddBinding(_txtAddress, "Address", TextBox.TextProperty, _currModel, BindingMode.TwoWay);

            _cmbWarehouse = CiD.AddComboBox(wrapGeneral, Labels.Warehouse);
            CiD.AddSource(_cmbWarehouse, _service.GetWarehouses(), "ID", "Warehouse");
            // The combo's SelectedValue is bound to the model's _WarehouseId. A null SelectedValue
            // therefore means no warehouse is chosen, which Validate rejects.
            CiD.AddBinding(_cmbWarehouse, "_WarehouseId", Selector.SelectedValueProperty, _currModel, BindingMode.TwoWay);

            _chkEnabled = CiD.AddCheckBox(wrapGeneral, Labels.Enabled);
            _chkEnabled.IsChecked = true;
            CiD.AddBinding(_chkEnabled, "Enabled", ToggleButton.IsCheckedProperty, _currModel, BindingMode.TwoWay);

            _txtDescription = CiD.AddTextBox(wrapGeneral, Labels.Description);
            CiD.AddBinding(_txtDescription, "Description", TextBox.TextProperty, _currModel, BindingMode.TwoWay);

            _txtSerialNo = CiD.AddTextBox(wrapGeneral, Labels.SerialNo);
            CiD.AddBinding(_txtSerialNo, "SerialNo", TextBox.TextProperty, _currModel, BindingMode.TwoWay);

            _intCashCode = CiD.AddIntegerUpDownBase(wrapGeneral, Labels.CashCode);
            CiD.AddBinding(_intCashCode, "CashCode", UpDownBase<int?>.ValueProperty, _currModel, BindingMode.TwoWay);

            //Tab : Server
            if (GlobalProperty.Instance().Token.ServerType == ServerType.Master)
            {
                // Slave servers are loaded only when the current token belongs to a master server.
                // The tab drawn from them is read back by SetServerMap in Validate.
                var infoServerSlave = _service.GetServerSlaves(new ServerSlaveFilter() { All = true });
                DrawingTabServerMap(infoServerSlave, _currModel, true);
            }
        }

        /// <summary>
        /// Returning null from both navigation methods leaves this page as the only step.
        /// </summary>
        public override AncestralStepWizard GetNextStepPage() => null;

        public override AncestralStepWizard GetPreviousStepPage() => null;

        /// <summary>
        /// Checks run in the order name, type, warehouse. The first failure shows a warning and
        /// returns false, leaving ModelResult untouched.
        /// </summary>
        public override bool Validate()
        {
            try
            {
                //Validation
                if (_txtCashName.Text.IsNullOrEmpties())
                {
                    new PopUp(TypePopUp.WARNING, Labels.CashNameNotValid).ShowEx();
                    return false;
                }
                if (_cmbCashType.SelectedValue == null)
                {
                    new PopUp(TypePopUp.WARNING, Labels.CashTypeNotValid).ShowEx();
                    return false;
                }  
                if (_cmbWarehouse.SelectedValue == null)
                {
                    new PopUp(TypePopUp.WARNING, Labels.WarehouseNotValid).ShowEx();
                    return false;
                }

                // The audit stamp is applied only after every required field has passed.
                _currModel.UpdateBy = GlobalProperty.Instance().User;
                _currModel.UpdateDate = DateTime.Now;

                SetServerMap(_currModel);
                // The same model instance becomes the wizard result, and RefreshView is set on the
                // owning PageWizard.
                ModelResult = _currModel;
                (PageWizard as PageWizard).RefreshView = true;

                return true;
            }
            catch (Exception ex)
            {
                // Any exception during validation is logged and reported as a failed step instead
                // of being rethrown.
                Logger.Error(ex, 1000);
                return false;
            }
        }

        #endregion
    }
}
