/*
 * Edits a single restaurant hall record in a one-page wizard. Drawing builds a general tab and a
 * self-order limits tab, and fills them from the model when editing or with defaults otherwise.
 * The cover item is chosen through a discovery dialog: its ID is written straight onto the model,
 * while its code and description are cached in fields only for display. Validate checks the hall
 * name and the interval rule, copies the controls back into the same model instance, and hands
 * that instance back as ModelResult. Both step-navigation overrides return null, so there is no
 * other page.
 */
using Client.Services;
using Common.GlobalProperties;
using Common.Helper;
using Common.Helper.Extention;
using Common.Model;
using Common.Model.Filter;
using _Labels = NerpLabels._Labels.Labels;
using ClientModule.CS_ObjectProviders.Discovery;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using VisualApplicationFramework;
using VisualApplicationFramework.Controls.CustomControl;
using VisualApplicationFramework.Wizard;

namespace Client.Modules._RestaurantHalls.Wizard
{
    public partial class Wizard_RestaurantHall : AncestralStepWizard
    {
        private Service _service;
        private CR_ClientManagerService.ClientManagerService _client;

        private RestaurantHallModel _currModel;

        private TabItem _tabGeneral;
        private TextBox _txtHall;
        private TextBox _txtDescription;
        private CheckBox _chkEnabled;
        private TextBox _txtCoverItem;
        private ButtonCust _btnSelectCoverItem;
        private ButtonCust _btnClearCoverItem;
        private ComboBox _cmbCashBarrier;
        /// <summary>
        /// Display-only parts of the cover item; the authoritative value is _currModel.CoverItemId,
        /// and these two must be kept in step with it before updateCoverItemDisplay runs.
        /// </summary>
        private string _coverItemCode;
        private string _coverItemDescription;

        private TabItem _tabSelfOrder;
        private Xceed.Wpf.Toolkit.IntegerUpDown _intMaxDishes;
        private Xceed.Wpf.Toolkit.IntegerUpDown _intIntervalMinutes;
        private Xceed.Wpf.Toolkit.IntegerUpDown _intMaxPerItemPerCover;

        public Wizard_RestaurantHall(RestaurantHallModel model, string title, Service service, CR_ClientManagerService.ClientManagerService client)
            : base(model, title, StepType.Next | (model.ID == 0 ? 0 : StepType.Edit))
        {
            InitializeComponent();
            _currModel = model;
            _service = service;
            _client = client;
        }

        protected override void Drawing()
        {
            _tab = CiD.AddTabControl(null, TabControlDictionary.TempsTab);
            Content = _tab;

            _tabGeneral = CiD.AddTabItem(_tab, _Labels.General, TabItemDictionary.TempTab);
            var wpGeneral = CiD.AddWrapPanel(_tabGeneral, WrapPanelDictionary.Form);

            _txtHall = CiD.AddTextBox(wpGeneral, _Labels.RestaurantHalls, TextBoxDictionary.ReadWrite, LabelDictionary.Large);
            _txtHall.Focus();

            _txtDescription = CiD.AddTextBox(wpGeneral, _Labels.Description, TextBoxDictionary.ReadWrite, LabelDictionary.Large);

            _chkEnabled = CiD.AddCheckBox(wpGeneral, _Labels.Enabled, LabelDictionary.Large, CheckBoxDictionary.ReadWrite);

            var wpCover = CiD.AddWrapPanel(wpGeneral, WrapPanelDictionary.FormWithoutSizes);

            _txtCoverItem = CiD.AddTextBox(wpCover, _Labels.CoverItem, TextBoxDictionary.Medium, LabelDictionary.Large);
            _txtCoverItem.IsReadOnly = true;

            _btnSelectCoverItem = CiD.AddButton(wpCover, "", _Labels.Search_Img, ButtonDictionary.ImageOnly, ImageDictionary.Normal, LabelDictionary.Min);
            _btnSelectCoverItem.Click += btnSelectCoverItem_Click;

            _btnClearCoverItem = CiD.AddButton(wpCover, "", _Labels.Delete_Img, ButtonDictionary.ImageOnly, ImageDictionary.Normal, LabelDictionary.Min);
            _btnClearCoverItem.Click += btnClearCoverItem_Click;

            _cmbCashBarrier = CiD.AddComboBox(wpGeneral, _Labels.CashBarrier, LabelDictionary.Large, ComboboxDictionary.Normal);
            // The null-conditional means a null service response binds a null source instead of
            // throwing; items are shown by CashName and selected by ID, which matches
            // CashBarrierId below.
            CiD.AddSource(_cmbCashBarrier, _service.GetCashBarriers(new CashBarrierFilter(false, true))?.CashBarrierModels, nameof(CashBarrierModel.ID), nameof(CashBarrierModel.CashName));

            // === Tab Self-Order Limits ===
            _tabSelfOrder = CiD.AddTabItem(_tab, _Labels.SelfOrderLimits, TabItemDictionary.TempTab);
            var wpSelfOrder = CiD.AddWrapPanel(_tabSelfOrder, WrapPanelDictionary.Form);

            _intMaxDishes = CiD.AddIntegerUpDownBase(wpSelfOrder, _Labels.SelfOrderMaxDishes, IntegerUpDownDictionary.Normal, LabelDictionary.Large);
            _intIntervalMinutes = CiD.AddIntegerUpDownBase(wpSelfOrder, _Labels.SelfOrderIntervalMinutes, IntegerUpDownDictionary.Normal, LabelDictionary.Large);
            _intMaxPerItemPerCover = CiD.AddIntegerUpDownBase(wpSelfOrder, _Labels.SelfOrderMaxPerItemPerCover, IntegerUpDownDictionary.Normal, LabelDictionary.Large);

            // Zero is the lowest value the controls accept; null (an empty control) stays possible
            // and is what a new hall starts with.
            _intMaxDishes.Minimum = 0;
            _intIntervalMinutes.Minimum = 0;
            _intMaxPerItemPerCover.Minimum = 0;

            CiD.AddTextBlock(wpSelfOrder, _Labels.SelfOrderLimitsHallHint, TextBlockDictionary.TextBlockGeneral);

            if (IsEdit)
            {
                _txtHall.Text = _currModel.Hall;
                _txtDescription.Text = _currModel.Description;
                _chkEnabled.IsChecked = _currModel.Enabled;
                // Must run before any display update, because it fills the cached code and
                // description from the service using the model's stored ID.
                loadCoverItemDisplay();
                _cmbCashBarrier.SelectedValue = _currModel.CashBarrierId;

                _intMaxDishes.Value = _currModel.SelfOrderMaxDishes;
                _intIntervalMinutes.Value = _currModel.SelfOrderIntervalMinutes;
                _intMaxPerItemPerCover.Value = _currModel.SelfOrderMaxPerItemPerCover;
            }
            else
            {
                // A new hall defaults to enabled, with all three limits left empty.
                _chkEnabled.IsChecked = true;
                _intMaxDishes.Value = null;
                _intIntervalMinutes.Value = null;
                _intMaxPerItemPerCover.Value = null;
            }
        }

        private void loadCoverItemDisplay()
        {
            // With no cover item, nothing is fetched and the text box keeps its initial content.
            if (!_currModel.CoverItemId.HasValue) return;

            var items = _service.GetItems(new Common.Model.Filter.ItemsFilter(false, true, false) { ID = _currModel.CoverItemId.Value });
            var item = items?.ItemModels?.FirstOrDefault();
            // If the stored ID matches no item, the ID stays on the model but the box stays blank.
            if (item == null) return;

            _coverItemCode = item.ItemCode;
            _coverItemDescription = item.Description;
            updateCoverItemDisplay();
        }

        private void updateCoverItemDisplay()
        {
            // The display follows the model's ID, not the cached strings; for example, code "C01"
            // and description "Cover" show "C01 - Cover", and a cleared ID shows nothing.
            _txtCoverItem.Text = _currModel.CoverItemId.HasValue
                ? _coverItemCode + " - " + _coverItemDescription
                : null;
        }

        private void btnSelectCoverItem_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The current code is passed to the dialog so it can start from the existing choice.
            var discovery = new DiscoveryItem(System.Windows.Controls.SelectionMode.Single, _client, _coverItemCode);
            discovery.ShowEx();

            // A cancelled dialog or one with no selection leaves the model and the display
            // unchanged.
            if (discovery.DialogResult == true && discovery.SelectedItem != null)
            {
                // The model is changed here immediately, not in Validate.
                _currModel.CoverItemId = discovery.SelectedItem.ID;
                _coverItemCode = discovery.SelectedItem.ItemCode;
                _coverItemDescription = discovery.SelectedItem.Description;
                updateCoverItemDisplay();
            }
        }

        private void btnClearCoverItem_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Clearing also acts on the model at once, and all three values are reset together so
            // the display logic stays consistent.
            _currModel.CoverItemId = null;
            _coverItemCode = null;
            _coverItemDescription = null;
            updateCoverItemDisplay();
        }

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
                if (_txtHall.Text.IsNullOrEmpties())
                {
                    new PopUp(TypePopUp.Information, _Labels.RestaurantHallNotValid).ShowEx();
                    return false;
                }

                // The interval is checked only when a positive dish limit is set. For example, max
                // dishes 5 with an interval of 0 or empty shows a popup and returns false, while
                // max dishes empty or 0 skips the check.
                if (_intMaxDishes.Value.HasValue && _intMaxDishes.Value.Value > 0)
                {
                    // Cuando hay límite de platos, el intervalo es obligatorio.
                    if (_intIntervalMinutes.Value == null || _intIntervalMinutes.Value.Value <= 0)
                    {
                        new PopUp(TypePopUp.Information, _Labels.SelfOrderIntervalRequired).ShowEx();
                        return false;
                    }
                }

                // Nothing is written to the model until both checks pass, so a failed validation
                // leaves these fields as they were.
                _currModel.Hall = _txtHall.Text;
                _currModel.Description = _txtDescription.Text;
                // An indeterminate checkbox (null) is saved as enabled.
                _currModel.Enabled = _chkEnabled.IsChecked.GetValueOrDefault(true);
                _currModel.CashBarrierId = _cmbCashBarrier.SelectedValue.ToLongOrNull();

                // Empty controls are stored as null, so the limits stay nullable on the model.
                _currModel.SelfOrderMaxDishes = _intMaxDishes.Value;
                _currModel.SelfOrderIntervalMinutes = _intIntervalMinutes.Value;
                _currModel.SelfOrderMaxPerItemPerCover = _intMaxPerItemPerCover.Value;

                _currModel.UpdateBy = GlobalProperty.Instance().User;
                _currModel.UpdateDate = DateTime.Now;

                // The edited instance itself is returned, and RefreshView asks the host wizard to
                // reload its view after the page closes.
                ModelResult = _currModel;
                ((PageWizard)PageWizard).RefreshView = true;
                return true;
            }
            catch (Exception ex)
            {
                // Any exception is logged under code 1000 and reported as a failed validation, so
                // the page stays open instead of crashing.
                Logger.Error(ex, 1000);
                return false;
            }
        }
    }
}
