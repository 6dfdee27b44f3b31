/*
 * Edits one restaurant format record on a single wizard page. The constructor keeps the model and
 * a list of group names, and offers Delete only when the model's ID is nonzero. Drawing builds a
 * tab holding a wrap panel of inputs, then fills them from the model. Both step-navigation
 * overrides return null, so the wizard has no further pages. Validate rejects a blank group or
 * format with an advice popup; otherwise it writes the control values back into the same model
 * with fallbacks and clamping, stamps user and time, publishes the model as ModelResult and asks
 * the page wizard to refresh.
 */
namespace Client.Modules._RestaurantFormats.Wizard
{
    public partial class Wizard_RestaurantFormat : VisualApplicationFramework.AncestralStepWizard
    {
        /// <summary>
        /// The constructor's model instance; Drawing reads from it and Validate writes the edited
        /// values back into this same instance.
        /// </summary>
        private readonly Common.Model.RestaurantFormatModel _currModel;
        /// <summary>
        /// Suggestions for the group combo box; after the constructor this is never null, so later
        /// length checks and indexing need no null guard.
        /// </summary>
        private readonly string[] _groupNames;

        private System.Windows.Controls.TabItem _tabGeneral;

        private System.Windows.Controls.ComboBox _cmbGroup;
        private System.Windows.Controls.TextBox _txtFormat;
        private Xceed.Wpf.Toolkit.IntegerUpDown _intSortOrder;
        private Xceed.Wpf.Toolkit.DoubleUpDown _dblPriceMultiplier;
        private Xceed.Wpf.Toolkit.DoubleUpDown _dblPriceAdd;
        private Xceed.Wpf.Toolkit.DoubleUpDown _dblExtrasMultiplier;
        private Xceed.Wpf.Toolkit.DoubleUpDown _dblRoundingStep;
        private Xceed.Wpf.Toolkit.DoubleUpDown _dblStockMultiplier;
        private System.Windows.Controls.CheckBox _chkEnabled;
        private System.Windows.Controls.CheckBox _chkIsDefault;

        /// <summary>
        /// A record with ID 0 gets only Ok and Cancel; any other ID adds Delete to the buttons.
        /// </summary>
        public Wizard_RestaurantFormat(Common.Model.RestaurantFormatModel model, string title, string[] groupNames) :
            base(model,
                title,
                VisualApplicationFramework.Wizard.StepType.Ok | VisualApplicationFramework.Wizard.StepType.Cancel |
                (model.ID == 0 ? VisualApplicationFramework.Wizard.StepType.NoSpecific : VisualApplicationFramework.Wizard.StepType.Delete))
        {
            InitializeComponent();

            _currModel = model;
            // A null list becomes an empty array, so Drawing's source binding and its single-group
            // prefill still work.
            _groupNames = groupNames ?? System.Array.Empty<string>();
        }

        #region Method

        /// <summary>
        /// Controls are created first and the model values are loaded last, because the control
        /// fields are null until their Add call has run.
        /// </summary>
        protected override void Drawing()
        {
            _tab = VisualApplicationFramework.CiD.AddTabControl(
                null,
                VisualApplicationFramework.TabControlDictionary.Center);

            Content = _tab;

            _tabGeneral = VisualApplicationFramework.CiD.AddTabItem(_tab,
                NerpLabels._Labels.Labels.General,
                VisualApplicationFramework.TabItemDictionary.Center);
            var panelContentGeneral = VisualApplicationFramework.CiD.AddWrapPanel(_tabGeneral,
                VisualApplicationFramework.WrapPanelDictionary.StackPanel);

            _cmbGroup = VisualApplicationFramework.CiD.AddComboBox(
                panelContentGeneral,
                NerpLabels._Labels.Labels.RestaurantFormatGroup,
                VisualApplicationFramework.LabelDictionary.ContentPageWizard,
                VisualApplicationFramework.ComboboxDictionary.StackPanelPageWizard);
            VisualApplicationFramework.CiD.AddSource(_cmbGroup, _groupNames);
            // Editable so a group name not in the list can be typed; Validate reads Text rather
            // than the selected item, so typed names are accepted.
            _cmbGroup.IsEditable = true;

            _txtFormat = VisualApplicationFramework.CiD.AddTextBox(panelContentGeneral,
                NerpLabels._Labels.Labels.RestaurantFormat,
                VisualApplicationFramework.TextBoxDictionary.StackPanelPageWizard,
                VisualApplicationFramework.LabelDictionary.ContentPageWizard);
            // Caps typed input at 30 characters.
            _txtFormat.MaxLength = 30;
            _txtFormat.Focus();

            _intSortOrder = VisualApplicationFramework.CiD.AddIntegerUpDownBase(panelContentGeneral,
                NerpLabels._Labels.Labels.RestaurantFormatSortOrder,
                VisualApplicationFramework.IntegerUpDownDictionary.StackPanelPageWizard,
                VisualApplicationFramework.LabelDictionary.ContentPageWizard);
            _intSortOrder.Minimum = 0;

            _dblPriceMultiplier = VisualApplicationFramework.CiD.AddDoubleUpDown(panelContentGeneral,
                NerpLabels._Labels.Labels.RestaurantFormatPriceMultiplier,
                VisualApplicationFramework.DoubleUpDownDictionary.StackPanelPageWizard,
                VisualApplicationFramework.LabelDictionary.ContentPageWizard);
            // The spinner's lower bound keeps the price multiplier above zero; Validate
            // substitutes 1 only when the value is empty.
            _dblPriceMultiplier.Minimum = 0.01;
            _dblPriceMultiplier.Increment = 0.1;

            _dblPriceAdd = VisualApplicationFramework.CiD.AddDoubleUpDown(panelContentGeneral,
                NerpLabels._Labels.Labels.RestaurantFormatPriceAdd,
                VisualApplicationFramework.DoubleUpDownDictionary.StackPanelPageWizard,
                VisualApplicationFramework.LabelDictionary.ContentPageWizard);
            _dblPriceAdd.Increment = 0.5;
            // "C2" displays the value as currency with two decimals in the current culture.
            _dblPriceAdd.FormatString = "C2";

            _dblExtrasMultiplier = VisualApplicationFramework.CiD.AddDoubleUpDown(panelContentGeneral,
                NerpLabels._Labels.Labels.RestaurantFormatExtrasMultiplier,
                VisualApplicationFramework.DoubleUpDownDictionary.StackPanelPageWizard,
                VisualApplicationFramework.LabelDictionary.ContentPageWizard);
            _dblExtrasMultiplier.Minimum = 0.01;
            _dblExtrasMultiplier.Increment = 0.1;

            _dblRoundingStep = VisualApplicationFramework.CiD.AddDoubleUpDown(panelContentGeneral,
                NerpLabels._Labels.Labels.RestaurantFormatRoundingStep,
                VisualApplicationFramework.DoubleUpDownDictionary.StackPanelPageWizard,
                VisualApplicationFramework.LabelDictionary.ContentPageWizard);
            // Validate clamps to the same 0.1 floor again, so the stored step is at least 0.1
            // whatever the control holds.
            _dblRoundingStep.Minimum = 0.1;
            _dblRoundingStep.Increment = 0.1;
            _dblRoundingStep.FormatString = "C2";

            _dblStockMultiplier = VisualApplicationFramework.CiD.AddDoubleUpDown(panelContentGeneral,
                NerpLabels._Labels.Labels.RestaurantFormatStockMultiplier,
                VisualApplicationFramework.DoubleUpDownDictionary.StackPanelPageWizard,
                VisualApplicationFramework.LabelDictionary.ContentPageWizard);
            _dblStockMultiplier.Minimum = 0.01;
            _dblStockMultiplier.Increment = 0.1;
            _dblStockMultiplier.ToolTip = NerpLabels._Labels.Labels.RestaurantFormatStockMultiplierHint;

            _chkIsDefault = VisualApplicationFramework.CiD.AddCheckBox(panelContentGeneral,
                NerpLabels._Labels.Labels.RestaurantFormatIsDefault,
                VisualApplicationFramework.LabelDictionary.ContentPageWizard,
                VisualApplicationFramework.CheckBoxDictionary.StackPanelPageWizard, true);

            _chkEnabled = VisualApplicationFramework.CiD.AddCheckBox(panelContentGeneral,
                NerpLabels._Labels.Labels.Enabled,
                VisualApplicationFramework.LabelDictionary.ContentPageWizard,
                VisualApplicationFramework.CheckBoxDictionary.StackPanelPageWizard, true);

            // With no group on the model, the sole available group is prefilled: a list with one
            // name yields that name, while zero or two or more names leave the box empty.
            _cmbGroup.Text = _currModel.GroupName ?? (_groupNames.Length == 1 ? _groupNames[0] : string.Empty);
            _txtFormat.Text = _currModel.Format;
            _intSortOrder.Value = _currModel.SortOrder;
            _dblPriceMultiplier.Value = _currModel.PriceMultiplier;
            _dblPriceAdd.Value = _currModel.PriceAdd;
            _dblExtrasMultiplier.Value = _currModel.ExtrasMultiplier;
            _dblRoundingStep.Value = _currModel.RoundingStep;
            _dblStockMultiplier.Value = _currModel.StockMultiplier;
            _chkIsDefault.IsChecked = _currModel.IsDefault;
            _chkEnabled.IsChecked = _currModel.Enabled;
        }

        public override VisualApplicationFramework.AncestralStepWizard GetNextStepPage()
        {
            return null;
        }

        public override VisualApplicationFramework.AncestralStepWizard GetPreviousStepPage()
        {
            return null;
        }

        /// <summary>
        /// Returns false to keep the page open and true only after the model has been updated; any
        /// exception is logged and also counts as failure.
        /// </summary>
        public override bool Validate()
        {
            try
            {
                // Null-safe trim, so a group made only of spaces is rejected like an empty one.
                if ((_cmbGroup.Text ?? string.Empty).Trim().Length == 0)
                {
                    new VisualApplicationFramework.PopUp(
                        VisualApplicationFramework.TypePopUp.Advice,
                        NerpLabels._Labels.Labels.RestaurantFormatGroupNotValid,
                        null,
                        VisualApplicationFramework.TextBlockDictionary.Center,
                        VisualApplicationFramework.LabelDictionary.ButtonPopUp,
                        VisualApplicationFramework.WindowsDictionary.PopUpDefault).ShowEx();
                    return false;
                }

                // The format text goes through the shared string helper; a failing check shows the
                // format advice and stops before the model is touched.
                if (Common.Helper.Extention.StringExtender.IsNullOrEmpties(_txtFormat.Text))
                {
                    new VisualApplicationFramework.PopUp(
                        VisualApplicationFramework.TypePopUp.Advice,
                        NerpLabels._Labels.Labels.RestaurantFormatNotValid,
                        null,
                        VisualApplicationFramework.TextBlockDictionary.Center,
                        VisualApplicationFramework.LabelDictionary.ButtonPopUp,
                        VisualApplicationFramework.WindowsDictionary.PopUpDefault).ShowEx();
                    return false;
                }

                _currModel.GroupName = _cmbGroup.Text.Trim();
                // Every successful save clears GroupId, leaving GroupName as the model's only
                // group reference.
                _currModel.GroupId = null;
                _currModel.Format = _txtFormat.Text.Trim();
                // Empty spinners fall back to neutral values: sort order 0, multipliers 1 and
                // price add 0.
                _currModel.SortOrder = _intSortOrder.Value ?? 0;
                _currModel.PriceMultiplier = _dblPriceMultiplier.Value ?? 1;
                _currModel.PriceAdd = _dblPriceAdd.Value ?? 0;
                _currModel.ExtrasMultiplier = _dblExtrasMultiplier.Value ?? 1;
                // Floors the step at 0.1: an empty value gives 0.1, 0.05 becomes 0.1, and 0.25 is
                // kept.
                _currModel.RoundingStep = System.Math.Max(0.1, _dblRoundingStep.Value ?? 0.1);
                // Only a positive value is kept; empty, 0 or a negative value all store 1, while
                // 2.5 stays 2.5.
                _currModel.StockMultiplier = (_dblStockMultiplier.Value ?? 0) > 0
                    ? _dblStockMultiplier.Value.Value
                    : 1;
                _currModel.IsDefault = _chkIsDefault.IsChecked ?? false;
                // A default format is always stored as enabled: with IsDefault checked and Enabled
                // unchecked, Enabled is still saved as true.
                _currModel.Enabled = (_chkEnabled.IsChecked ?? true) || _currModel.IsDefault;
                _currModel.UpdateBy = Common.GlobalProperties.GlobalProperty.Instance().User;
                // Local machine time, not UTC.
                _currModel.UpdateDate = System.DateTime.Now;

                // ModelResult and the refresh flag are set only on this success path, so a failed
                // validation leaves both as they were.
                ModelResult = _currModel;
                ((VisualApplicationFramework.PageWizard)PageWizard).RefreshView = true;
                return true;
            }
            catch (System.Exception exception)
            {
                // Logged instead of rethrown; the page simply stays open.
                Common.Helper.Logger.Error(exception);
                return false;
            }
        }

        #endregion Method
    }
}
