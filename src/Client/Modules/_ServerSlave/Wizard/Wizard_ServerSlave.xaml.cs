/*
 * Builds and validates a single-page wizard for adding or editing a ServerSlaveModel. The
 * constructor keeps the model and service, and the model's ID decides whether the page runs in Add
 * or Edit mode. AfterLoad first fetches the price groups for this server and then calls Drawing,
 * because Drawing fills the price group combo from that array. Validate rejects a missing name or
 * server type. On success it copies the chosen price group and audit fields into the model,
 * publishes the model as ModelResult and asks the parent wizard to refresh.
 */
using System;
using System.Windows;
using VisualApplicationFramework;
using VisualApplicationFramework.Wizard;
using WFControl = System.Windows.Controls;
using Client.Services;
using Common.Model;
using Common.Model.Filter;
using Common.Enum;
using Common.Helper;
using Common.GlobalProperties;
using Common.StringFormat;
using Common.Helper.Extention;
using NerpLabels._Labels;

namespace Client.Modules._ServerSlave.Wizard
{
    public partial class Wizard_ServerSlave : AncestralStepWizard
    {
        private System.Windows.Controls.TextBox _txtName;
		private System.Windows.Controls.TextBox _txtIp;
		private System.Windows.Controls.TextBox _txtDbName;
		private System.Windows.Controls.TextBox _txtDbAddress;
		private System.Windows.Controls.TextBox _txtLastUpdate;
		private System.Windows.Controls.TextBox _txtLastImport;
		private System.Windows.Controls.ComboBox _cmbServerType;
		private System.Windows.Controls.ComboBox _cmbPriceGroup;
		private System.Windows.Controls.CheckBox _chkEnabled;
		private System.Windows.Controls.CheckBox _chkImport;
		private Xceed.Wpf.Toolkit.IntegerUpDown _intPort;
		private ServerSlaveModel _currModel;
        private Service _service;
        private PriceGroupsModel[] _priceGroups;

        private WFControl.TabControl _tab;
        private WFControl.TabItem _tabGeneral;

        /// <summary>
        /// An ID of 0 marks a new record and selects StepType.Add; any other ID selects
        /// StepType.Edit. Either one is combined with the Assortment flag.
        /// </summary>
        public Wizard_ServerSlave(ServerSlaveModel cashBarrierModel, string title, Service service) : base(cashBarrierModel, title, StepType.Assortment | (cashBarrierModel.ID == 0 ? StepType.Add : StepType.Edit))
        {
            InitializeComponent();
            _service = service;
            _currModel = cashBarrierModel;
        }

        protected override void AfterLoad(object sender, EventArgs e)
        {
            base.AfterLoad(sender, e);
            _priceGroups = _service.GetPriceGroups(new PriceGroupsFilter { All = true, ServerSlaveIDs = new long[] { _currModel.ID } });
            this.Drawing();
        }

        protected override void Drawing()
        {
            // The new tab control replaces the window content, so each call to Drawing rebuilds
            // the whole layout from scratch.
            _tab = CiD.AddTabControl();
            this.Content = _tab;
            
            _tabGeneral = CiD.AddTabItem(_tab, Labels.General, TabItemDictionary.TopClosable);

            var panelGeneral = CiD.AddWrapPanel(_tabGeneral, WrapPanelDictionary.StandardVer);
            _txtName = CiD.AddTextBox(panelGeneral, Labels.Name, TextBoxDictionary.FixedFontSize, LabelDictionary.Dark);
            CiD.AddBinding(_txtName, nameof(_currModel.Name), WFControl.TextBox.TextProperty, _currModel);
            _cmbServerType = CiD.AddComboBox(panelGeneral, Labels.ServerType, LabelDictionary.Dark);
            // ServerType.Both is passed as an exclusion, so that type is not offered in the list.
            CiD.AddSourceEnum(_cmbServerType, typeof(ServerType), null, new int[]{ ServerType.Both.ToInt() });
            CiD.AddBinding(_cmbServerType, nameof(_currModel.ServerType), WFControl.Primitives.Selector.SelectedValueProperty, _currModel, System.Windows.Data.BindingMode.TwoWay, new Common.BindingConverter.BindConvEnumCmb(typeof(ServerType)));
            _txtIp = CiD.AddTextBox(panelGeneral, Labels.Ip, TextBoxDictionary.FixedFontSize, LabelDictionary.Dark);
            CiD.AddBinding(_txtIp, nameof(_currModel.Ip), WFControl.TextBox.TextProperty, _currModel);
            _intPort = CiD.AddIntegerUpDownBase(panelGeneral, Labels.ComunicationPort, default(IntegerUpDownDictionary), LabelDictionary.Dark);
            CiD.AddBinding(_intPort, nameof(_currModel.Port), Xceed.Wpf.Toolkit.Primitives.UpDownBase<int?>.ValueProperty, _currModel);
            _txtDbName = CiD.AddTextBox(panelGeneral, Labels.ServerDbName, TextBoxDictionary.FixedFontSize, LabelDictionary.Dark);
            CiD.AddBinding(_txtDbName, nameof(_currModel.DbName), WFControl.TextBox.TextProperty, _currModel);
            _txtDbAddress = CiD.AddTextBox(panelGeneral, Labels.ServerDbAddress, TextBoxDictionary.FixedFontSize, LabelDictionary.Dark);
            CiD.AddBinding(_txtDbAddress, nameof(_currModel.DbAddress), WFControl.TextBox.TextProperty, _currModel);
            _chkImport = CiD.AddCheckBox(panelGeneral, Labels.Import, LabelDictionary.Dark, CheckBoxDictionary.Anchored);
            // The checkbox is set to checked before its binding is added on the next line.
            _chkImport.IsChecked = true;
            CiD.AddBinding(_chkImport, nameof(_currModel.Import), WFControl.Primitives.ToggleButton.IsCheckedProperty, _currModel);
            _chkEnabled = CiD.AddCheckBox(panelGeneral, Labels.Enabled, LabelDictionary.Dark, CheckBoxDictionary.Anchored);
            _chkEnabled.IsChecked = true;
            CiD.AddBinding(_chkEnabled, nameof(_currModel.Enabled), WFControl.Primitives.ToggleButton.IsCheckedProperty, _currModel);
            _cmbPriceGroup = CiD.AddComboBox(panelGeneral, Labels.PriceGroupBO, LabelDictionary.Dark);
            CiD.AddSource(_cmbPriceGroup, _priceGroups, nameof(PriceGroupsModel.ID), nameof(PriceGroupsModel.PriceGroup));
            // The price group is not bound. It is seeded once here from the model and written back
            // by hand in Validate, so a change in the combo reaches the model only when validation
            // passes.
            _cmbPriceGroup.SelectedValue = _currModel.SpecificPriceGroupID;
            _txtLastUpdate = CiD.AddTextBox(panelGeneral, Labels.LastUpdate, TextBoxDictionary.FixedFontSize, LabelDictionary.Dark);
            // The last-update and last-import fields are display-only. Together with the OneWay
            // bindings, they never write back to the model.
            _txtLastUpdate.IsReadOnly = true;
            CiD.AddBinding(_txtLastUpdate, nameof(_currModel.LastUpdate), WFControl.TextBox.TextProperty, _currModel, System.Windows.Data.BindingMode.OneWay, null, LR_StringFormat.YearMonthDayHourMinutSec);
            _txtLastImport = CiD.AddTextBox(panelGeneral, Labels.LastImport, TextBoxDictionary.FixedFontSize, LabelDictionary.Dark);
            _txtLastImport.IsReadOnly = true;
            CiD.AddBinding(_txtLastImport, nameof(_currModel.LastImport), WFControl.TextBox.TextProperty, _currModel, System.Windows.Data.BindingMode.OneWay, null, LR_StringFormat.YearMonthDayHourMinutSec);

            // Focus is deferred to the Loaded event because the control cannot take focus before
            // the page is shown.
            Loaded += (sender, e) => { _txtName.Focus(); };
        }

        public override AncestralStepWizard GetNextStepPage()
        {
            // Both navigation methods return null, so this page has no following or preceding
            // step.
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
                // An empty name fails validation and returns before any model field is touched.
                if (_txtName.Text.IsNullOrEmpties())
                {
                    (new PopUp(label: LabelDictionary.LightValRed, caption: Labels.CashNameNotValid, windowStyle: WindowsDictionary.ErrorValidation)).ShowEx();
                    return false;
                }
                // A null SelectedValue means no server type was chosen. Since Both is excluded
                // from the list, only the remaining enum values can pass.
                if (_cmbServerType.SelectedValue == null)
                {
                    (new PopUp(label: LabelDictionary.LightValRed, caption: Labels.CashTypeNotValid, windowStyle: WindowsDictionary.ErrorValidation)).ShowEx();
                    return false;
                }

                // This is the only point where the combo's selection reaches the model. An empty
                // selection is turned into a nullable long.
                _currModel.SpecificPriceGroupID = _cmbPriceGroup.SelectedValue.ToLongOrNull();
                // The audit fields are stamped with the current user and local time on every
                // successful validation, including when an existing record is edited.
                _currModel.UpdateBy = GlobalProperty.Instance().User;
                _currModel.UpdateDate = DateTime.Now;
                // ModelResult is set only after every check has passed, so a failed validation
                // leaves it unchanged.
                ModelResult = _currModel;
                ((PageWizard)PageWizard).RefreshView = true;
                return true;
            }
            catch (Exception ex)
            {
                // Any exception is logged and treated as a failed validation, with no popup, so
                // the caller only sees false.
                Logger.Error(ex);
                return false;
            }
        }
    }
}
