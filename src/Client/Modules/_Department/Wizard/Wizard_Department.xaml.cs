/*
 * Builds a single-page WPF wizard step for editing a DepartmentModel. The constructor stores the
 * model and services, and Drawing builds a tab of controls bound to the model's properties.
 * Validate checks the required fields, stamps the audit fields and returns the model as the wizard
 * result. Two selection handlers keep the cost-enhancement controls consistent: the parameter
 * panel is hidden for no enhancement, and the enhancement combo is enabled only for resale goods.
 * On a LOCAL server a server map tab is also drawn, and Validate passes the model to SetServerMap.
 */
using System;
using System.Windows;
using Client.Services;
using Common;
using Common.Enum;
using Common.Helper;
using Common.Helper.Extention;
using Common.GlobalProperties;
using Common.BindingConverter;
using Common.Model;
using Common.Model.Filter;
using StandardHelper.Enum;
using VisualApplicationFramework;
using VisualApplicationFramework.Wizard;
using Xceed.Wpf.Toolkit;
using Xceed.Wpf.Toolkit.Primitives;
using System.Windows.Controls;
using CR_ClientManagerService;
using _Labels = NerpLabels._Labels.Labels;
using System.Windows.Controls.Primitives;


namespace Client.Modules._Department.Wizard;

/// <summary>
/// Logica di interazione per Wizard_Department.xaml
/// </summary>
public partial class Wizard_Department : AncestralStepWizard
{
    private Service _service { get; set; }
    private ClientManagerService _client { get; set; }
    private DepartmentModel _currModel { get; set; }
    #region FIELDS

    private TabItem? _tabGeneral = null;
    private IntegerUpDown? _intId = null;
    private TextBox? _txtDepartment = null;
    private CheckBox? _chkEnabledTicket = null;
    private CheckBox? _chkEnabledTicketDiscount = null;
    private CheckBox? _chkViewPriceHt = null;
    private ComboBox? _cmbSellType = null;
    private ComboBox? _cmbItemType = null;
    private ComboBox? _cmbCostEnhancement = null;
    private DoubleUpDown? _dblEnhancementCostParam = null;
    private WrapPanel? _wrapCostEnhancement = null;
    private Label? _lblCostEnhancementParam = null;

    #endregion

    //START
    public Wizard_Department(DepartmentModel depModel,
        string title, Service service, ClientManagerService client)
        : base(depModel, title,
            StepType.INFO | ((depModel.ID == 0)? StepType.ADD : StepType.EPIMODIFICATION ))
    {
        // The base receives INFO combined with ADD when the model's ID is 0 and EPIMODIFICATION
        // otherwise, so an ID of 0 marks the department as new.
        InitializeComponent();
        this._currModel = depModel;
        this._service = service;
        this._client = client;
    }


    #region AFTER LOAD

    protected override void AfterLoad(object? sender, EventArgs e)
    {
        base.AfterLoad(sender, e);
        // _intId is created in Drawing, so this relies on Drawing having run before the page
        // finishes loading.
        _intId!.Focus();
        // Cleared after the base load so the model counts as unchanged when the page first
        // appears.
        _currModel.IsChanged = false;
    }

    #endregion
    
    #region DRAWING AREA

    protected override void Drawing()
    {
        #region TAB
        //###################################################################################
        //                                              TAB		    
        //###################################################################################
        // add first tab item order
        _tab = CiD.AddTabControl();
        // The tab control replaces the page's whole content, so every later control hangs off this
        // tab.
        this.Content = _tab;      
        _tabGeneral = CiD.AddTabItem(_tab, _Labels.General);
        #endregion        
        #region TAB GENERAL
        var wrpL1 = CiD.AddWrapPanel(_tabGeneral);
        _intId = CiD.AddIntegerUpDownBase(wrpL1, _Labels.ID);
        CiD.AddBinding(_intId, nameof(DepartmentModel.DepartmentID), UpDownBase<int?>.ValueProperty, _currModel);
        _txtDepartment = CiD.AddTextBox(wrpL1, _Labels.Department);
        CiD.AddBinding(_txtDepartment, nameof(DepartmentModel.Department), TextBox.TextProperty, _currModel);
        _chkEnabledTicket = CiD.AddCheckBox(wrpL1, _Labels.EnabledTicket);
        CiD.AddBinding(_chkEnabledTicket, nameof(DepartmentModel.EnabledTicket), ToggleButton.IsCheckedProperty, _currModel);
        _chkEnabledTicketDiscount = CiD.AddCheckBox(wrpL1, _Labels.EnabledTicketDiscount);
        CiD.AddBinding(_chkEnabledTicketDiscount, nameof(DepartmentModel.EnabledTicketDiscount), ToggleButton.IsCheckedProperty, _currModel);
        _cmbItemType = CiD.AddComboBox(wrpL1, _Labels.ItemType);
        CiD.AddSourceEnum(_cmbItemType, typeof(ItemsType));
        // Each combo is filled from an enum and bound through a converter built for that same enum
        // type.
        CiD.AddBinding(_cmbItemType, nameof(DepartmentModel.ItemsType),
            Selector.SelectedValueProperty, _currModel,
            converter: new BindConvKeyValueCmb(typeof(ItemsType)));
        _cmbSellType = CiD.AddComboBox(wrpL1, _Labels.SellType);
        CiD.AddSourceEnum(_cmbSellType, typeof(SellType));
        CiD.AddBinding(_cmbSellType, nameof(DepartmentModel.ItemSellType),
            Selector.SelectedValueProperty, _currModel,
            converter: new BindConvKeyValueCmb(typeof(SellType)));
        _cmbCostEnhancement = CiD.AddComboBox(wrpL1, _Labels.CostEnhancement);
        CiD.AddSourceEnum(_cmbCostEnhancement, typeof(CostEnhancement));
        CiD.AddBinding(_cmbCostEnhancement, nameof(DepartmentModel.CostEnhancement),
            Selector.SelectedValueProperty, _currModel,
            converter: new BindConvKeyValueCmb(typeof(CostEnhancement)));
        _wrapCostEnhancement = CiD.AddWrapPanel(wrpL1);
        (_dblEnhancementCostParam, _lblCostEnhancementParam) = CiD.AddDoubleUpDownOutLabel(_wrapCostEnhancement!,
            _Labels.CostParam);
        // Keeps the cost parameter from being negative in the control.
        _dblEnhancementCostParam.Minimum = 0;
        CiD.AddBinding(_dblEnhancementCostParam, nameof(DepartmentModel.CostEnhancementParam), UpDownBase<double?>.ValueProperty, _currModel);
        _chkViewPriceHt = CiD.AddCheckBox(wrpL1, _Labels.ViewPriceHT);
        CiD.AddBinding(_chkViewPriceHt, nameof(DepartmentModel.ViewPriceHT), ToggleButton.IsCheckedProperty, _currModel);
        _cmbCostEnhancement.SelectionChanged += (sender, e) =>
        {
            // The parameter is cleared on every change of mode, so a value entered for one mode,
            // such as a fixed cost, is not carried over as a percentage.
            _dblEnhancementCostParam.Value = null;
            // A null or non-numeric selection falls back to the enum's zero value.
            CostEnhancement _costEnhancementParam = _cmbCostEnhancement.SelectedValue.ToIntOrNull().ToEnumOrNull<CostEnhancement>() ?? 0;
            switch (_costEnhancementParam)
            {
                case CostEnhancement.NO:
                    _wrapCostEnhancement.Visibility = Visibility.Collapsed;
                    // Returning here skips the statement that makes the panel visible, so the
                    // panel stays collapsed.
                    return;
                case CostEnhancement.FIXCOST:
                    // Only the label changes between modes; the same bound parameter field holds
                    // the fixed cost or the percentage.
                    _lblCostEnhancementParam.Content = _Labels.FixCost;
                    break;
                case CostEnhancement.RELOAD:
                    _lblCostEnhancementParam.Content = _Labels.ReloadPerc;
                    break;
                case CostEnhancement.COSTPERC:
                    _lblCostEnhancementParam.Content = _Labels.PercCost;
                    break;
                case CostEnhancement.PERCMARGIN:
                    _lblCostEnhancementParam.Content = _Labels.PercMargin;
                    break;
            }
            // Reached for every mode other than NO, including values not listed in the switch.
            _wrapCostEnhancement.Visibility = Visibility.Visible;
        };
        _cmbItemType.SelectionChanged += (sender, e) =>
        {
            // Uses the same zero fallback as the enhancement handler.
            ItemsType itemType = _cmbItemType.SelectedValue.ToIntOrNull().ToEnumOrNull<ItemsType>() ?? 0;
            switch (itemType)
            {
                case ItemsType.GOODSRESALE:
                    _cmbCostEnhancement.IsEnabled = true;
                    break;
                default:
                    // Resetting the selection to 0 raises the enhancement handler, which clears
                    // the parameter and redraws the panel for that value before the combo is
                    // disabled.
                    _cmbCostEnhancement.SelectedValue = 0;
                    _cmbCostEnhancement.IsEnabled = false;
                    break;
            }
        };
        // Binding has already set the selections, so the state for the loaded values is applied here.
        if ((_cmbCostEnhancement.SelectedValue.ToIntOrNull().ToEnumOrNull<CostEnhancement>() ?? 0) == CostEnhancement.NO)
            _wrapCostEnhancement.Visibility = Visibility.Collapsed;
        // The handlers only react to later changes, so the initial enabled state for a loaded
        // model that is not resale goods is set here.
        if ((_cmbItemType.SelectedValue.ToIntOrNull().ToEnumOrNull<ItemsType>() ?? 0) != ItemsType.GOODSRESALE)
            _cmbCostEnhancement.IsEnabled = false;
        #endregion
        #region TABMAP
        // The server map tab is drawn only when the current token's server type is LOCAL.
        if (GlobalProperty.Instance().Token.ServerType == ServerType.LOCAL)
        {
            // The filter is built with both flags false and then widened with All set to true
            // before the server slaves are fetched.
            ServerSlaveFilter filter = new ServerSlaveFilter(false, false);
            filter.All = true;
            var servers = _service.GetServerSlaves(filter);
            // The map is drawn for the same model instance that the other controls are bound to.
            DrawingTabServerMap(servers, _currModel);
        }
        #endregion
    }

    #endregion

    public override AncestralStepWizard? GetNextStepPage()
    {
        // Returning null means this step has no following page, so the wizard consists of this
        // page alone.
        return null; 
    }

    public override AncestralStepWizard? GetPreviousStepPage()
    {
        // No previous page either, for the same reason.
        return null;
    }
    public override bool Validate()
    {
        try
        {
            #region TYPES CONTROL
            // A missing ID or an empty department name shows a warning and returns false, and
            // nothing is written to the model.
            if (_intId!.Value== null)
            {
                new PopUp(TypePopUp.WARNINGOK, _Labels.IdNotValid).ShowEx();
                return false;
            }
            if (_txtDepartment.Text.IsNullOrEmpties())
            {
                new PopUp(TypePopUp.WARNINGOK, _Labels.DepartmentNotValid).ShowEx();
                return false;
            }
      
            #endregion
            // The audit fields are stamped only after both checks pass, using the current user and
            // the local time.
            _currModel.UpdateBy = GlobalProperty.Instance().User;
            _currModel.UpdateDate = DateTime.Now;
            SetServerMap(_currModel);
            // The result is the same model instance the controls edited, so callers receive the
            // bound values.
            ModelResult = _currModel;
            ((PageWizard)PageWizard!).RefreshView = true;
            // RefreshView has just been set on the hosting PageWizard before success is reported.
            return true;
        }
        catch (Exception ex)
        {
            // Any exception raised during validation is logged and reported as a failed
            // validation, which keeps the page from completing.
            Logger.Error(ex);
            return false;
        }
    }
}
