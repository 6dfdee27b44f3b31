/*
 * Provides a single-page wizard for creating or editing a price group model. Drawing builds a
 * general tab of inputs, limits the two percentage spinners, and fills the inputs from the model
 * when editing. On a master server, Drawing also adds a server map tab built from all slave
 * servers. Validate rejects an empty name, then copies every input back into the shared model,
 * stamps the current user and time, stores the server map and hands the model back as ModelResult.
 * Both navigation methods return null, so no other page comes before or after this one.
 */
#pragma warning disable 1591

namespace Client.Modules._PriceGroups.Wizard {
    using Common;
    using Common.GlobalProperties;
    using Common.Helper;
    using Common.Helper.Extention;
    using Common.Model;
    using Common.Model.Filter;

    using CR_ClientManagerService;

    using _Labels = CynerenLabels._Labels.Labels;

    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    using VisualApplicationFramework;
    using VisualApplicationFramework.Wizard;

    using Client.Services;

    /// <summary>
    /// Interaction logic for Wizard_PriceGroups.xaml
    /// </summary>
    public partial class Wizard_PriceGroups : AncestralStepWizard {

        #region private fields

        private TextBox _txtPriceGroup;
        private Xceed.Wpf.Toolkit.DoubleUpDown _dblMaxPromoPercent;
        private Xceed.Wpf.Toolkit.DoubleUpDown _dblCardDiscountPercent ;
        private CheckBox _chkBlocked;
        private CheckBox _chkCanPromo;
        private CheckBox _chkCanDiscount;
        private ComboBox _cmbCurrencies;
        
        private PriceGroupsModel _currModel;
        private TabItem _tabGeneral;
        private Service _service;
        private ClientManagerService _client;
        #endregion

        #region Constroctor
        public Wizard_PriceGroups( ClientManagerService client, Service service, PriceGroupsModel priceGroupsModel, string title)
            : base(priceGroupsModel, title, StepType.First | StepType.Ending | (priceGroupsModel.ID == 0 ? StepType.None : StepType.Center)) {
            InitializeComponent();
            _client = client;
            _service = service;
            _currModel = priceGroupsModel;
        }

        protected override void AfterLoad(object sender, EventArgs e) {
            base.AfterLoad(sender, e);
            // The flag is cleared after base.AfterLoad, so the model starts out unchanged once the
            // page has loaded.
            _currModel.IsChanged = false;
        }

        ///<summary>
        ///در این تابع کنترل های فرم مربوط به ویرایش یا ثبت یک ماژول طراحی می شوند
        ///</summary>
        protected override void Drawing() {
            _tab = CiD.AddTabControl();
            Content = _tab;
            _tabGeneral = CiD.AddTabItem(_tab, _Labels.General);
            var wrpGeneral = CiD.AddWrapPanel(_tabGeneral);

            _txtPriceGroup = CiD.AddTextBox(wrpGeneral, _Labels.PriceGroup);
            _chkBlocked = CiD.AddCheckBox(wrpGeneral, _Labels.Blocked);
            _chkCanPromo = CiD.AddCheckBox(wrpGeneral, _Labels.CanPromo);
            _chkCanDiscount = CiD.AddCheckBox(wrpGeneral, _Labels.CanDiscount);
            _dblMaxPromoPercent = CiD.AddDoubleUpDown(wrpGeneral, _Labels.MaxPromoPercent);
            // The promotion cap runs from 0 to 100 in steps of 5 and starts at 100 for a new
            // group; when editing, it is replaced with the stored MaxDiscountPercent.
            _dblMaxPromoPercent.Maximum = 100;
            _dblMaxPromoPercent.Minimum = 0;
            _dblMaxPromoPercent.Value = 100;
            _dblMaxPromoPercent.Increment = 5;
            _cmbCurrencies = CiD.AddComboBox(wrpGeneral, _Labels.Currency);
            CiD.AddSourceEnum(_cmbCurrencies, typeof(Common.Enum.Currencies));
            _dblCardDiscountPercent = CiD.AddDoubleUpDown(wrpGeneral, _Labels.CardDiscountPercent);
            // The card discount is capped at 99 and starts at 0; a stored null reads back as 0
            // through GetValueOrDefault.
            _dblCardDiscountPercent.Maximum = 99;
            _dblCardDiscountPercent.Minimum = 0;
            _dblCardDiscountPercent.Value = 0;
            _dblCardDiscountPercent.Increment =1;
            if (IsEdit) {
                _txtPriceGroup.Text = _currModel.PriceGroup;
                _chkBlocked.IsChecked = _currModel.Blocked;
                _chkCanPromo.IsChecked = _currModel.CanPromo;
                _chkCanDiscount.IsChecked = _currModel.CanDiscount;
                _dblMaxPromoPercent.Value = _currModel.MaxDiscountPercent;
                // The combo box is filled from the Currencies enum, so the selection is matched by
                // the enum's integer value.
                _cmbCurrencies.SelectedValue = _currModel.Currency.ToInt();
                _dblCardDiscountPercent.Value = _currModel.CardDiscountPercent.GetValueOrDefault();
            }
            // Token is asserted to be non-null here; only a master server draws the server map
            // tab, which lists every slave through the All filter.
            if (GlobalProperty.Instance().Token!.ServerType == Common.Enum.ServerType.Master) {
                DrawingTabServerMap(_service.GetServerSlaves(new ServerSlaveFilter() { All = true }), _currModel);
            }
        }
        #endregion Constroctor

        #region Next,Previous,Validate

        ///<summary>
        ///در این تابع صفحه بعدی ویزارد جاری مشخص میشود
        ///</summary>
        public override AncestralStepWizard? GetNextStepPage() {
            // Returning null means no page follows this one.
            return null;
        }

        ///<summary>
        ///در این تابع صفحه قبلی ویراد جاری مشخص می شود
        ///</summary>
        public override AncestralStepWizard? GetPreviousStepPage() {
            return null;
        }

        ///<summary>
        ///در  این تابع مقادیر ورودی کاربر کنترل می شود و در صورت معتبر بودن آماده بازگشت به واسط اصلی می شود
        ///</summary>
        public override bool Validate() {
            bool result;
            try {
                ///در صورتی که مقدار وارد شده ی تابع خالی بود پیغام مربوطه داده می شوند
                if (_txtPriceGroup.Text.IsNullOrEmpties()) {
                    new PopUp(TypePopUp.Erorr,_Labels.PriceGroupNotValid).ShowEx();
                    return false;
                }

                _currModel.PriceGroup = _txtPriceGroup.Text;
                _currModel.Blocked = _chkBlocked.IsChecked.GetValueOrDefault();
                _currModel.CanPromo = _chkCanPromo.IsChecked.GetValueOrDefault();
                _currModel.CanDiscount = _chkCanDiscount.IsChecked.GetValueOrDefault();
                // An unset spinner falls back to 0 through GetValueOrDefault.
                _currModel.MaxDiscountPercent = _dblMaxPromoPercent.Value.GetValueOrDefault();
                _currModel.Currency = _cmbCurrencies.SelectedValue.ToInt().ToEnum<Common.Enum.Currencies>();
                var val = _dblCardDiscountPercent.Value.GetValueOrDefault();
                // Zero is stored as null: for example, 15 is saved as 15, while 0 is saved as
                // null.
                _currModel.CardDiscountPercent = val>0? val:null;
                _currModel.UpdateBy = GlobalProperty.Instance().User;
                _currModel.UpdateDate = DateTime.Now;
                // SetServerMap runs before ModelResult is assigned, so the returned model already
                // carries the server map.
                SetServerMap(_currModel);
                ModelResult = _currModel;
                (PageWizard as PageWizard)!.RefreshView = true;
                result = true;
            }
            catch (Exception exp) {
                // Any exception while copying values is logged and becomes a false result instead
                // of propagating; fields set before the failure stay set on the model.
                Logger.Error(exp);
                result = false;
            }
            return result;
        }

        #endregion Next,Previous,Validate
    }
}
#pragma warning restore 1591
