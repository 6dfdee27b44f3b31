/*
 * Provides a single-step wizard page that edits one ticket type. Drawing builds a General tab with
 * code, description and a value field, fills them from the model in edit mode, and adds a server
 * map tab when the session token belongs to a master server. Validate checks code and description,
 * then writes the fields into the very model passed to the constructor, stamps the user and time,
 * and sets it as ModelResult for the hosting PageWizard to read.
 */
using Common;
using Common.Enum;
using Common.Helper.Extention;
using Common.Model;
using Common.Model.Filter;
using GlobalProperties = Common.GlobalProperties;
using Client.Services;
using System;
using VisualApplicationFramework;
using Xceed.Wpf.Toolkit;
using NerpLabels._Labels;
using VisualApplicationFramework.Wizard;
using System.Windows.Controls;

namespace Client.Modules.TicketsTypes.Wizard
{
    /// <summary>
    /// Interaction logic for Wizard_TicketsType.xaml
    /// </summary>
    public partial class Wizard_TicketsType : AncestralStepWizard
    {
        private TextBox _txtCode;
        private TextBox _txtDescription;
        private DoubleUpDown _dblTicketsTypeValue;
        private TicketsTypeModel _currModel;

        private TabItem _tabGeneral;

        Service _service;

        /// <summary>
        /// The step flags combine All with Left when the model's ID is 0 and with Right otherwise,
        /// so new and existing records pass different flags to the base.
        /// </summary>
        public Wizard_TicketsType(Service service, TicketsTypeModel model, string title)
            : base(model, title, StepType.All | ((model.ID == 0) ? StepType.Left : StepType.Right))
        {
            InitializeComponent();

            this._service = service;
            this._currModel = model;
        }

        protected override void AfterLoad(object sender, EventArgs e)
        {
            base.AfterLoad(sender, e);

            _txtCode.Focus();
        }

        protected override void Drawing()
        {
            #region Tab
            //TabControl
            this._tab = CiD.AddTabControl();
            this.Content = _tab;

            //Dati Tab
            _tabGeneral = CiD.AddTabItem(_tab, Labels.General);

            WrapPanel wrapPanel = CiD.AddWrapPanel(_tabGeneral);

            _txtCode = CiD.AddTextBox(wrapPanel, Labels.Code);
            _txtDescription = CiD.AddTextBox(wrapPanel, Labels.Description);
            _dblTicketsTypeValue = CiD.AddDoubleUpDown(wrapPanel, Labels.Value);
            // The value starts empty for a new record and is limited to 0–100 in steps of 0.01;
            // edit mode then overwrites it with the stored value.
            _dblTicketsTypeValue.Value = null;
            _dblTicketsTypeValue.Increment = 0.01;
            _dblTicketsTypeValue.Maximum = 100;
            _dblTicketsTypeValue.Minimum = 0;

            if (IsEdit) // Modifica
            {
                _txtCode.Text = _currModel.Code;
                _txtDescription.Text = _currModel.Description;
                _dblTicketsTypeValue.Value = _currModel.ValueForTicket;
            }

            // The server map tab is drawn only on a master server and loads every slave server to
            // map against the current model.
            if (GlobalProperties.GlobalProperty.Instance().Token.ServerType == ServerType.Master)
            {
                var serverSlaves = _service.GetServerSlaves(new ServerSlaveFilter { All = true });
                DrawingTabServerMap(serverSlaves, _currModel);
            }
            #endregion
        }

        /// <summary>
        /// Returning null from both step methods means the wizard has no step before or after this
        /// page.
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
                // The code is checked before the description. On either failure a warning is shown
                // and false is returned before the model is touched.
                if (_txtCode.Text.IsNullOrEmpties())
                {
                    PopUp popUp = new PopUp(TypePopUp.warning, Labels.CodeNotValid);
                    popUp.ShowEx();
                    return false;
                }
                if (_txtDescription.Text.IsNullOrEmpties())
                {
                    PopUp popUp = new PopUp(TypePopUp.warning, Labels.DescriptionNotValid);
                    popUp.ShowEx();
                    return false;
                }

                // The model is written only after both checks pass; ValueForTicket may be null if
                // the value field was left empty.
                _currModel.Code = _txtCode.Text;
                _currModel.Description = _txtDescription.Text;
                _currModel.ValueForTicket = _dblTicketsTypeValue.Value;
                _currModel.UpdateBy = GlobalProperties.GlobalProperty.Instance().User;
                _currModel.UpdateDate = DateTime.Now;

                this.SetServerMap(_currModel);

                base.ModelResult = _currModel;

                (this.PageWizard as PageWizard).RefreshView = true;

                return true;
            }
            catch (Exception ex)
            {
                // Any exception is logged and Validate returns false, though fields already copied
                // into the model stay changed.
                Common.Helper.Logger.Error(ex);
                return false;
            }
        }
    }
}
