/*
 * Shows a single-page wizard for creating or editing a BalanceModel. Drawing builds the page in
 * code through the CiD helpers as two tabs. The General tab holds controls bound two-way to the
 * model. The TextList tab holds a grid that works on a copy of the model's text list rows.
 * Validate checks the required controls in a fixed order and stops at the first failure with a
 * popup; when every check passes, it copies the grid rows back into the model and returns that
 * same instance as ModelResult. GetNextStepPage and GetPreviousStepPage both return null, so no
 * other step is reachable from here.
 */
using VisualApplicationFramework.Controls.CustomControl;
using Client.Services;
using Common;
using Common.Enum;
using Common.GlobalProperties;
using Common.Helper;
using Common.Helper.Extention;
using Common.Model;
using Common.Model.Filter;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using VisualApplicationFramework;
using VisualApplicationFramework.Controls.CustomControl.CustomDateColums;
using VisualApplicationFramework.Wizard;
using _Labels = CynerenLabels._Labels;

namespace Client.Modules._Balances.Wizard
{
    public partial class Wizard_Balance : AncestralStepWizard
    {
        /// <summary>
        /// Backend access used in Drawing to fill the price group and warehouse lists and, on
        /// development servers, the server slave list.
        /// </summary>
        private Client.Services.Service _service;

        private TextBox _txtBalance;
        private TextBox _txtMask;
        private TextBox _txtBagPath;
        private TextBox _txtMaskOnBag;
        private CheckBox _chkActive;
        private CheckBox _chkSlave;
        private CheckBox _chkEnabledAutoImport;

        private ComboBox _cmbBalanceBrand;
        private ComboBox _cmbTypeOperation;
        private ComboBox _cmbPriceGroup;
        private ComboBox _cmbWarehouse;

        /// <summary>
        /// The model being edited. Bindings write into it directly, and Validate hands back this
        /// same instance rather than a copy.
        /// </summary>
        private BalanceModel _currModel;

        private TabItem _tabGeneral;
        private TabItem _tabTextList;

        private Xceed.Wpf.Toolkit.IntegerUpDown _intMaxPlu;
        private Xceed.Wpf.Toolkit.IntegerUpDown _intBalanceGroup;

        private VisualApplicationFramework.Controls.CustomControl.IpTextBox _ipxIpBalance;

        /// <summary>
        /// Loaded once at the start of Drawing and used as the price group combo's item source (ID
        /// as value, PriceGroup as text).
        /// </summary>
        private PriceGroupsModel[] _priceGroups;

        private DataGrid _dtgTextList;

        /// <summary>
        /// The step flags depend on the model. A new model (ID == 0) gets BackDisabled |
        /// FinishEnabled, while an existing one, for example ID 12, gets BackDisabled | FinishHide.
        /// </summary>
        public Wizard_Balance(BalanceModel model, string title, Client.Services.Service service)
            : base(model, title, (StepType.BackDisabled | (model.ID == 0 ? StepType.FinishEnabled : StepType.FinishHide)))
        {
            InitializeComponent();

            _currModel = model;
            _service = service;
        }

        protected override void AfterLoad(object sender, EventArgs e)
        {
            base.AfterLoad(sender, e);

            _txtBalance.Focus();

            // Clears the change flag after setup, so only edits made once the page is shown leave
            // IsChanged set.
            _currModel.IsChanged = false;
        }

        protected override void Drawing()
        {
            // An empty filter text with All = true asks for every price group rather than a
            // filtered subset.
            _priceGroups = _service.GetPriceGroups(new PriceGroupsFilter("") { All = true });

            _tab = CiD.AddTabControl();
            Content = _tab;

            _tabGeneral = CiD.AddTabItem(_tab, _Labels.Labels.General, TabItemDictionary.Multiple);

            var _panel = CiD.AddWrapPanel(_tabGeneral);

            _txtBalance = CiD.AddTextBox(_panel, _Labels.Labels.Balance);
            CiD.AddBinding(_txtBalance, "Balance", TextBox.TextProperty, _currModel, BindingMode.TwoWay);

            _ipxIpBalance = CiD.AddIpTextBox(_panel, _Labels.Labels.Ip);
            CiD.AddBinding(_ipxIpBalance, "IpBalance", IpTextBox.AddressProperty, _currModel,
                            BindingMode.TwoWay);

            _intBalanceGroup = CiD.AddIntegerUpDownBase(_panel, _Labels.Labels.BalanceGroup);
            CiD.AddBinding(_intBalanceGroup, "BalanceGroup", Xceed.Wpf.Toolkit.IntegerUpDown.ValueProperty, _currModel, BindingMode.TwoWay);

            _cmbBalanceBrand = CiD.AddComboBox(_panel, _Labels.Labels.BalanceBrand);
            CiD.AddSourceEnum(_cmbBalanceBrand, typeof(BalanceBrand));
            // The enum-sourced combo is bound through SelectedValue to the model's
            // _BalanceBrandInt property, not to a BalanceBrand property.
            CiD.AddBinding(_cmbBalanceBrand, "_BalanceBrandInt", Selector.SelectedValueProperty, _currModel, BindingMode.TwoWay);

            _cmbPriceGroup = CiD.AddComboBox(_panel, _Labels.Labels.PriceGroup);
            CiD.AddSource(_cmbPriceGroup, _priceGroups, "ID", "PriceGroup");
            CiD.AddBinding(_cmbPriceGroup, "PriceGroupId", Selector.SelectedValueProperty, _currModel, BindingMode.TwoWay);

            _cmbWarehouse = CiD.AddComboBox(_panel, _Labels.Labels.Warehouse);
            CiD.AddSource(_cmbWarehouse, _service.GetWarehouses(), "ID", "Warehouse");
            CiD.AddBinding(_cmbWarehouse, "_WarehouseId", Selector.SelectedValueProperty, _currModel,
                            BindingMode.TwoWay);

            _cmbTypeOperation = CiD.AddComboBox(_panel, _Labels.Labels.TypeOperation);
            CiD.AddSourceEnum(_cmbTypeOperation, typeof(TypeOperation));
            CiD.AddBinding(_cmbTypeOperation, "_TypeOperationInt", Selector.SelectedValueProperty, _currModel, BindingMode.TwoWay);

            _txtMask = CiD.AddTextBox(_panel, _Labels.Labels.Mask);
            CiD.AddBinding(_txtMask, "Mask", TextBox.TextProperty, _currModel, BindingMode.TwoWay);
            // In this mask legend 'B' stands for Bag and 'U' for Plu.
            _txtMask.ToolTip = @"Legend: 'G': Gruppo Bilance;'B': Bag; 'U': Plu; 'P': Prezzo; 'K': Peso; 'C':Controllo";

            _txtMaskOnBag = CiD.AddTextBox(_panel, _Labels.Labels.MaskOnBag);
            CiD.AddBinding(_txtMaskOnBag, "MaskOnBag", TextBox.TextProperty, _currModel,
                            BindingMode.TwoWay);
            // The legend for the bag mask differs from the plain mask: here 'B' stands for Plu and
            // there is no 'U' letter.
            _txtMaskOnBag.ToolTip = @"Legend: 'G': Gruppo Bilance;'B': Plu; 'P': Prezzo; 'K': Peso; 'C':Controllo";

            _intMaxPlu = CiD.AddIntegerUpDownBase(_panel, _Labels.Labels.PluMax);
            // Restricts PLU max to 1–99999, moving in steps of 10 from a starting value of 999
            // that is set before the binding is attached.
            _intMaxPlu.Minimum = 1;
            _intMaxPlu.Maximum = 99999;
            _intMaxPlu.Value = 999;
            _intMaxPlu.Increment = 10;
            CiD.AddBinding(_intMaxPlu, "PluMax", Xceed.Wpf.Toolkit.IntegerUpDown.ValueProperty, _currModel, BindingMode.TwoWay);

            _chkActive = CiD.AddCheckBox(_panel, _Labels.Labels.Active);
            _chkActive.IsChecked = true;
            CiD.AddBinding(_chkActive, "Active", CheckBox.IsCheckedProperty, _currModel, BindingMode.TwoWay);

            _chkSlave = CiD.AddCheckBox(_panel, _Labels.Labels.Slave);
            _chkSlave.IsChecked = false;
            CiD.AddBinding(_chkSlave, "SlaveBalance", CheckBox.IsCheckedProperty, _currModel, BindingMode.TwoWay);

            _txtBagPath = CiD.AddTextBox(_panel, _Labels.Labels.BagPath);
            CiD.AddBinding(_txtBagPath, "PathBag", TextBox.TextProperty, _currModel, BindingMode.TwoWay);

            _chkEnabledAutoImport = CiD.AddCheckBox(_panel, _Labels.Labels.EnabledAutoImport);
            _chkEnabledAutoImport.IsChecked = true;
            CiD.AddBinding(_chkEnabledAutoImport, "EnabledAutoImport", CheckBox.IsCheckedProperty, _currModel, BindingMode.TwoWay);

            _tabTextList = CiD.AddTabItem(_tab, _Labels.Labels.TextList, TabItemDictionary.Multiple);
            _dtgTextList = CiD.AddDataGrid(_tabTextList);

            // The star widths split the space left after the two 50-pixel button columns in a
            // 4:1:1 ratio. For example, 600 pixels remaining gives 400 to the description and 100
            // each to the ID and text list columns.
            _dtgTextList.Columns.Add(new DataGridTextColumnCustom("TextListDescription", _Labels.Labels.Name, new DataGridLength(4, DataGridLengthUnitType.Star)));
            _dtgTextList.Columns.Add(new DataGridTextColumnCustom("TextListID", _Labels.Labels.ID, new DataGridLength(1, DataGridLengthUnitType.Star)));
            _dtgTextList.Columns.Add(new DataGridTextColumnCustom("TextList", _Labels.Labels.TextList, new DataGridLength(1, DataGridLengthUnitType.Star)));
            // The first button column opens a multiline popup to edit the selected row's TextList.
            DataGridColumnButtonCustom dtgButtonModify = new DataGridColumnButtonCustom(_Labels.Labels.ListText_Img, new DataGridLength(50, DataGridLengthUnitType.Pixel), ButtonDictionary.Cancel);
            _dtgTextList.Columns.Add(dtgButtonModify);
            dtgButtonModify.OnClick += (sender, e) =>
            {
                // Clicks on nothing, or on the grid's blank new-item row, are ignored because that
                // placeholder is not a BalanceTextListModel.
                if (_dtgTextList.SelectedItem != null && _dtgTextList.SelectedItem != CollectionView.NewItemPlaceholder)
                {
                    BalanceTextListModel balanceTextListModel = _dtgTextList.SelectedItem as BalanceTextListModel;

                    if (balanceTextListModel != null)
                    {
                        PopUp pu = new PopUp(TypePopUp.W400xH300, _Labels.Labels.EntryListText);
                        var _txtListText = CiD.AddTextBox(pu.ControlWrapPanel, _Labels.Labels.TextList, TextBoxDictionary.Multiline);
                        _txtListText.Text = balanceTextListModel.TextList;
                        pu.ShowEx();

                        // DialogResult is nullable, and a null result counts as cancel. Only an
                        // explicit true copies the popup text back into the row.
                        if (pu.DialogResult.GetValueOrDefault())
                        {
                            balanceTextListModel.TextList = _txtListText.Text;
                            balanceTextListModel.DataChanged();
                        }
                    }
                }
            };

            DataGridColumnButtonCustom dtgButtonUndo = new DataGridColumnButtonCustom(_Labels.Labels.Delete_Img, new DataGridLength(50, DataGridLengthUnitType.Pixel), ButtonDictionary.Cancel);
            _dtgTextList.Columns.Add(dtgButtonUndo);
            dtgButtonUndo.OnClick += (sender, e) =>
            {
                if (_dtgTextList.SelectedItem != null && _dtgTextList.SelectedItem != CollectionView.NewItemPlaceholder)
                {
                    // Deletes by replacing ItemsSource with a new list that omits the selected
                    // row, compared by reference. With rows A, B, C and B selected, the grid is
                    // left with A and C. The model's array is not touched until Validate copies
                    // the rows back.
                    this._dtgTextList.ItemsSource = this._dtgTextList.ItemsSource.Cast<BalanceTextListModel>().Where(t => t != _dtgTextList.SelectedItem).ToList();
                }
            };

            // The grid gets a List copy of the model's rows, not the array itself. A fixed-size
            // array cannot accept rows added through the grid, and working on a copy keeps edits
            // out of the model until Validate succeeds.
            _dtgTextList.ItemsSource = _currModel.BalanceTextListModels.ToList();
            _dtgTextList.InitializingNewItem += (sender, e) =>
            {
                BalanceTextListModel balanceTextListModel = e.NewItem as BalanceTextListModel;
            };

            // The server map tab is drawn only when the session token reports a Development server
            // type.
            if (GlobalProperty.Instance().Token.ServerType == ServerType.Development)
            {
                var _serverSlave = _service.GetServerSlaves(new ServerSlaveFilter(false) { All = true });

                DrawingTabServerMap(_serverSlave, _currModel, true);
            }
        }

        /// <summary>
        /// Returning null here and in GetPreviousStepPage leaves this page as the only step in the
        /// wizard.
        /// </summary>
        public override AncestralStepWizard GetNextStepPage()
        {
            return null;
        }

        public override AncestralStepWizard GetPreviousStepPage()
        {
            return null;
        }

        /// <summary>
        /// Each check shows its own popup and returns false at the first failure, so the user sees
        /// one problem at a time. Any exception is logged and also yields false rather than
        /// propagating.
        /// </summary>
        public override bool Validate()
        {
            try
            {
                if (_txtBalance.Text.IsNullOrEmpties())
                {
                    new PopUp(TypePopUp.W200xH100, _Labels.Labels.BalanceNotValid).ShowEx();
                    return false;
                }

                // The address typed into the IP control must pass IsIPv4; otherwise the IpNotValid
                // popup is shown.
                if (!_ipxIpBalance.Address.IsIPv4())
                {
                    new PopUp(TypePopUp.W200xH100, _Labels.Labels.IpNotValid).ShowEx();
                    return false;
                }

                if (_cmbBalanceBrand.SelectedValue == null)
                {
                    new PopUp(TypePopUp.W200xH100, _Labels.Labels.BalanceBrandNotValid).ShowEx();
                    return false;
                }

                if (_cmbTypeOperation.SelectedValue == null)
                {
                    new PopUp(TypePopUp.W200xH100, _Labels.Labels.TypeOperationNotValid).ShowEx();
                    return false;
                }

                // IntegerUpDown.Value is nullable and becomes null when the user clears the field,
                // which is why both numeric controls are checked for null.
                if (_intMaxPlu.Value == null)
                {
                    new PopUp(TypePopUp.W200xH100, _Labels.Labels.PluMaxNotValid).ShowEx();
                    return false;
                }

                if (_intBalanceGroup.Value == null)
                {
                    new PopUp(TypePopUp.W200xH100, _Labels.Labels.BalanceGroupNotValid).ShowEx();
                    return false;
                }

                if (_cmbPriceGroup.SelectedValue == null)
                {
                    new PopUp(TypePopUp.W200xH100, _Labels.Labels.PriceGroupNotValid).ShowEx();
                    return false;
                }

                // The update stamp is written before the text list check. If that later check
                // fails, the model already carries the new UpdateBy and UpdateDate.
                _currModel.UpdateBy = GlobalProperty.Instance().User;
                _currModel.UpdateDate = DateTime.Now;

                if (!validatBalanceTextListModel())
                {
                    new PopUp(TypePopUp.W200xH100, _Labels.Labels.BalanceTextListModelNotValid).ShowEx();
                    return false;
                }

                // Copies the grid's current rows back into the model, including rows added in the
                // grid and excluding rows removed with the delete button.
                _currModel.BalanceTextListModels = _dtgTextList.ItemsSource.Cast<BalanceTextListModel>().ToArray();

                SetServerMap(_currModel);
                // Publishes the edited model as the wizard result and sets RefreshView on the
                // hosting PageWizard.
                ModelResult = _currModel;
                (PageWizard as PageWizard).RefreshView = true;
                return true;
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                return false;
            }
        }
        private bool validatBalanceTextListModel()
        {
            return true;
        }
    }
}
