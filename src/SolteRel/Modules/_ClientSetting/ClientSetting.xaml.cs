/*
 * A settings page that edits the client configuration held in the ConfigurationSetup singleton. On
 * load it builds a strip of three buttons and a tab control with general and peripheral tabs, and
 * fills each control from the singleton's current values. Saving runs validate, copies every
 * control back into the singleton with fallback values for empty numeric fields, then calls
 * ClientSettings.SaveClientSetting. The export button asks the service for content for the
 * selected device type, writes it to the export file path and runs the export command if that file
 * exists. All controls are created in AfterLoad, so save and export depend on it having run first.
 */
using Common.Enum;
using Common.GlobalProperties;
using Common.Helper;
using Common.Helper.Extention;
using Common.Model.Filter;
using Common.Service.ServiceModel.Items;
using NerpLabels._Labels;
using StandardHelper.Enum;
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using VisualApplicationFramework;
using Xceed.Wpf.Toolkit;
using CashBarrierModel = Common.Model.CashBarrierModel;

namespace SolteRel.Modules._ClientSetting
{
    /// <summary>
    /// Logica di interazione per ClientSetting.xaml
    /// </summary>
    public partial class ClientSetting : PageAncestral
    {
        #region Fields

        private TabControl _tab;
        private TabItem _tabGeneralSetting;
        private TabItem _tabPeripherals;
        private ComboBox _cmbCashBarrier;
        private ComboBox _cmbCashRtModel;
        private ComboBox _cmbPosType;
        private TextBox _txtCashRtIp;
        private TextBox _txtPosIp;
        private TextBox _txtPosIdTerminal;
        private TextBox _txtPosIdCash;
        private IntegerUpDown _intCashRtPort;
        private IntegerUpDown _intPosPort;
        private IntegerUpDown _intPosTimeout;
        private CheckBox _chkCashRtWithCashDrawer;
        private CheckBox _chkPosEnabled;
        private CheckBox _chkPosExternalTicket;
        private CheckBox _chkPrintOrderRecapOnSplit;
        private Button _btnSave;
        private Button _btnClose;
        private IntegerUpDown _intStepSend;
        private IntegerUpDown _intComunicationPort;
        private TextBox _txtDeviceImportCommandPath;
        private TextBox _txtDeviceImportFilePath;
        private TextBox _txtDeviceExportCommandPath;
        private TextBox _txtDeviceExportFilePath;
        private ComboBox _cmbDefaultLanguage;
        private ComboBox _cmbDeviceImportType;
        private Button _btnExportToDevice;
        /// <summary>
        /// Built in the constructor around _client and used for both the cash barrier lookup and
        /// the device export request.
        /// </summary>
        private Client.Services.Service _service;
        private CR_ClientManagerService.ClientManagerService _client;
        private bool isStartup;

        #endregion Fields

        #region Instance Management

        /// <summary>
        /// InitializeComponent runs before SuperMain and the TopBlock access, so the named blocks
        /// from the XAML exist when they are touched.
        /// </summary>
        public ClientSetting(string namePage, CR_ClientManagerService.ClientManagerService client) : base(namePage)
        {
            this.InitializeComponent();

            _client = client;
            _service = new Client.Services.Service(_client);
            SuperMain(this, Labels.ClientSetting, Labels.ClientSetting_Img);
            this.TopBlock.LastChildFill = true;
        }

        #endregion Instance Management

        #region Methods

        /// <summary>
        /// The button strip is added to DetailBlock before the tab control. With LastChildFill set,
        /// the DockPanel lets its last child, the tab control, fill the space left under the
        /// top-docked strip.
        /// </summary>
        protected override void AfterLoad(object sender, System.EventArgs e)
        {
            base.AfterLoad(sender, e);

            DockPanel mainObject = DetailBlock;
            mainObject.LastChildFill = true;
            createButton(mainObject);

            drawing();
            isStartup = false;
        }

        /// <summary>
        /// Wraps the buttons in a vertical scroll viewer docked to the top. The click handlers are
        /// attached here, so the buttons work only after AfterLoad has run.
        /// </summary>
        private void createButton(DockPanel mainObject)
        {
            ScrollViewer sw = mainObject.AddScrollView(ScrollViewDictionary.Vertical);

            var pnl = sw.AddStackPanel(StackPanelDictionary.BigItems | StackPanelDictionary.WrapPanel).AddWrapPanel(WrapPanelDictionary.SummaryStyle);
            DockPanel.SetDock(sw, Dock.Top);

            _btnSave = pnl.AddButton(Labels.Save, Labels.Save_Img, ButtonDictionary.Small | ButtonDictionary.SummaryStyle);
            _btnSave.Click += _btnSave_Click;
            _btnExportToDevice = pnl.AddButton(Labels.ExportToDevice, Labels.ExportToDevice_Img, ButtonDictionary.Small | ButtonDictionary.SummaryStyle);
            _btnExportToDevice.Click += btnExportToDevice_Click;
            _btnClose = pnl.AddButton(Labels.Close, Labels.Close_Img, ButtonDictionary.Small | ButtonDictionary.SummaryStyle);
            _btnClose.Click += _btnClose_Click;
        }

        /// <summary>
        /// _tab must be assigned before the two drawing methods run, since both call
        /// _tab.AddTabItem. General settings are drawn before peripherals.
        /// </summary>
        private void drawing()
        {
            _tab = DetailBlock.AddTabControl();
            drawingGeneralSetting();
            drawingPeripherals();
        }

        /// <summary>
        /// Builds two group boxes, fiscal printer and payment terminal, and sets each control from
        /// the singleton values read once at the start.
        /// </summary>
        private void drawingPeripherals()
        {
            var globalConfigurationSetup = ConfigurationSetup.Instance();
            _tabPeripherals = _tab.AddTabItem(Labels.Peripherals);

            var wpBase = _tabPeripherals
                .AddWrapPanel(WrapPanelDictionary.Standard);

            var wp = wpBase
                .AddGroupBox(Labels.FiscalPrinter)
                .AddWrapPanel(WrapPanelDictionary.StandardWithLeftMargin);

            _cmbCashBarrier = wp.AddComboBox(Labels.AssignedCashBarrier, LabelDictionary.Large);
            // If the service returns null or a null CashBarrierModels list, an empty array is
            // bound, so the combo has no items. Items are matched by "ID" and shown by "CashName".
            _cmbCashBarrier.AddSource(_service.GetCashBarriers(new CashBarrierFilter { All = true })?.CashBarrierModels ?? Array.Empty<CashBarrierModel>(), "ID", "CashName");
            // SelectedValue is matched against the "ID" member. If the stored id is not in the
            // list, nothing is selected, and save then stores whatever ToLongOrNull yields, with 0
            // when that is null.
            _cmbCashBarrier.SelectedValue = globalConfigurationSetup.CashBarrierId;

            _cmbCashRtModel = wp.AddComboBox(Labels.Model, LabelDictionary.Large);
            _cmbCashRtModel.AddSourceEnum(typeof(CashRtModel));
            // Enum combos are filled from AddSourceEnum and selected by integer value, so the
            // stored enum is converted with ToInt to match. save converts back with
            // ToInt().ToEnum.
            _cmbCashRtModel.SelectedValue = globalConfigurationSetup.CashRtModel.ToInt();

            _txtCashRtIp = wp.AddTextBox(Labels.IpAddress, TextBoxDictionary.Right, LabelDictionary.Large);
            _txtCashRtIp.Text = globalConfigurationSetup.CashRtIp;
            _intCashRtPort = wp.AddIntegerUpDownBase(Labels.Port, IntegerUpDownDictionary.Program, LabelDictionary.Large);
            // 0 to 65535 is the full TCP port range. The payment terminal port below uses the same
            // limits.
            _intCashRtPort.Minimum = 0;
            _intCashRtPort.Maximum = 65535;
            _intCashRtPort.Value = globalConfigurationSetup.CashRtPort;

            _chkCashRtWithCashDrawer = wp.AddCheckBox(Labels.CashDrawer, LabelDictionary.Large, checkBoxDictionary: CheckBoxDictionary.UseUnchecked);
            _chkCashRtWithCashDrawer.IsChecked = globalConfigurationSetup.CashRtWithCashDrawer;

            wp = wpBase
                .AddGroupBox(Labels.PaymentTerminal)
                .AddWrapPanel(WrapPanelDictionary.StandardWithLeftMargin);

            _chkPosEnabled = wp.AddCheckBox(Labels.Enabled, LabelDictionary.Large, checkBoxDictionary: CheckBoxDictionary.UseUnchecked);
            _chkPosEnabled.IsChecked = globalConfigurationSetup.PosEnabled;

            _cmbPosType = wp.AddComboBox(Labels.Type, LabelDictionary.Large);
            _cmbPosType.AddSourceEnum(typeof(PosType));
            _cmbPosType.SelectedValue = globalConfigurationSetup.PosType.ToInt();

            _txtPosIp = wp.AddTextBox(Labels.IpAddress, TextBoxDictionary.Right, LabelDictionary.Large);
            _txtPosIp.Text = globalConfigurationSetup.PosIp;
            _intPosPort = wp.AddIntegerUpDownBase(Labels.Port, IntegerUpDownDictionary.Program, LabelDictionary.Large);
            _intPosPort.Minimum = 0;
            _intPosPort.Maximum = 65535;
            _intPosPort.Value = globalConfigurationSetup.PosPort;

            _txtPosIdTerminal = wp.AddTextBox(Labels.TerminalID, TextBoxDictionary.Right, LabelDictionary.Large);
            _txtPosIdTerminal.Text = globalConfigurationSetup.PosIdTerminal;

            _txtPosIdCash = wp.AddTextBox(Labels.CashIdentifier, TextBoxDictionary.Right, LabelDictionary.Large);
            _txtPosIdCash.Text = globalConfigurationSetup.PosIdCash;

            _chkPosExternalTicket = wp.AddCheckBox(Labels.ExternalTicket, LabelDictionary.Large, checkBoxDictionary: CheckBoxDictionary.UseUnchecked);
            _chkPosExternalTicket.IsChecked = globalConfigurationSetup.PosExternalTicket;

            _intPosTimeout = wp.AddIntegerUpDownBase(Labels.TimeoutSeconds, IntegerUpDownDictionary.Program, LabelDictionary.Large);
            // Only a lower bound is set, so the spinner accepts any timeout of at least one
            // second.
            _intPosTimeout.Minimum = 1;
            _intPosTimeout.Value = globalConfigurationSetup.PosTimeout;

            _chkPrintOrderRecapOnSplit = wp.AddCheckBox(Labels.PrintOrderRecapOnSplit, LabelDictionary.Large, checkBoxDictionary: CheckBoxDictionary.UseUnchecked);
            _chkPrintOrderRecapOnSplit.IsChecked = globalConfigurationSetup.PrintOrderRecapOnSplit;
        }

        /// <summary>
        /// Builds the general group (communication port, send step, language) and the device
        /// import/export group, each control filled from the singleton.
        /// </summary>
        private void drawingGeneralSetting()
        {
            var globalConfigurationSetup = ConfigurationSetup.Instance();
            _tabGeneralSetting = _tab.AddTabItem(Labels.GeneralSetting);

            var wpBase = _tabGeneralSetting
                .AddWrapPanel(WrapPanelDictionary.Standard);

            var wp = wpBase
                .AddGroupBox(Labels.General)
                .AddWrapPanel(WrapPanelDictionary.StandardWithLeftMargin);

            _intComunicationPort = wp.AddIntegerUpDownBase(Labels.ComunicationPort, IntegerUpDownDictionary.Program, LabelDictionary.Large);
            // Minimum 1 with no maximum, unlike the peripheral port spinners, which are capped at
            // 65535.
            _intComunicationPort.Minimum = 1;
            _intComunicationPort.Value = globalConfigurationSetup.ComunicationPort;
            _intStepSend = wp.AddIntegerUpDownBase(Labels.StepSend, IntegerUpDownDictionary.Program, LabelDictionary.Large);
            // The send step cannot go below 10 through the spinner.
            _intStepSend.Minimum = 10;
            _intStepSend.Value = globalConfigurationSetup.StepSend;
            _cmbDefaultLanguage = wp.AddComboBox(Labels.DefaultLanguage, LabelDictionary.Large);
            // The language combo holds plain strings, so it is selected and saved through
            // SelectedItem rather than SelectedValue. The stored language must equal one of the
            // listed strings to appear selected.
            _cmbDefaultLanguage.AddSource(GlobalProperty.Instance().Languages.ToArray());
            _cmbDefaultLanguage.SelectedItem = globalConfigurationSetup.DefaultLanguage;

            wp = wpBase
                .AddGroupBox(Labels.DeviceImport)
                .AddWrapPanel(WrapPanelDictionary.StandardWithLeftMargin);

            _cmbDeviceImportType = wp.AddComboBox(Labels.DeviceType, LabelDictionary.Large);
            _cmbDeviceImportType.AddSourceEnum(typeof(DeviceImportType));
            _cmbDeviceImportType.SelectedValue = globalConfigurationSetup.DeviceImportType.ToInt();

            _txtDeviceImportCommandPath = wp.AddTextBox(Labels.CommandPathImport, TextBoxDictionary.Right, LabelDictionary.Large);
            _txtDeviceImportCommandPath.Text = globalConfigurationSetup.DeviceImportCommandPath;

            _txtDeviceImportFilePath = wp.AddTextBox(Labels.FilePathImport, TextBoxDictionary.Right, LabelDictionary.Large);
            _txtDeviceImportFilePath.Text = globalConfigurationSetup.DeviceImportFilePath;

            _txtDeviceExportCommandPath = wp.AddTextBox(Labels.CommandPathExport, TextBoxDictionary.Right, LabelDictionary.Large);
            _txtDeviceExportCommandPath.Text = globalConfigurationSetup.DeviceExportCommandPath;

            _txtDeviceExportFilePath = wp.AddTextBox(Labels.FilePathExport, TextBoxDictionary.Right, LabelDictionary.Large);
            _txtDeviceExportFilePath.Text = globalConfigurationSetup.DeviceExportFilePath;
        }

        /// <summary>
        /// Returns true only when validation passes and no exception is thrown. Each control is
        /// copied into the singleton before the write, so if anything throws, including
        /// SaveClientSetting, the fields already copied stay changed in memory while the error is
        /// logged and reported.
        /// </summary>
        private bool save()
        {
            try
            {
                if (validate())
                {
                    var globalConfigurationSetup = ConfigurationSetup.Instance();
                    // validate rejects an empty port or step, so the 12000 and 250 fallbacks are
                    // not reached on this path.
                    globalConfigurationSetup.ComunicationPort = _intComunicationPort.Value ?? 12000;
                    globalConfigurationSetup.StepSend = _intStepSend.Value ?? 250;
                    globalConfigurationSetup.DefaultLanguage = _cmbDefaultLanguage.SelectedItem.ToString();
                    globalConfigurationSetup.DeviceImportType = _cmbDeviceImportType.SelectedValue.ToInt().ToEnum<DeviceImportType>();
                    globalConfigurationSetup.DeviceImportCommandPath = _txtDeviceImportCommandPath.Text;
                    globalConfigurationSetup.DeviceImportFilePath = _txtDeviceImportFilePath.Text;
                    globalConfigurationSetup.DeviceExportCommandPath = _txtDeviceExportCommandPath.Text;
                    globalConfigurationSetup.DeviceExportFilePath = _txtDeviceExportFilePath.Text;

                    // An unselected cash barrier combo gives a null SelectedValue. If ToLongOrNull
                    // yields null for it, GetValueOrDefault stores 0.
                    globalConfigurationSetup.CashBarrierId = _cmbCashBarrier.SelectedValue.ToLongOrNull().GetValueOrDefault();
                    globalConfigurationSetup.CashRtModel = _cmbCashRtModel.SelectedValue.ToInt().ToEnum<CashRtModel>();
                    globalConfigurationSetup.CashRtIp = _txtCashRtIp.Text;
                    // An empty port spinner stores 0 for both the fiscal printer and the payment
                    // terminal. An empty timeout stores 180 seconds instead.
                    globalConfigurationSetup.CashRtPort = _intCashRtPort.Value ?? 0;
                    // IsChecked is nullable. An indeterminate or null state saves as false.
                    globalConfigurationSetup.CashRtWithCashDrawer = _chkCashRtWithCashDrawer.IsChecked.GetValueOrDefault();
                    globalConfigurationSetup.PosEnabled = _chkPosEnabled.IsChecked.GetValueOrDefault();
                    globalConfigurationSetup.PosType = _cmbPosType.SelectedValue.ToInt().ToEnum<PosType>();
                    globalConfigurationSetup.PosIp = _txtPosIp.Text;
                    globalConfigurationSetup.PosPort = _intPosPort.Value ?? 0;
                    globalConfigurationSetup.PosIdTerminal = _txtPosIdTerminal.Text;
                    globalConfigurationSetup.PosIdCash = _txtPosIdCash.Text;
                    globalConfigurationSetup.PosExternalTicket = _chkPosExternalTicket.IsChecked.GetValueOrDefault();
                    globalConfigurationSetup.PosTimeout = _intPosTimeout.Value ?? 180;
                    globalConfigurationSetup.PrintOrderRecapOnSplit = _chkPrintOrderRecapOnSplit.IsChecked.GetValueOrDefault();

                    // Persists only after every field has been assigned, so a failed validation
                    // leaves both the singleton and the stored settings untouched.
                    ClientSettings.SaveClientSetting();
                    new PopUp(TypePopUp.Information, Labels.SaveDone, this).ShowEx();
                }
                else
                {
                    // validate has already shown a specific error popup, so the user sees that one
                    // and then this generic one, which has no owner.
                    new PopUp(TypePopUp.Exclamation, Labels.ErrorValidation, null, TextBlockDictionary.Message).ShowEx();
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                new PopUp(TypePopUp.Error, Labels.AddOrUpdateError, this).ShowEx();
                return false;
            }
        }

        /// <summary>
        /// Checks only four fields, in order, and stops at the first failure after showing its own
        /// popup. The other combos, text boxes and spinners are not checked here.
        /// </summary>
        private bool validate()
        {
            if (!_intComunicationPort.Value.HasValue)
            {
                new PopUp(TypePopUp.Error, Labels.ComunicationPortNotValid, this).ShowEx();
                return false;
            }

            if (!_intStepSend.Value.HasValue)
            {
                new PopUp(TypePopUp.Error, Labels.StepSendNotValid, this).ShowEx();
                return false;
            }

            if (_cmbDefaultLanguage.SelectedItem == null)
            {
                new PopUp(TypePopUp.Error, Labels.DefaultLanguageNotValid, this).ShowEx();
                return false;
            }

            if (_cmbDeviceImportType.SelectedValue == null)
            {
                new PopUp(TypePopUp.Error, Labels.DeviceImportTypeNotValid, this).ShowEx();
                return false;
            }

            return true;
        }

        /// <summary>
        /// Left empty: the page releases neither the client passed to the constructor nor the
        /// Service built around it.
        /// </summary>
        protected override void OnDispose()
        {
        }

        protected override void OnFinalize()
        {
        }

        #endregion Methods

        #region Events and Delegates

        /// <summary>
        /// Uses the device type and paths currently in the controls, not the saved settings, so
        /// unsaved edits apply to the export.
        /// </summary>
        private void btnExportToDevice_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // A false Result is reported with the message of the returned exception, and
                // nothing is written to disk.
                GetItemForExportDeviceResponse result = _service.GetItemForExportDevice(IntExtender.ToEnum<DeviceImportType>(_cmbDeviceImportType.SelectedValue.ToInt()));

                if (!result.Result)
                {
                    new PopUp(TypePopUp.Error, result.Ex.Message, this).ShowEx();
                    return;
                }

                // WriteAllBytes creates or overwrites the file. An empty or invalid path throws
                // and is reported by the catch below.
                File.WriteAllBytes(_txtDeviceExportFilePath.Text, result.Contents);

                // The command runs only when its file exists. ExecuteBatch is given the command
                // file's own folder as its second argument. A missing command file is not an
                // error, and the success popup is still shown.
                if (File.Exists(_txtDeviceExportCommandPath.Text))
                {
                    ProcessHelper.ExecuteBatch(_txtDeviceExportCommandPath.Text, Path.GetDirectoryName(_txtDeviceExportCommandPath.Text));
                }

                new PopUp(TypePopUp.Information, Labels.OperationComplete, this).ShowEx();
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                new PopUp(TypePopUp.Error, Labels.OperationFailed, this).ShowEx();
            }
        }

        /// <summary>
        /// The bool result of save is ignored here, because save reports success and failure
        /// through its own popups.
        /// </summary>
        private void _btnSave_Click(object sender, RoutedEventArgs e)
        {
            save();
        }

        /// <summary>
        /// Closes without saving. Edits reach the singleton only through save, so unsaved changes
        /// are dropped.
        /// </summary>
        private void _btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        #endregion Events and Delegates
    }
}
