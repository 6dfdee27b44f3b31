/*
 * Provides a single-step wizard page that edits one restaurant table device model. The constructor
 * picks insert or update mode from the model's ID. Drawing builds the form, loads the enabled
 * tables into a combo box and, when editing, fills the fields from the model. Validate checks the
 * required fields, writes the values back into the same model instance and hands it out as
 * ModelResult.
 */
using Client.Services;
using NerpLabels._Labels;
using System;
using System.Windows.Controls;
using VisualApplicationFramework;
using VisualApplicationFramework.Wizard;
using Common.Model;
using CR_ClientManagerService;
using Common.Helper;
using Common.Helper.Extention;
using Common.Model.Filter;
using TabControlDictionary = VisualApplicationFramework.TabControlDictionary;
using TabItemDictionary = VisualApplicationFramework.TabItemDictionary;
using WrapPanelDictionary = VisualApplicationFramework.WrapPanelDictionary;

namespace Client.Modules._RestaurantTableDevices.Wizard
{
    public partial class Wizard_RestaurantTableDevice : AncestralStepWizard
    {
        #region Property

        private Service _service;
        private ClientManagerService _client;
        private RestaurantTableDeviceModel _currModel;

        #endregion //Property

        #region Members

        private TabItem _tabGeneral;
        private TextBox _txtDeviceCode;
        private TextBox _txtHardwareId;
        private TextBox _txtDescription;
        private CheckBox _chkEnabled;
        private ComboBox _cmbTable;
        private CheckBox _chkShowPrices;
        private TextBox _txtPin;

        #endregion  //Members
        #region Constructor

        public Wizard_RestaurantTableDevice(RestaurantTableDeviceModel model, string title, Service service, ClientManagerService client)
            : base(model, title, StepType.Without | (model.ID == 0 ? StepType.Insert : StepType.Update))
        {
            InitializeComponent();
            _currModel = model;
            _service = service;
            _client = client;
        }

        #endregion //Constructor
        #region Protected

        protected override void Drawing()
        {
            _tab = CiD.AddTabControl(null, TabControlDictionary.Normal);
            Content = _tab;
            _tabGeneral = CiD.AddTabItem(_tab, Labels.General, TabItemDictionary.Normal);
            WrapPanel wrapPanel = CiD.AddWrapPanel(_tabGeneral, WrapPanelDictionary.Normal);
            _txtDeviceCode = CiD.AddTextBox(wrapPanel, Labels.DeviceCode, TextBoxDictionary.Normal, LabelDictionary.Column150);
            _txtDeviceCode.Focus();
            _txtHardwareId = CiD.AddTextBox(wrapPanel, Labels.HardwareId, TextBoxDictionary.Normal, LabelDictionary.Column150);
            _txtDescription = CiD.AddTextBox(wrapPanel, Labels.Description, TextBoxDictionary.Normal, LabelDictionary.Column150);
            _chkEnabled = CiD.AddCheckBox(wrapPanel, Labels.Enabled, LabelDictionary.Column150, CheckBoxDictionary.Normal, true, false, false);
            _cmbTable = CiD.AddComboBox(wrapPanel, Labels.RestaurantTable, LabelDictionary.Column150, ComboboxDictionary.Medium);
            // Only enabled tables are listed, with ID as value and Table as text. A device whose
            // stored table is not enabled finds no matching item, shows no selection and must be
            // given another table before Validate passes.
            CiD.AddSource(_cmbTable, _service.GetRestaurantTables(new RestaurantTablesFilter("", null, false, true) { Enabled = true }), "ID", "Table");
            _chkShowPrices = CiD.AddCheckBox(wrapPanel, Labels.ShowPrices, LabelDictionary.Column150, CheckBoxDictionary.Normal, true, false, false);
            _txtPin = CiD.AddTextBox(wrapPanel, Labels.DevicePin, TextBoxDictionary.Normal, LabelDictionary.Column150);

            if (IsEdit)
            {
                _txtDeviceCode.Text = _currModel.DeviceCode;
                _txtHardwareId.Text = _currModel.HardwareId;
                _txtDescription.Text = _currModel.Description;
                _chkEnabled.IsChecked = _currModel.Enabled;
                _cmbTable.SelectedValue = _currModel.TableId;
                _chkShowPrices.IsChecked = _currModel.ShowPrices;
                _txtPin.Text = _currModel.Pin;
            }
            else
            {
                // New devices start enabled; the other fields start empty.
                _chkEnabled.IsChecked = true;
            }
        }

        /// <summary>
        /// Returning null for both the next and the previous page keeps the wizard to this one
        /// step.
        /// </summary>
        public override AncestralStepWizard GetNextStepPage()
        {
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
                // The checks run in order and the first failure shows its error and stops, so the
                // model is changed only when every check passes.
                if (_txtDeviceCode.Text.IsNullOrEmpties())
                {
                    new PopUp(TypePopUp.Error, Labels.DeviceCodeNotValid).ShowEx();
                    return false;
                }

                if (_txtHardwareId.Text.IsNullOrEmpties())
                {
                    new PopUp(TypePopUp.Error, Labels.HardwareIdNotValid).ShowEx();
                    return false;
                }

                // No selection or a non-numeric value becomes null, then 0, and fails the check,
                // just like an ID of 0 or below.
                if ((_cmbTable.SelectedValue.ToLongOrNull() ?? 0) <= 0)
                {
                    new PopUp(TypePopUp.Error, Labels.TableRequiredForDevice).ShowEx();
                    return false;
                }

                _currModel.DeviceCode = _txtDeviceCode.Text;
                // Only the hardware id is trimmed; the device code and the other texts are stored
                // as typed.
                _currModel.HardwareId = _txtHardwareId.Text.Trim();
                _currModel.Description = _txtDescription.Text;
                _currModel.Enabled = _chkEnabled.IsChecked ?? true;
                _currModel.TableId = _cmbTable.SelectedValue.ToLongOrNull() ?? 0;
                _currModel.ShowPrices = _chkShowPrices.IsChecked ?? false;
                _currModel.Pin = _txtPin.Text;
                // Every successful save stamps the current user and the local time as the last
                // update.
                _currModel.UpdateBy = Common.GlobalProperties.GlobalProperty.Instance().User;
                _currModel.UpdateDate = DateTime.Now;

                // The instance passed to the constructor is changed in place and becomes the
                // wizard's result.
                ModelResult = _currModel;
                (PageWizard as PageWizard).RefreshView = true;
                return true;
            }
            catch (Exception ex)
            {
                // Any exception is logged and reported as a failed validation, so the dialog does
                // not accept the input.
                Logger.Error(ex);
                return false;
            }
        }

        #endregion //Protected
    }
}
