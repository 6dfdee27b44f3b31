/*
 * Builds and validates a single-page wizard for creating or editing a payment type. The
 * constructor keeps the passed model and service, Drawing lays out one tab whose controls are
 * bound to that model's properties, and on a Mother server it also adds a server map for all slave
 * servers. AfterLoad clears the model's change flag and focuses the name box. Validate checks the
 * bound values in a fixed order, stopping at the first failure with an alert; on success it stamps
 * the editor and time, applies the server map and hands the model back as the wizard result.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using Common.Helper.Extention;
using Common.Model;
using Common.Model.Filter;

using VisualApplicationFramework;
using VisualApplicationFramework.Wizard;

using Xceed.Wpf.Toolkit;

using _Labels = CynerenLabels._Labels.Labels;
using Logger = Common.Helper.Logger;

namespace Client.Modules._PaymentTipes.Wizard
{
    public partial class Wizard_PaymentType
    {
        #region Variables

        private TextBox _txtPaymentType;
        private ComboBox _cmbPaymentMethods;
        private IntegerUpDown _intBeforeFirstRate;
        private IntegerUpDown _intBetweenRate;
        private IntegerUpDown _intRateTotal;
        private CheckBox _chkEndMonth;
        private CheckBox _chkAutoClose;

        private readonly PaymentTypesModel _currModel;
        private TabItem _tabGeneral;
        private readonly Services.Service _service;

        #endregion

        #region Constructor

        /// <summary>
        /// Finish is always offered; Delete is added only for a saved record, so a model with ID 0
        /// gets StepType.Finish | StepType.None and no delete option.
        /// </summary>
        public Wizard_PaymentType(PaymentTypesModel currModel, string title, Services.Service service)
            : base(currModel, title, StepType.Finish | (currModel.ID == 0 ? StepType.None : StepType.Delete))
        {
            InitializeComponent();
            _service = service;
            _currModel = currModel;
        }


        #endregion
        #region Events

        protected override void AfterLoad(object sender, EventArgs e)
        {
            base.AfterLoad(sender, e);
            // Cleared after base.AfterLoad runs, so the model counts as unchanged when the page
            // first shows.
            _currModel.IsChanged = false;

            _txtPaymentType.Focus();
        }

        #endregion

        #region Methods

        protected override void Drawing()
        {
            #region tab
            // The tab control becomes the whole content of the page; the general tab and any
            // server map tab are placed inside it.
            _tab = CiD.AddTabControl(null, TabControlDictionary.Normal);
            Content = _tab;
            #region Tab General


            _tabGeneral = CiD.AddTabItem(_tab, _Labels.General, TabItemDictionary.Result);
            var wrapPaymentType = CiD.AddWrapPanel(_tabGeneral);
            #region general


            _txtPaymentType = CiD.AddTextBox(wrapPaymentType, _Labels.PaymentMethod);
            CiD.AddBinding(_txtPaymentType, "PaymentType", TextBox.TextProperty, _currModel);

            _cmbPaymentMethods = CiD.AddComboBox(wrapPaymentType, _Labels.PaymentMethod);
            // Every payment method is loaded through an empty filter; the combo shows the
            // PaymentMethods text but its selected value is the ID, which is what the binding
            // below writes into PaymentMethodsId.
            CiD.AddSource(_cmbPaymentMethods, _service.GetPaymentMethods(new PaymentMethodsFilter()), "ID", "PaymentMethods");
            CiD.AddBinding(_cmbPaymentMethods, "PaymentMethodsId", Selector.SelectedValueProperty, _currModel);

            _intBeforeFirstRate = CiD.AddIntegerUpDownBase(wrapPaymentType, _Labels.BeforeFirstRate);
            CiD.AddBinding(_intBeforeFirstRate, "BeforeFirstRateDay", IntegerUpDown.ValueProperty, _currModel);

            _intBetweenRate = CiD.AddIntegerUpDownBase(wrapPaymentType, _Labels.BetweenRate);
            CiD.AddBinding(_intBetweenRate, "BetweenRateDay", IntegerUpDown.ValueProperty, _currModel);

            _intRateTotal = CiD.AddIntegerUpDownBase(wrapPaymentType, _Labels.RateNumbers);
            CiD.AddBinding(_intRateTotal, "RateTotal", IntegerUpDown.ValueProperty, _currModel);

            _chkEndMonth =
                CiD.AddCheckBox(wrapPaymentType, _Labels.EndMonth);
            CiD.AddBinding(
                _chkEndMonth,
                "EndMonth",
                CheckBox.IsCheckedProperty,
                _currModel);

            _chkAutoClose =
                CiD.AddCheckBox(wrapPaymentType, _Labels.AutoClosedPayment);
            CiD.AddBinding(
                _chkAutoClose,
                "AutoClosed",
                CheckBox.IsCheckedProperty,
                _currModel);
            #endregion
            // The server map is drawn only when the current token belongs to a Mother server; it
            // lists all slave servers for mapping the payment type.
            if (Common.GlobalProperties.GlobalProperty.Instance().Token.ServerType == Common.Enum.ServerType.Mother)
            {
                var serverSlaves = _service.GetServerSlaves(new ServerSlaveFilter { All = true });
                DrawingTabServerMap(serverSlaves, _currModel);
            }

            #endregion Tab General

            #endregion tab
        }
        /// <summary>
        /// Returning null for both directions means there is no other step, so this page is the
        /// whole wizard.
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
                // Checks run in this order and only the first failing one shows its alert. Day
                // counts may be zero, but at least one rate is required: BeforeFirstRateDay 0,
                // BetweenRateDay 30, RateTotal 0 fails only on the last check.
                if (_currModel.PaymentType.IsNullOrEmpties())
                {
                    new PopUp(
                        TypePopUp.Alert,
                        _Labels.CodeNotValid,
                        null,
                        TextBlockDictionary.Normal,
                        LabelDictionary.SerachTab,
                        WindowsDictionary.ContentControl).ShowEx();

                    return false;
                }
                // An ID of 0 is treated as no payment method selected.
                if (_currModel.PaymentMethodsId == 0)
                {
                    new PopUp(
                        TypePopUp.Alert,
                        _Labels.PaymentMethodsNotValid,
                        null,
                        TextBlockDictionary.Normal,
                        LabelDictionary.SerachTab,
                        WindowsDictionary.ContentControl).ShowEx();
                    return false;
                }
                if (_currModel.BeforeFirstRateDay < 0)
                {
                    new PopUp(
                        TypePopUp.Alert,
                        _Labels.BeforeFirstRateNotValid,
                        null,
                        TextBlockDictionary.Normal,
                        LabelDictionary.SerachTab,
                        WindowsDictionary.ContentControl).ShowEx();
                    return false;
                }
                if (_currModel.BetweenRateDay < 0)
                {
                    new PopUp(
                        TypePopUp.Alert,
                        _Labels.BetweenRateNotValid,
                        null,
                        TextBlockDictionary.Normal,
                        LabelDictionary.SerachTab,
                        WindowsDictionary.ContentControl).ShowEx();
                    return false;
                }
                if (_currModel.RateTotal <= 0)
                {
                    new PopUp(
                        TypePopUp.Alert,
                        _Labels.RateTotalNotValid,
                        null,
                        TextBlockDictionary.Normal,
                        LabelDictionary.SerachTab,
                        WindowsDictionary.ContentControl).ShowEx();
                    return false;
                }

                // The editor and time are stamped only after every check has passed, so a rejected
                // attempt leaves them unchanged.
                _currModel.UpdateBy = Common.GlobalProperties.GlobalProperty.Instance().User;
                _currModel.UpdateDate = DateTime.Now;
                // Called on every successful validation, whether or not the server map tab was
                // drawn.
                SetServerMap(_currModel);
                // The validated model becomes the wizard result, and the owning page wizard is
                // flagged to refresh its view.
                ModelResult = _currModel;
                ((PageWizard)PageWizard).RefreshView = true;
                return true;
            }
            catch (Exception ex)
            {
                // Any exception is logged and the step reports invalid, so the wizard does not
                // finish on a failure.
                Logger.Error(ex);
                return false;
            }
        }
        #endregion
    }
}
