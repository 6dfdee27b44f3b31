/*
 * Edits the fields of one totem device model in a single-step wizard page, for both new and
 * existing devices. The constructor picks the step flags from the model's ID. Drawing builds the
 * form and fills it from the model when editing. Validate checks the required fields and writes
 * the form back into that same model instance. It then hands the model back through ModelResult
 * and asks the wizard page to refresh.
 */
using System;
using System.Windows.Controls;
using Common.Helper;
using Common.Helper.Extention;
using Common.Model;
using Common.Model.Filter;
using NerpLabels._Labels;
using VisualApplicationFramework;
using VisualApplicationFramework.Wizard;
using CashBarrierModel = Common.Model.CashBarrierModel;

namespace Client.Modules._RestaurantTotemDevices.Wizard
{
    public partial class Wizard_RestaurantTotemDevice : AncestralStepWizard
    {
        #region Variables

        private Services.Service _service;
        private CR_ClientManagerService.ClientManagerService _client;
        /// <summary>
        /// The model passed in is changed in place by Validate, so the caller's object holds the
        /// edits.
        /// </summary>
        private RestaurantTotemDeviceModel _currModel;

        private TabItem _tabGeneral;
        private TextBox _txtDeviceCode;
        private TextBox _txtHardwareId;
        private TextBox _txtDescription;
        private CheckBox _chkEnabled;
        private ComboBox _cmbCashBarrier;
        private CheckBox _chkAllowPayAtTill;

        #endregion

        #region Constructor

        /// <summary>
        /// A new model has ID 0, which adds StepType.None and leaves only General; any other ID
        /// adds Edit.
        /// </summary>
        public Wizard_RestaurantTotemDevice(Common.Model.RestaurantTotemDeviceModel model, string title, Services.Service service, CR_ClientManagerService.ClientManagerService client) : base(model, title,
            VisualApplicationFramework.Wizard.StepType.General | (model.ID == 0 ? VisualApplicationFramework.Wizard.StepType.None : VisualApplicationFramework.Wizard.StepType.Edit))
        {
            InitializeComponent();

            _currModel = model;
            _service = service;
            _client = client;
        }

        #endregion

        #region AbstractMethod

        protected override void Drawing()
        {
            _tab = CiD.AddTabControl(null, TabControlDictionary.Normal);
            Content = _tab;

            _tabGeneral = CiD.AddTabItem(_tab, Labels.General, TabItemDictionary.Normal);
            var wrapPanel = CiD.AddWrapPanel(_tabGeneral, WrapPanelDictionary.Normal);

            _txtDeviceCode = CiD.AddTextBox(wrapPanel, Labels.DeviceCode, TextBoxDictionary.Normal,
                LabelDictionary.NormalForWizardPage);
            _txtDeviceCode.Focus();

            _txtHardwareId = CiD.AddTextBox(wrapPanel, Labels.HardwareId, TextBoxDictionary.Normal,
                LabelDictionary.NormalForWizardPage);

            _txtDescription = CiD.AddTextBox(wrapPanel, Labels.Description, TextBoxDictionary.Normal,
                LabelDictionary.NormalForWizardPage);

            _chkEnabled = CiD.AddCheckBox(wrapPanel, Labels.Enabled, LabelDictionary.NormalForWizardPage,
                CheckBoxDictionary.Normal, true, false, false);

            _cmbCashBarrier = CiD.AddComboBox(wrapPanel, Labels.CashBarrier, LabelDictionary.NormalForWizardPage,
                ComboboxDictionary.Normal);

            // Cash barriers come from the service, with ID as the selected value and CashName as
            // the shown text; a null response leaves the combo without a source.
            CiD.AddSource(_cmbCashBarrier, _service.GetCashBarriers(new CashBarrierFilter(false, true))?.CashBarrierModels, "ID",
                "CashName");

            _chkAllowPayAtTill = CiD.AddCheckBox(wrapPanel, Labels.AllowPayAtTill, LabelDictionary.NormalForWizardPage,
                CheckBoxDictionary.Normal, true, false, false);

            if (IsEdit)
            {
                _txtDeviceCode.Text = _currModel.DeviceCode;
                _txtHardwareId.Text = _currModel.HardwareId;
                _txtDescription.Text = _currModel.Description;
                _chkEnabled.IsChecked = _currModel.Enabled;
                _cmbCashBarrier.SelectedValue = _currModel.CashBarrierId;
                _chkAllowPayAtTill.IsChecked = _currModel.AllowPayAtTill;
            }
            else
            {
                // A new device starts enabled; the pay-at-till box is left as created.
                _chkEnabled.IsChecked = true;
            }
        }

        public override AncestralStepWizard GetNextStepPage()
        {
            // Both step links return null, so the wizard has a single step.
            return null;
        }

        public override AncestralStepWizard GetPreviousStepPage()
        {
            return null;
        }

        public override bool Validate()
        {
            try
            {
                // DeviceCode and HardwareId are required; each failure shows an info popup and
                // returns false before the model is touched.
                if (_txtDeviceCode.Text.IsNullOrEmpties())
                {
                    new PopUp(TypePopUp.Info, Labels.DeviceCodeNotValid).ShowEx();
                    return false;
                }

                if (_txtHardwareId.Text.IsNullOrEmpties())
                {
                    new PopUp(TypePopUp.Info, Labels.HardwareIdNotValid).ShowEx();
                    return false;
                }

                _currModel.DeviceCode = _txtDeviceCode.Text;
                // Only HardwareId is trimmed, so "  A1  " is stored as "A1", while DeviceCode and
                // Description are kept as typed.
                _currModel.HardwareId = _txtHardwareId.Text.Trim();
                _currModel.Description = _txtDescription.Text;
                // An indeterminate checkbox counts as true for both Enabled and AllowPayAtTill.
                _currModel.Enabled = _chkEnabled.IsChecked ?? true;
                // No selected barrier gives a null CashBarrierId rather than 0.
                _currModel.CashBarrierId = _cmbCashBarrier.SelectedValue.ToLongOrNull();
                _currModel.AllowPayAtTill = _chkAllowPayAtTill.IsChecked ?? true;

                _currModel.UpdateBy = Common.GlobalProperties.GlobalProperty.Instance().User;
                _currModel.UpdateDate = DateTime.Now;

                ModelResult = _currModel;

                (PageWizard as PageWizard).RefreshView = true;

                return true;
            }
            catch (Exception ex)
            {
                // Any exception, including a null Text or PageWizard, is logged and reported as a
                // failed validation.
                Logger.Error(ex);
                return false;
            }
        }

        #endregion
    }
}
