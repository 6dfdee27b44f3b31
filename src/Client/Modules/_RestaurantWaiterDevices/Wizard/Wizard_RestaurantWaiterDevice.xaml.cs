/*
 * Edits a single waiter device in a one-step wizard. Drawing builds the form and fills it from the
 * model when editing, and Validate checks the required fields and writes the form back into that
 * same model. The step type gains Update only when the model ID is nonzero, so a model with ID 0
 * opens as an add. GetNextStepPage and GetPreviousStepPage return null, so there is no other step.
 * The shared Service supplies the enabled halls shown in the default hall combo.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;

using VisualApplicationFramework;
using VisualApplicationFramework.Wizard;
using Common.Model;
using Common.Model.Filter;
using Common.Helper.Extention;
using Client.Services;
using CR_ClientManagerService;

namespace Client.Modules._RestaurantWaiterDevices.Wizard
{
    public partial class Wizard_RestaurantWaiterDevice : AncestralStepWizard
    {
        private Service _service;
        private ClientManagerService _client;
        private RestaurantWaiterDeviceModel _currModel;

        #region Components
        private TabItem _tabGeneral;

        private TextBox _txtDeviceCode;
        private TextBox _txtHardwareId;
        private TextBox _txtDescription;
        private CheckBox _chkEnabled;
        private ComboBox _cmbDefaultHall;
        /// <summary>
        /// Holds the edited device's DefaultHallId when the combo could not select it. It stays
        /// null for new devices and for halls that are listed.
        /// </summary>
        private long? _unlistedHallId;
        #endregion

        public Wizard_RestaurantWaiterDevice(RestaurantWaiterDeviceModel model, string title,
             Service service, ClientManagerService client) : base(model, title, StepType.Information | (model.ID == 0 ? StepType.None : StepType.Update))
        {
            InitializeComponent();
            _currModel = model;
            _service = service;
            _client = client;
        }

        #region Step Definition
        protected override void Drawing()
        {
            _tab = CiD.AddTabControl(null, TabControlDictionary.Normal);
            Content = _tab;

            _tabGeneral = CiD.AddTabItem(_tab, NerpLabels._Labels.Labels.General, TabItemDictionary.MeduimSize);
            WrapPanel wrapPanel = CiD.AddWrapPanel(_tabGeneral, WrapPanelDictionary.Normal);

            _txtDeviceCode = CiD.AddTextBox(wrapPanel, NerpLabels._Labels.Labels.DeviceCode, TextBoxDictionary.Normal, LabelDictionary.TwoLongMargin);
            // The device code box takes focus as soon as it is built, so typing starts in the
            // first required field.
            _txtDeviceCode.Focus();
            _txtHardwareId = CiD.AddTextBox(wrapPanel, NerpLabels._Labels.Labels.HardwareId, TextBoxDictionary.Normal, LabelDictionary.TwoLongMargin);
            _txtDescription = CiD.AddTextBox(wrapPanel, NerpLabels._Labels.Labels.Description, TextBoxDictionary.Normal, LabelDictionary.TwoLongMargin);
            _chkEnabled = CiD.AddCheckBox(wrapPanel, NerpLabels._Labels.Labels.Enabled, LabelDictionary.TwoLongMargin, CheckBoxDictionary.Normal);
            _cmbDefaultHall = CiD.AddComboBox(wrapPanel, NerpLabels._Labels.Labels.DefaultHall, LabelDictionary.TwoLongMargin, ComboboxDictionary.Normal);
            // Only enabled halls are offered. When editing a device whose default hall is now
            // disabled, SelectedValue finds no match, the combo stays empty, and saving then
            // keeps DefaultHallId.
            CiD.AddSource(_cmbDefaultHall, _service.GetRestaurantHalls(new RestaurantHallsFilter("", null, false, true) { Enabled = true }), "ID", "Hall");

            // When editing, every field is filled from the model. A new device starts enabled,
            // with empty text boxes and no hall selected.
            if (IsEdit)
            {
                _txtDeviceCode.Text = _currModel.DeviceCode;
                _txtHardwareId.Text = _currModel.HardwareId;
                _txtDescription.Text = _currModel.Description;
                _chkEnabled.IsChecked = _currModel.Enabled;
                _cmbDefaultHall.SelectedValue = _currModel.DefaultHallId;
                // SelectedValue is still null here either when the model has no hall or when its
                // hall is not in the list. In both cases the model's DefaultHallId is kept in
                // _unlistedHallId.
                if (_cmbDefaultHall.SelectedValue == null)
                    _unlistedHallId = _currModel.DefaultHallId;
            }
            else
            {
                _chkEnabled.IsChecked = true;
            }
        }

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
                // The required fields are checked in order, so only the first missing one triggers
                // a warning, and the model is left unchanged until both pass.
                if (_txtDeviceCode.Text.IsNullOrEmpties())
                {
                    new PopUp(TypePopUp.Warning, NerpLabels._Labels.Labels.DeviceCodeNotValid).ShowEx();
                    return false;
                }
                if (_txtHardwareId.Text.IsNullOrEmpties())
                {
                    new PopUp(TypePopUp.Warning, NerpLabels._Labels.Labels.HardwareIdNotValid).ShowEx();
                    return false;
                }

                _currModel.DeviceCode = _txtDeviceCode.Text;
                // Only the hardware id is trimmed, so " AB12 " is stored as "AB12", while the
                // device code and description are stored exactly as typed.
                _currModel.HardwareId = _txtHardwareId.Text.Trim();
                _currModel.Description = _txtDescription.Text;
                // The checkbox has no third state here, but a null value would still be stored as
                // enabled.
                _currModel.Enabled = _chkEnabled.IsChecked.GetValueOrDefault(true);
                // No hall selected keeps a hall that is no longer listed; otherwise it gives a
                // null DefaultHallId.
                _currModel.DefaultHallId = _cmbDefaultHall.SelectedValue.ToLongOrNull() ?? _unlistedHallId;
                // The current user and the local time are stamped on every successful validation,
                // for adds and edits alike.
                _currModel.UpdateBy = Common.GlobalProperties.GlobalProperty.Instance().User;
                _currModel.UpdateDate = DateTime.Now;
                // ModelResult and RefreshView are set only after every field has been written, so
                // the page never receives a half-filled model.
                ModelResult = _currModel;
                (PageWizard as PageWizard).RefreshView = true;
                return true;
            }
            catch (Exception ex)
            {
                // Any exception while copying the fields is logged and reported as a failed
                // validation, without a popup.
                Common.Helper.Logger.Error(ex);
                return false;
            }
        }
        #endregion
    }
}
