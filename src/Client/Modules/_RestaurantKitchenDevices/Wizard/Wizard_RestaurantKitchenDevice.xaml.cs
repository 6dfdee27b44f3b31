/*
 * Provides a single-form wizard step that creates or edits one kitchen device model. Drawing
 * builds the fields, loads the enabled printers into the kitchen station combo and, in edit mode,
 * fills everything from the model. Validate checks the two required codes and then writes the form
 * values back into the same model instance the caller passed in. It sets that instance as
 * ModelResult. There are no other steps, so Validate is the only point where data leaves the form.
 */
using Client.Services;
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using Common.Helper;
using Common.Helper.Extention;
using _Labels = NerpLabels._Labels.Labels;
using Common.Model;
using Common.Model.Filter;
using CR_ClientManagerService;
using VisualApplicationFramework;

namespace Client.Modules._RestaurantKitchenDevices.Wizard
{
    public partial class Wizard_RestaurantKitchenDevice : VisualApplicationFramework.AncestralStepWizard
    {
        private Services.Service _service = null;
        private CR_ClientManagerService.ClientManagerService _client;

        private RestaurantKitchenDeviceModel _currModel = null;

        private TabItem _tabGeneral = null;
        private TextBox _txtDeviceCode = null;
        private TextBox _txtHardwareId = null;
        private TextBox _txtDescription = null;
        private CheckBox _chkEnabled = null;
        private ComboBox _cmbPrinter = null;
        /// <summary>
        /// Holds the model's PrinterId when that printer is not in the loaded list, for example a
        /// printer that has since been disabled, so saving without touching the combo keeps it.
        /// </summary>
        private long? _unlistedPrinterId = null;

        /// <summary>
        /// The step type is EDIT when the model's ID is non-zero and NEW for ID 0.
        /// </summary>
        public Wizard_RestaurantKitchenDevice(RestaurantKitchenDeviceModel model, string title, Services.Service service, CR_ClientManagerService.ClientManagerService client)
            : base(model, title, VisualApplicationFramework.Wizard.StepType.SINGLE_FORM | (model.ID != 0 ? VisualApplicationFramework.Wizard.StepType.EDIT : VisualApplicationFramework.Wizard.StepType.NEW))
        {
            InitializeComponent();
            _currModel = model;
            _service = service;
            _client = client;
        }

        protected override void Drawing()
        {
            this._tab = CiD.AddTabControl(null);
            this.Content = this._tab;

            _tabGeneral = this._tab.AddTabItem(_Labels.General);
            var bar = _tabGeneral.AddWrapPanel(WrapPanelDictionary.FORM);

            _txtDeviceCode = bar.AddTextBox(_Labels.DeviceCode);
            _txtDeviceCode.Focus();
            _txtHardwareId = bar.AddTextBox(_Labels.HardwareId);
            _txtDescription = bar.AddTextBox(_Labels.Description);
            _chkEnabled = bar.AddCheckBox(_Labels.Enabled);

            // ComboBox stazioni cucina: carica solo stampanti abilitate
            _cmbPrinter = bar.AddComboBox(_Labels.KitchenStation);
            var printers = _service.GetRestaurantPrinters(new RestaurantPrintersFilter("", null, false, true)
            {
                Enabled = true // Solo stampanti abilitate
            });
            // Printers bind with ID as the selected value and the Printer property as the
            // displayed text.
            _cmbPrinter.AddSource(printers, "ID", "Printer");

            // Carica dati se in modalità edit
            if (IsEdit)
            {
                _txtDeviceCode.Text = _currModel.DeviceCode;
                _txtHardwareId.Text = _currModel.HardwareId;
                _txtDescription.Text = _currModel.Description;
                _chkEnabled.IsChecked = _currModel.Enabled;
                // If PrinterId matches no listed ID, SelectedValue stays null and the ID is
                // remembered. For example, PrinterId 7 with only printers 3 and 5 listed stores 7
                // in _unlistedPrinterId.
                _cmbPrinter.SelectedValue = _currModel.PrinterId;
                if (_cmbPrinter.SelectedValue == null)
                    _unlistedPrinterId = _currModel.PrinterId;
            }
            else
            {
                // A new device starts enabled.
                _chkEnabled.IsChecked = true;
            }
        }

        public override AncestralStepWizard GetNextStepPage()
        {
            // Single form: there is no next or previous step.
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
                // Validazione: DeviceCode obbligatorio
                if (_txtDeviceCode.Text.IsNullOrEmpties())
                {
                    new PopUp(TypePopUp.WARNING, _Labels.DeviceCodeNotValid).ShowEx();
                    return false;
                }

                // Validazione: HardwareId obbligatorio
                if (_txtHardwareId.Text.IsNullOrEmpties())
                {
                    new PopUp(TypePopUp.WARNING, _Labels.HardwareIdNotValid).ShowEx();
                    return false;
                }

                _currModel.DeviceCode = _txtDeviceCode.Text;
                // Only HardwareId is trimmed; DeviceCode and Description are stored exactly as
                // typed.
                _currModel.HardwareId = _txtHardwareId.Text.Trim();
                _currModel.Description = _txtDescription.Text;
                // An indeterminate checkbox is saved as enabled.
                _currModel.Enabled = _chkEnabled.IsChecked.GetValueOrDefault(true);
                // An empty selection keeps a printer that is no longer listed; otherwise it
                // becomes a null PrinterId, so the device has no kitchen station assigned.
                _currModel.PrinterId = _cmbPrinter.SelectedValue.ToLongOrNull() ?? _unlistedPrinterId;

                // Each save stamps the current global user and local time.
                _currModel.UpdateBy = Common.GlobalProperties.GlobalProperty.Instance().User;
                _currModel.UpdateDate = DateTime.Now;

                // The same object passed to the constructor is returned as the result, so the
                // caller's model instance is changed as well.
                ModelResult = _currModel;
                (PageWizard as PageWizard).RefreshView = true;

                return true;
            }
            catch (Exception e)
            {
                // Any exception is logged and reported as a failed validation, the same result as
                // a missing required field.
                Logger.Error(e);
                return false;
            }
        }
    }
}
