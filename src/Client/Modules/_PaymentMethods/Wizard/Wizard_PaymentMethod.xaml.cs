/*
 * Provides a single-step wizard page that edits one PaymentMethodsModel. Drawing builds a General
 * tab with a text box and an enum combo box bound to the model, and adds a server-map tab when the
 * token's server type is a cloud server. Validate copies the control values back into the model,
 * rejects an empty name, stamps the current user and time, applies the server map and publishes
 * the model as ModelResult. There is no next or previous step.
 */
using Client.Services;
using Common.Enum;
using Common.Helper;
using Common.Helper.Extention;
using Common.Model;
using Common.Model.Filter;
using System;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using VisualApplicationFramework;
using VisualApplicationFramework.Wizard;

namespace Client.Modules._PaymentMethods.Wizard
{
    /// <summary>
    /// Interaction logic for Wizard_PaymentMethod.xaml
    /// </summary>
    public partial class Wizard_PaymentMethod : AncestralStepWizard
    {
        private TextBox _txtPaymentMethod;
        private ComboBox _cmbFattElettPaymentType;
        private PaymentMethodsModel _currModel;
        private TabItem _tabGeneral;

        private Service _service;
        /// <summary>
        /// The step flags combine DefaultPageWithDrawingServerSlave with NoneStep for a new model
        /// (ID 0) or with ShowEnableToView for an existing one.
        /// </summary>
        public Wizard_PaymentMethod(Service service, PaymentMethodsModel currModel, string title) :
            base((object)currModel, title, StepType.DefaultPageWithDrawingServerSlave| (currModel.ID==0?StepType.NoneStep: StepType.ShowEnableToView))
        {
            InitializeComponent();
             _currModel = currModel;

            _service = service;
        }
        #region Class Event
        protected override void AfterLoad(object sender, EventArgs e)
        {
            base.AfterLoad(sender, e);

            _txtPaymentMethod.Focus();
            // IsChanged is reset after loading, so values pushed into the controls by the bindings
            // do not count as user edits.
            _currModel.IsChanged = false;
        }
        #endregion
        #region Override Method
        protected override void Drawing()
        {
            _tab = CiD.AddTabControl();
            this.Content = _tab;

            _tabGeneral = CiD.AddTabItem(_tab, NerpLabels._Labels.Labels.General);
            
            WrapPanel wrapPanel = CiD.AddWrapPanel(_tabGeneral);

            _txtPaymentMethod = CiD.AddTextBox(wrapPanel, NerpLabels._Labels.Labels.PaymentMethod, labelDictionary: LabelDictionary.WizardRocLabel);
            CiD.AddBinding(_txtPaymentMethod, NameOf<PaymentMethodsModel>.Prop(x => x.PaymentMethods), TextBox.TextProperty, _currModel);

            _cmbFattElettPaymentType = CiD.AddComboBox(wrapPanel, NerpLabels._Labels.Labels.FattElettPaymentType, LabelDictionary.WizardRocLabel);
            CiD.AddSourceEnum(_cmbFattElettPaymentType, typeof(FattElettPaymentType));

            CiD.AddBinding(_cmbFattElettPaymentType, "_FattElettPaymentType", ComboBox.SelectedValueProperty, _currModel);

            //if Cloud Server Add Tab Server Access
            if (Common.GlobalProperties.GlobalProperty.Instance().Token.ServerType == ServerType.CLOUD_SERVER)
                DrawingTabServerMap(_service.GetServerSlaves(new ServerSlaveFilter(false, false) { All = true }), _currModel);
        }


        public override AncestralStepWizard GetNextStepPage() => null;

        public override AncestralStepWizard GetPreviousStepPage() => null;

        public override bool Validate()
        {
            try
            {
                _currModel.PaymentMethods = _txtPaymentMethod.Text;
                // With no combo selection, the nullable result falls back through
                // GetValueOrDefault to the enum's default value rather than failing.
                _currModel.FattElettPaymentType = _cmbFattElettPaymentType.SelectedValue.ToIntOrNull().ToEnumOrNull<FattElettPaymentType>().GetValueOrDefault();
               // An empty name shows a warning and returns false before ModelResult is set, so the
               // wizard publishes nothing.
               if(_currModel.PaymentMethods.IsNullOrEmpties())
                {
                    PopUp errorMsg = new PopUp(TypePopUp.WARNING, NerpLabels._Labels.Labels.CodeNotValid);
                    errorMsg.ShowEx();
                    return false;
                }

                _currModel.UpdateBy = Common.GlobalProperties.GlobalProperty.Instance().User;
                _currModel.UpdateDate = DateTime.Now;

                SetServerMap(_currModel);

                // ModelResult is set only after every check has passed, and the hosting PageWizard
                // is told to refresh its view.
                ModelResult = _currModel;
                (PageWizard as PageWizard).RefreshView = true;


                return true;
            }
            catch (Exception ex)
            {
                // Any exception during validation is logged and reported as a failed validation
                // rather than rethrown.
                Logger.Error(ex, 1000);
                return false;
            }
        }
        #endregion
    }
}
