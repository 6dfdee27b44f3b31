/*
 * Edits one restaurant printer record on a single wizard page. Drawing builds a tab of input
 * controls, then fills them from the model when editing or with defaults otherwise. The
 * connection-type combo box switches which connection fields can be edited. Validate stops at the
 * first bad value with an error popup and returns false. Otherwise it writes the entries back into
 * the same model instance, stamps the user and time, and publishes that model as the wizard
 * result. Both next and previous pages are null, so no other step follows or precedes this page.
 */
using Client.Services;
using Common.Helper.Extention;
using Common.Model;
using NerpLabels._Labels;
using StandardHelper.Enum;
using System;
using System.Windows;
using System.Windows.Controls;
using VisualApplicationFramework;
using VisualApplicationFramework.Wizard;

namespace Client.Modules._RestaurantPrinters.Wizard
{
    public partial class Wizard_RestaurantPrinter : AncestralStepWizard
    {
        private Service _service;
        private RestaurantPrinterModel _currModel;
        private TabItem _tabGeneral;
        private TextBox _txtPrinter;
        private TextBox _txtAddress;
        private ComboBox _cmbContext;
        private ComboBox _cmbConnectionType;
        private TextBox _txtPrinterPath;
        private Xceed.Wpf.Toolkit.IntegerUpDown _intPort;
        private CheckBox _chkEnabled;

        public Wizard_RestaurantPrinter(RestaurantPrinterModel model, string title, Service service)
            : base(model, title, StepType.OnlyNext | (model.ID == 0 ? StepType.None : StepType.End))
        {
            InitializeComponent();
            this._currModel = model;
            this._service = service;
        }

        protected override void Drawing()
        {
            _tab = CiD.AddTabControl();
            this.Content = _tab;

            this._tabGeneral = CiD.AddTabItem(_tab, Labels.General);
            var wpTrabGeneral = CiD.AddWrapPanel(this._tabGeneral);

            this._txtPrinter = CiD.AddTextBox(wpTrabGeneral, Labels.RestaurantPrinters);
            this._txtPrinter.Focus();

            this._cmbContext = CiD.AddComboBox(wpTrabGeneral, Labels.PrinterContext);
            CiD.AddSourceEnum(this._cmbContext, typeof(Common.Enum.PrinterContext));

            this._cmbConnectionType = CiD.AddComboBox(wpTrabGeneral, Labels.ConnectionType);
            CiD.AddSourceEnum(this._cmbConnectionType, typeof(PrinterConnectionType));
            // The handler is attached before the address, port and path controls exist, but it
            // first runs when SelectedValue is set further down, after all of them are created.
            // Moving that assignment above their creation would make the handler touch null
            // fields.
            this._cmbConnectionType.SelectionChanged += (s, e) => updateConnectionFields();

            this._txtAddress = CiD.AddTextBox(wpTrabGeneral, Labels.IpAddress);
            this._intPort = CiD.AddIntegerUpDownBase(wpTrabGeneral, Labels.Port);
            // The port box accepts 0 through 65535, but Validate still rejects 0 for address
            // connections.
            this._intPort.Minimum = 0;
            this._intPort.Maximum = 65535;
            this._txtPrinterPath = CiD.AddTextBox(wpTrabGeneral, Labels.PrinterPath);
            this._chkEnabled = CiD.AddCheckBox(wpTrabGeneral, Labels.Enabled, isChecked: true);

            if (IsEdit)
            {
                this._txtPrinter.Text = _currModel.Printer;
                this._cmbContext.SelectedValue = _currModel.Context.ToInt();
                this._cmbConnectionType.SelectedValue = _currModel.ConnectionType.ToInt();
                this._txtAddress.Text = _currModel.Address;
                this._txtPrinterPath.Text = _currModel.PrinterPath;
                this._intPort.Value = _currModel.Port;
                this._chkEnabled.IsChecked = _currModel.Enabled;
            }
            else
            {
                // New records default to the Line context, an address connection, port 9100 and
                // enabled.
                this._cmbContext.SelectedValue = Common.Enum.PrinterContext.Line.ToInt();
                this._cmbConnectionType.SelectedValue = PrinterConnectionType.Address.ToInt();
                this._intPort.Value = 9100;
                this._chkEnabled.IsChecked = true;
            }

            // Called directly so the enabled states match the initial selection even if assigning
            // SelectedValue raised no SelectionChanged.
            updateConnectionFields();
        }

        private void updateConnectionFields()
        {
            // Any selection other than USB counts as address mode, which enables address and port
            // and disables the path.
            var usbMode = this._cmbConnectionType.SelectedValue.ToInt() == PrinterConnectionType.USB.ToInt();
            this._txtAddress.IsEnabled = !usbMode;
            this._intPort.IsEnabled = !usbMode;
            this._txtPrinterPath.IsEnabled = usbMode;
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
                if (this._txtPrinter.Text.IsNullOrEmpties())
                {
                    new PopUp(TypePopUp.Error, Labels.RestaurantPrinterNotValid).ShowEx();
                    return false;
                }

                // The combo value is read once here and reused below, both for the required-field
                // check and for the stored fields.
                var connectionType = this._cmbConnectionType.SelectedValue.ToInt().ToEnum<PrinterConnectionType>();
                if (connectionType == PrinterConnectionType.USB)
                {
                    if (this._txtPrinterPath.Text.IsNullOrEmpties())
                    {
                        new PopUp(TypePopUp.Error, Labels.PrinterPathNotValid).ShowEx();
                        return false;
                    }
                }
                else if (this._txtAddress.Text.IsNullOrEmpties() || (this._intPort.Value ?? 0) <= 0)
                {
                    new PopUp(TypePopUp.Error, Labels.PrinterAddressNotValid).ShowEx();
                    return false;
                }

                this._currModel.Printer = this._txtPrinter.Text;
                this._currModel.Context = this._cmbContext.SelectedValue.ToInt().ToEnum<Common.Enum.PrinterContext>();
                this._currModel.ConnectionType = connectionType;
                // Only the field that matches the connection type is kept, and the other is
                // nulled, so a value typed before switching type is dropped; Port is saved in both
                // modes.
                this._currModel.Address = connectionType == PrinterConnectionType.USB ? null : this._txtAddress.Text;
                this._currModel.PrinterPath = connectionType == PrinterConnectionType.USB ? this._txtPrinterPath.Text : null;
                this._currModel.Port = this._intPort.Value ?? 0;
                // An indeterminate checkbox (null) is saved as enabled.
                this._currModel.Enabled = this._chkEnabled.IsChecked ?? true;
                this._currModel.UpdateBy = Common.GlobalProperties.GlobalProperty.Instance().User;
                this._currModel.UpdateDate = DateTime.Now;

                // The edited model becomes the wizard result, and the owning page wizard is
                // flagged to refresh its view.
                this.ModelResult = this._currModel;
                (this.PageWizard as VisualApplicationFramework.PageWizard).RefreshView = true;
                return true;
            }
            catch (Exception ex)
            {
                // Any exception during checking or copying is logged and fails validation without
                // a popup, so the model may already hold some of the new values.
                Common.Helper.Logger.Error(ex);
                return false;
            }
        }
    }
}
