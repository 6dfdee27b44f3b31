/*
 * A single-page WPF wizard step for creating or editing a numeration record: its type, name,
 * prefix, suffix, start, step, current value and the default, cash-operation and closed flags. The
 * constructor keeps the model that both other methods use. Drawing builds the controls in one tab
 * and, when editing, fills them from that model. Validate checks the inputs, writes them back into
 * the same model instance, stamps the user and time, and hands it out as ModelResult.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Client.Services;
using Common;
using Common.GlobalProperties;
using Common.Helper;
using Common.Helper.Extention;
using Common.Model;
using _Labels = NerpLabels._Labels.Labels;
using Xceed.Wpf.Toolkit;
using VisualApplicationFramework;
using VisualApplicationFramework.Wizard;
using Common.Enum;

namespace Client.Modules._ItemPrefix {
    /// <summary>
    /// Interaction logic for Wizard_ItemPrefix.xaml
    /// </summary>
    public partial class Wizard_ItemPrefix : AncestralStepWizard {
        #region [Declare]
        /// <summary>
        /// Same instance passed to the constructor and base; Validate writes into it directly, so a
        /// successful validation changes the caller's object.
        /// </summary>
        Common.Model.NumerationsModel _currModel;
        private Service _service;
        private TabItem _tabGeneral;
        private TextBox _txtPrefix;      
        private TextBox _txtSuffix;       
        private TextBox _txtName;        
        private ComboBox _cmbNumerationType;        
        private IntegerUpDown _intStart;
        private IntegerUpDown _intStep;
        private IntegerUpDown _intCurrentValue;
        private CheckBox _chkSetDefault;
        private CheckBox _chkClosed;
        private CheckBox _chkCashOperation;
        #endregion

        #region [Constructor]
        /// <summary>
        /// View is added only for a stored record (ID not 0); a new record gets StepType.None in
        /// that slot, leaving First | Update.
        /// </summary>
        public Wizard_ItemPrefix(Common.Model.NumerationsModel itemPrefixModel, string title, Service service) : base(itemPrefixModel, title,
            StepType.First | StepType.Update | (itemPrefixModel.ID == 0 ? StepType.None : StepType.View)) {
                InitializeComponent();
                _service = service;
                _currModel = itemPrefixModel;
        }

        protected override void AfterLoad(object sender, System.EventArgs e) {
            base.AfterLoad(sender, e);
            // Focus goes to the prefix box only after the base load has run.
            _txtPrefix.Focus();
        }
        #endregion
      
        #region [Drawing]
        protected override void Drawing() {
            _tab = CiD.AddTabControl(null, TabControlDictionary._NULL_);
            Content = _tab;

            _tabGeneral = CiD.AddTabItem(_tab, _Labels.General, TabItemDictionary._NULL_);
            var wrGeneral = CiD.AddWrapPanel(_tabGeneral);
            _cmbNumerationType = CiD.AddComboBox(wrGeneral, _Labels.Type);
            // On a cash server the type list is limited to the ten types in the array below;
            // otherwise every NumerationType value is offered.
            if (GlobalProperty.Instance().Token.ServerType == Common.Enum.ServerType.Cash) {
                var arrNumeration = new int[] { (int)NumerationType.Sale,(int)NumerationType.SalesEntryReturn, (int)NumerationType.StockEntry, (int)NumerationType.Consumption,
                            (int)NumerationType.Regulation, (int)NumerationType.SalesOrder, (int)NumerationType.Waste, (int)NumerationType.Transfer,
                            (int)NumerationType.CashEntry, (int)NumerationType.CashTransaction};
                CiD.AddSourceEnum(_cmbNumerationType, typeof(NumerationType), arrNumeration);
            } else { CiD.AddSourceEnum(_cmbNumerationType, typeof(NumerationType)); }

            _chkSetDefault = CiD.AddCheckBox(wrGeneral, _Labels.SetDefault);
            _txtName = CiD.AddTextBox(wrGeneral, _Labels.Name, TextBoxDictionary.None);
            _txtPrefix = CiD.AddTextBox(wrGeneral, _Labels.Prefix, TextBoxDictionary.None);
            _txtSuffix = CiD.AddTextBox(wrGeneral, _Labels.Suffix, TextBoxDictionary.None);
            // New records default to a start of 100000, which the spinner moves in steps of 100
            // and never below 0.
            _intStart = CiD.AddIntegerUpDownBase(wrGeneral, _Labels.Start);
            _intStart.Minimum = 0;
            _intStart.Increment = 100;
            _intStart.Value = 100000;
            _intStep = CiD.AddIntegerUpDownBase(wrGeneral, _Labels.Step);
            _intStep.Minimum = 1;
            _intStep.Value = 1;
            _intCurrentValue = CiD.AddIntegerUpDownBase(wrGeneral, _Labels.Current);
            // The current value is read-only unless the check below enables it.
            _intCurrentValue.IsEnabled = false;
            _intCurrentValue.Minimum = 0;
            _intCurrentValue.Value = 0;

            _chkCashOperation = CiD.AddCheckBox(wrGeneral, _Labels.CashOperation);
            _chkClosed = CiD.AddCheckBox(wrGeneral, _Labels.Closed);
            // Closing a numeration clears and locks SetDefault; unchecking Closed re-enables the
            // box but does not re-check it.
            _chkClosed.Checked += (s, e) => { 
                _chkSetDefault.IsChecked = false; 
                _chkSetDefault.IsEnabled = false; 
            }; 
            _chkClosed.Unchecked += (s, e) => {
                _chkSetDefault.IsEnabled = true ;
            }; 

            // Modifiers are read once, while Drawing runs, so the current value is editable only
            // if Ctrl and Shift are held as the page is built.
            if ((Keyboard.Modifiers & ModifierKeys.Shift) != 0 && (Keyboard.Modifiers & ModifierKeys.Control) != 0)
                _intCurrentValue.IsEnabled = true;

            // When editing, the type combo is locked so an existing record cannot change its type.
            if (IsEdit) {
                _cmbNumerationType.SelectedValue = (int)_currModel.NumerationType;
                _cmbNumerationType.IsEnabled = false;
                _txtName.Text = _currModel.Name;
                _txtPrefix.Text = _currModel.Prefix;
                _txtSuffix.Text = _currModel.Suffix;
                _intStart.Value = _currModel.Start;
                _intStep.Value = _currModel.Step;
                _intCurrentValue.Value = _currModel.CurrValue;
                _chkSetDefault.IsChecked = _currModel.SetDefault;
                _chkCashOperation.IsChecked = _currModel.CashOperation;
                _chkClosed.IsChecked = _currModel.Closed;
            }
        }
        #endregion

        #region [Navigation]
        /// <summary>
        /// Both navigation methods return null, so this page has no next or previous step.
        /// </summary>
        public override VisualApplicationFramework.AncestralStepWizard GetNextStepPage() {
            return null;
        }

        public override VisualApplicationFramework.AncestralStepWizard GetPreviousStepPage() {
            return null;
        }
        #endregion

        #region [Validate]
        public override bool Validate() {
            try {
                #region[ Prefix / Suffix]
                // Fails only when both prefix and suffix are unusable (empty or longer than 10
                // characters); for example, an empty prefix with suffix "INV" passes, while an
                // 11-character prefix with an empty suffix fails.
                if (StringExtender.IsNullOrEmpties(_txtPrefix.Text) || _txtPrefix.Text.Length > 10) {
                    if (StringExtender.IsNullOrEmpties(_txtSuffix.Text) || _txtSuffix.Text.Length > 10) {
                        new VisualApplicationFramework.PopUp(TypePopUp.Attention, _Labels.PrefixNotValid).ShowEx();
                        return false;
                    }
                }
                #endregion

                #region[NumerationType]
                if (_cmbNumerationType.SelectedValue == null) {
                    new VisualApplicationFramework.PopUp(TypePopUp.Attention, _Labels.NumerationsTypeNotValid).ShowEx();
                    return false;
                }
                #endregion

                #region [CashOperations]
                // A cash operation is accepted only for the CashTransaction type; this reuses the
                // invalid-type message.
                if (_chkCashOperation.IsChecked.GetValueOrDefault() && _cmbNumerationType.SelectedValue.ToInt().ToEnum<NumerationType>() != NumerationType.CashTransaction) {
                    new VisualApplicationFramework.PopUp(TypePopUp.Attention, _Labels.NumerationsTypeNotValid).ShowEx();
                    return false;
                }
                #endregion

                #region[Result]
                _currModel.NumerationType = _cmbNumerationType.SelectedValue.ToInt().ToEnum<NumerationType>();
                _currModel.Name = _txtName.Text;
                _currModel.Prefix = _txtPrefix.Text;
                _currModel.Suffix = _txtSuffix.Text;
                // An empty start box is stored as 0 and an empty step box as 1.
                _currModel.Start = _intStart.Value.GetValueOrDefault() ;
                _currModel.Step = _intStep.Value.GetValueOrDefault(1);
                // SetDefault is stored as false whenever Closed is checked, even if the checkbox
                // was left on.
                _currModel.SetDefault = !_chkClosed.IsChecked.GetValueOrDefault() && _chkSetDefault.IsChecked.GetValueOrDefault();
                _currModel.CashOperation = _chkCashOperation.IsChecked.GetValueOrDefault();
                _currModel.Closed = _chkClosed.IsChecked.GetValueOrDefault();
                // CurrValue is written only when the box is enabled, has a value and that value
                // differs; for example, with a stored 500 and a box showing 500, nothing changes
                // and _SetCurrentVaue stays as it was.
                if (_intCurrentValue.IsEnabled) {
                    if (_intCurrentValue.Value.HasValue) {
                        if (_currModel.CurrValue != _intCurrentValue.Value.Value) {
                            _currModel.CurrValue = _intCurrentValue.Value.Value;
                            _currModel._SetCurrentVaue = true;
                        }
                    }
                }

                _currModel.UpdateBy = GlobalProperty.Instance().User;
                _currModel.UpdateDate = DateTime.Now;
                // The updated model becomes the wizard's result, and the owning PageWizard is told
                // to refresh its view.
                ModelResult = _currModel;
                ((PageWizard)PageWizard).RefreshView = true;
                return true;
                #endregion
            } catch (Exception e) {
                // Any exception while reading the controls or filling the model is logged and
                // reported as a failed validation.
                Logger.Error(e);
                return false;
            }
        }
        #endregion
    }
}
