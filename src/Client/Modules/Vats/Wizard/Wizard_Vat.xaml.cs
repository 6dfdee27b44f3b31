/*
 * Holds the one-step wizard page that edits a VatModel's code and value. The base constructor gets
 * the model and step flags: always SAVE, plus FIRST when the model's ID is nonzero. Drawing builds
 * a tab with a text box and a DoubleUpDown, fills them from the model when IsEdit, and on a master
 * server adds a server-map tab listing all slaves. Validate checks both inputs and writes them,
 * with the current user and time, into the same model object it received. It then applies the
 * server map and hands the model back as ModelResult.
 */
using Client.Services;
using Common.Helper;
using Common.Helper.Extention;
using Common.Model;
using Common.Model.Filter;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using VisualApplicationFramework;
using VisualApplicationFramework.ServerMap;
using VisualApplicationFramework.Wizard;
using Xceed.Wpf.Toolkit;
using _CiD = VisualApplicationFramework.CiD;

namespace Client.Modules.Vats.Wizard
{
    /// <summary>
    /// Logica di interazione per Wizard_Vat.xaml
    /// </summary>
    public partial class Wizard_Vat : AncestralStepWizard
    {
        #region Controlllo

        private TextBox _txtVatCode;
        private DoubleUpDown _dblVatValue;

        #endregion Controllo
        #region Messagge

        #endregion Messagge
        #region Members

        /// <summary>
        /// This is the caller's own object, so Validate changes it in place.
        /// </summary>
        private VatModel _currModel;
        private TabItem _tabGeneral;

        private global::Client.Services.Service _service;
        #endregion Members

        #region Constructors

        /// <summary>
        /// A new VatModel with ID 0 yields SAVE | NONE; an existing one with, say, ID 5 yields SAVE
        /// | FIRST.
        /// </summary>
        public Wizard_Vat(global::Client.Services.Service service, VatModel vatModel, string title) : base(vatModel, title, StepType.SAVE | (((Models)vatModel).ID == 0 ? StepType.NONE : StepType.FIRST))
        {
            InitializeComponent();

            _service = service;
            _currModel = vatModel;
        }
        #endregion Constructors

        #region AncestralStepWizard override

        protected override void AfterLoad(object sender, EventArgs e)
        {
            base.AfterLoad(sender, e);
            // Relies on Drawing having already created the text box.
            _txtVatCode.Focus();
        }

        protected override void Drawing()
        {
            _tab = _CiD.AddTabControl();
            Content = _tab;

            _tabGeneral = _CiD.AddTabItem(_tab, NerpLabels._Labels.Labels.General);

            WrapPanel wrapPanelGeneral = _CiD.AddWrapPanel(_tabGeneral);

            _txtVatCode = _CiD.AddTextBox(wrapPanelGeneral, NerpLabels._Labels.Labels.VatCode);
            _dblVatValue = _CiD.AddDoubleUpDown(wrapPanelGeneral, NerpLabels._Labels.Labels.VatValue);
            // The value starts at 0 and is limited to 0–1 in steps of 0.01.
            _dblVatValue.Value = 0;
            _dblVatValue.Increment = 0.01;
            _dblVatValue.Maximum = 1;
            _dblVatValue.Minimum = 0;

            // Without IsEdit the code box stays empty and the value stays at 0.
            if (IsEdit)
            {
                _txtVatCode.Text = _currModel.VatCode;
                _dblVatValue.Value = _currModel.VatValue;
            }

            if (Common.GlobalProperties.GlobalProperty.Instance().Token.ServerType == Common.Enum.ServerType.MASTER)
            {
                // All = true requests every server slave for the server-map tab.
                ServerSlaveModel[] lstServerSlave = _service.GetServerSlaves(new ServerSlaveFilter() { All = true });

                DrawingTabServerMap(lstServerSlave, _currModel);
            }
        }

        public override AncestralStepWizard GetNextStepPage()
        {
            // Returning null from both step methods leaves the wizard with this single page.
            return null;
        }

        public override AncestralStepWizard GetPreviousStepPage()
        {
            return null;
        }

        public override Boolean Validate()
        {
            try
            {

                if (_txtVatCode.Text.IsNullOrEmpties())
                {
                    new PopUp(TypePopUp.WARNING, NerpLabels._Labels.Labels.CodeNotValid).ShowEx();
                    return false;
                }
                // Value is null when the user clears the box.
                if (_dblVatValue.Value == null)
                {
                    new PopUp(TypePopUp.WARNING, NerpLabels._Labels.Labels.ValueNotValid).ShowEx();
                    return false;
                }

                _currModel.VatCode = _txtVatCode.Text;
                _currModel.VatValue = _dblVatValue.Value.GetValueOrDefault();

                _currModel.UpdateBy = Common.GlobalProperties.GlobalProperty.Instance().User;
                _currModel.UpdateDate = DateTime.Now;

                base.SetServerMap(_currModel);

                // The wizard's result is set to the edited model, and RefreshView is set on the
                // PageWizard.
                ModelResult = _currModel;
                (PageWizard as PageWizard).RefreshView = true;
                return true;
            }
            catch (Exception x)
            {
                // Any exception is logged and false is returned, so the wizard does not accept the
                // step.
                Logger.Error(x, (int)App.LoggerEventId.Validate);
                return false;
            }
        }
        #endregion AncestralStepWizard override
    }
}
