/*
 * Single-step wizard page that edits one warehouse: its name, a read-only value, its CediCode and,
 * on a Master server, the server slave it belongs to and its server map. Drawing builds the
 * General tab and fills it when editing. Validate checks the name locally and then through a
 * CheckWarehouseRequest, then copies the fields onto the model and publishes it as ModelResult for
 * the hosting PageWizard.
 */
using Client.Services;
using Common.Enum;
using Common.GlobalProperties;
using Common.Helper.Extention;
using Common.Model;
using Common.Model.Filter;
using Common.Service;
using Common.Service.ServiceModel.Warehouse.Request;
using Common.Service.ServiceModel.Warehouse.Response;
using CR_ClientManagerService;
using NerpLabels;
using NerpLabels._Labels;
using ServiceStack;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using VisualApplicationFramework;
using VisualApplicationFramework.Controls;
using VisualApplicationFramework.Wizard;

namespace Client.Modules.Warehouses.Wizard
{
    public partial class Wizard_Warehouse : AncestralStepWizard
    {
        #region Field

        private TextBox _txtWarehouse = null;
        private TextBox _txtValue = null;
        private TextBox _txtCediCode = null;
        private ComboBox _cmbServerSlave = null;

        private WarehouseModel _currModel = null;
        private TabItem _tabGeneral = null;

        private Service _service = null;
        private ClientManagerService _client = null;
        #endregion Field

        #region Constructors
        public Wizard_Warehouse(Service service, ClientManagerService client, WarehouseModel warehouseModel, string title) :
            base(warehouseModel, title, (StepType.General | ((warehouseModel.ID == 0) ? StepType.None : StepType.ServerMap)))
        {
            InitializeComponent();
            this._service = service;
            this._client = client;
            _currModel = warehouseModel;
        }
        #endregion Constructors

        #region Method

        protected override void AfterLoad(object sender, EventArgs e)
        {
            base.AfterLoad(sender, e);
            _txtWarehouse.Focus();
            // The change flag is reset after the base load, so the model counts as unchanged when
            // the page opens.
            _currModel.IsChanged = false;
        }

        protected override void Drawing()
        {
            _tab = CiD.AddTabControl(default, TabControlDictionary.TabCMS);
            this.Content = _tab;

            _tabGeneral = CiD.AddTabItem(_tab, Labels.General, TabItemDictionary.WizardTab);
            WrapPanel wrpMain = CiD.AddWrapPanel(_tabGeneral, WrapPanelDictionary.WizardPanel);

            _txtWarehouse = CiD.AddTextBox(wrpMain, Labels.Warehouse, TextBoxDictionary.WizardTextBox, LabelDictionary.WithMeRequiredMarginLabel);
            _txtValue = CiD.AddTextBox(wrpMain, Labels.Value, TextBoxDictionary.WizardTextBox, LabelDictionary.WithMeRequiredMarginLabel);
            // The value is only shown: it is formatted with CurrencyToString when editing, and
            // Validate never copies it back.
            _txtValue.IsReadOnly = true;

            _txtCediCode = CiD.AddTextBox(wrpMain, Labels.CeDiCode, TextBoxDictionary.WizardTextBox, LabelDictionary.WithMeRequiredMarginLabel);
            if (IsEdit)
            {
                _txtWarehouse.Text = _currModel.Warehouse;
                _txtValue.Text = _currModel.Value.ToString(Common.StringFormat.LR_StringFormat.CurrencyToString);
                _txtCediCode.Text = _currModel.CediCode;
            }

            if(GlobalProperty.Instance().Token.ServerType == ServerType.Master)
            {
                // Server slaves are fetched only on a Master server, and the same list feeds both
                // the combo box and the server map tab.
                var serverSlave = _service.GetServerSlaves(new ServerSlaveFilter(isExport:false,fillServers:false) { All = true });
                _cmbServerSlave = CiD.AddComboBox(wrpMain, Labels.ServerSlave, LabelDictionary.WithMeRequiredMarginLabel, ComboboxDictionary.WizardComboBox);
                // A blank entry with ID 0 is appended as the "no slave" choice; when editing, a
                // null ServerSlaveId is shown as 0, which selects this blank entry.
                CiD.AddSource(_cmbServerSlave, serverSlave.Concat(new ServerSlaveModel[] { new ServerSlaveModel() { ID = 0, Name = "" } }), "ID", "Name");
                if (IsEdit)
                {
                    _cmbServerSlave.SelectedValue = _currModel.ServerSlaveId ?? 0;
                }
                DrawingTabServerMap(serverSlave, _currModel, true);
            }

        }

        /// <summary>
        /// The wizard has only this one page, so both navigation methods return null.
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
                // An empty name is rejected before the model is touched.
                if (_txtWarehouse.Text.IsNullOrEmpties())
                {
                    new PopUp(TypePopUp.Warning, Labels.WarehouseNotValid, null, TextBlockDictionary.DefaultTextBlock, LabelDictionary.NormalLabel, WindowsDictionary.DefaultPopUp).ShowEx(); ;
                    return false;
                }
                // The fields are copied first because the check request carries the whole model;
                // if the server rejects it, the model is already changed but ModelResult is not
                // set.
                _currModel.Warehouse = _txtWarehouse.Text;
                _currModel.CediCode = _txtCediCode.Text;
                _currModel.UpdateBy = GlobalProperty.Instance().User;
                _currModel.UpdateDate = DateTime.Now;

                CheckWarehouseResponse result = _client.EncryptedClient.Post(new CheckWarehouseRequest(_currModel));
                if (!result.Result)
                {
                    new PopUp(TypePopUp.Warning, Labels.WarehouseNotValid, null, TextBlockDictionary.DefaultTextBlock, LabelDictionary.NormalLabel, WindowsDictionary.DefaultPopUp).ShowEx(); ;
                    return false;
                }
                if (GlobalProperty.Instance().Token.ServerType == ServerType.Master)
                {
                    // The blank entry maps to null. Selecting ID 0 stores null, and selecting ID 7
                    // stores 7.
                    _currModel.ServerSlaveId = _cmbServerSlave.SelectedValue.ToIntOrNull().GetValueOrDefault() != 0 ? (long?)_cmbServerSlave.SelectedValue : null;
                }
                // ModelResult is set only here, after every check has passed; an exception is
                // logged and returns false without showing a popup.
                SetServerMap(_currModel);
                base.ModelResult = _currModel;
                (base.PageWizard as PageWizard).RefreshView = true;
                return true;
            }
            catch (Exception ex)
            {
                Common.Helper.Logger.Error(ex);
            }
            return false;
        }

        #endregion Method
    }
}
