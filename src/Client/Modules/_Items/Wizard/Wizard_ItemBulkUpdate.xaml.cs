/*
 * Builds a single-step wizard page that collects the values for a bulk item update. Drawing
 * creates three tabs of controls, filling combo boxes from service lookups or enums, and a
 * department choice pre-fills item type and sell type. The main item can be picked through a
 * discovery dialog, typed as a code and resolved when the box loses focus, or cleared. Each of
 * these paths writes both _currModel.MainItem and the two main item text boxes. Validate copies
 * the control values into _currModel, publishes it as ModelResult and asks the page wizard to
 * refresh, while logging and returning false on any exception.
 */
using Client.Services;
using Common.Enum;
using Common.Helper;
using Common.Helper.Extention;
using Common.Model;
using Common.Model.Filter;
using Common.Model.View;
using CR_ClientManagerService;
using CynerenLabels._Labels;
using StandardHelper.Enum;
using System;
using System.Windows;
using System.Windows.Controls;
using VisualApplicationFramework;
using VisualApplicationFramework.Wizard;
using Xceed.Wpf.Toolkit;

namespace Client.Modules._Items.Wizard
{
    /// <summary>
    /// Interaction logic for Wizard_ItemBulkUpdate.xaml
    /// </summary>
    public partial class Wizard_ItemBulkUpdate : AncestralStepWizard
    {

        /// <summary>
        /// Supplies the lookup lists bound in Drawing and the by-code item lookup used when the
        /// main item box loses focus.
        /// </summary>
        private Services.Service _service;

        #region Vars

        /// <summary>
        /// Holds the main item code, either typed by the user or written by setMainItem; Validate
        /// does not read it, because the main item reaches the model only through setMainItem or
        /// the remove button.
        /// </summary>
        private TextBox _txtMainItem;
        private TextBox _txtMainItemDesc;

        // General
        private IntegerUpDown _intPxC;
        private IntegerUpDown _intCashCatOrder;
        private ComboBox _cmbSellType;
        private ComboBox _cmbVat;
        private ComboBox _cmbUm;
        private ComboBox _cmbItemType;
        private ComboBox _cmbItemState;
        private ComboBox _cmbItemCategory;
        private ComboBox _cmbGender;
        private ComboBox _cmbBrands;
        private ComboBox _cmbDepartment;
        private ComboBox _cmbCashCategories;

        private CheckBox _chkBlocked;
        private CheckBox _chkTrasmitted;
        private DoubleUpDown _dblVolume;
        private DoubleUpDown _dblWeight;
        private DoubleUpDown _dblHeight;
        private DoubleUpDown _dblLength;
        private DoubleUpDown _dblThickness;

        private TextBox _txtIngredients1;
        private TextBox _txtIngredients2;
        private TextBox _txtIngredients3;
        private TextBox _txtCategoryItem;
        private TextBox _txtCaliberItem;
        private TextBox _txtOriginItem;
        private IntegerUpDown _intExpirationDays;

        private CheckBox _chkMRP;
        private DoubleUpDown _dblSMax;
        private DoubleUpDown _dblSMin;

        /// <summary>
        /// Holds the model given to the constructor; the main item handlers and Validate write into
        /// it, and Validate hands it on as ModelResult.
        /// </summary>
        ItemBulkUpdateModel _currModel;

        private TabItem _tabGeneral;
        private TabItem _tabAddInfo;
        private TabItem _tabMRP;
        private Button _btnGetMainItem;
        private Button _btnRemoveMainItem;

        /// <summary>
        /// Used only to open the item discovery dialog from the add button.
        /// </summary>
        private CR_ClientManagerService.ClientManagerService _client;
        #endregion

        /// <summary>
        /// The step type always includes New, and Copy is added when the model already has an ID,
        /// e.g. ID 0 gives New | None and ID 5 gives New | Copy.
        /// </summary>
        public Wizard_ItemBulkUpdate(ItemBulkUpdateModel itemModel, string title, ClientManagerService clientManager, Services.Service service) : base(itemModel, title, StepType.New | (itemModel.ID == 0 ? StepType.None : StepType.Copy))
        {
            InitializeComponent();
            _client = clientManager;
            _service = service;
            _currModel = itemModel;
        }

        #region Eventos

        /// <summary>
        /// Adds nothing to the base load handling.
        /// </summary>
        protected override void AfterLoad(object sender, EventArgs e)
        {
            base.AfterLoad(sender, e);
        }

        #endregion

        #region Initialized Components
        protected override void Drawing()
        {

            // The tab control becomes the whole page content, and all three tabs below are added
            // to it in order: General, MRP, AddInfo.
            _tab = CiD.AddTabControl(null, TabControlDictionary.BasicStyle);

            Content = _tab;
            TabItem tabGeneral = CiD.AddTabItem(_tab, Labels.General, TabItemDictionary.BasicStyle);
            _tabGeneral = tabGeneral;
            var panelGeneral = CiD.AddWrapPanel(CiD.AddStackPanel(tabGeneral));
            CiD.AddStackPanel(panelGeneral);

            _cmbVat = CiD.AddComboBox(panelGeneral, Labels.Vat, LabelDictionary.BasicStyleWide);
            // Bound with ID as the value and VatCode as the display text, so Validate reads the
            // VAT id through SelectedValue.
            CiD.AddSource(_cmbVat, _service.GetVats(), "ID", "VatCode");

            _cmbUm = CiD.AddComboBox(panelGeneral, Labels.UM, LabelDictionary.BasicStyleWide);
            // Enum-backed combos are read back in Validate as SelectedValue converted to int and
            // then to the enum, so a missing selection becomes null rather than a default enum
            // value.
            CiD.AddSourceEnum(_cmbUm, typeof(UMs));

            _cmbBrands = CiD.AddComboBox(panelGeneral, Labels.Brand, LabelDictionary.BasicStyleWide);
            // Bound without a value path; Validate stores the brand from the combo's Text, not
            // from SelectedValue.
            CiD.AddSource(_cmbBrands, _service.GetBrands());

            _cmbDepartment = CiD.AddComboBox(panelGeneral, Labels.Department, LabelDictionary.BasicStyleWide);
            // Departments are bound with ID as the value, which Validate stores as DepartmentId;
            // the SelectionChanged handler below reads the selected item as a DepartmentModel.
            CiD.AddSource(_cmbDepartment, (_service.GetDepartments(new DepartmentFilter("") { All = true })), "ID", "Department");

            _cmbSellType = CiD.AddComboBox(panelGeneral, Labels.SellType, LabelDictionary.BasicStyleWide);
            CiD.AddSourceEnum(_cmbSellType, typeof(SellType));

            _intPxC = CiD.AddIntegerUpDownBase(panelGeneral, Labels.PxC, IntegerUpDownDictionary.BasicStyle, LabelDictionary.BasicStyleWide);
            // A pieces value below 1 cannot be entered, but an empty box still gives a null Value
            // in Validate.
            _intPxC.Minimum = 1;

            _cmbItemState = CiD.AddComboBox(panelGeneral, Labels.ItemState, LabelDictionary.BasicStyleWide);
            CiD.AddSourceEnum(_cmbItemState, typeof(ItemsState));

            _cmbItemType = CiD.AddComboBox(panelGeneral, Labels.ItemType, LabelDictionary.BasicStyleWide);
            CiD.AddSourceEnum(_cmbItemType, typeof(ItemsType));

            _cmbItemCategory = CiD.AddComboBox(panelGeneral, Labels.ItemCategory, LabelDictionary.BasicStyleWide);
            CiD.AddSource(_cmbItemCategory, _service.GetItemCategory(new ItemsCategoriesFilter(CategoryType.Normal,
                true, false)), "ID", "Category");

            // Groups the main item code box with its add and remove buttons on one row.
            var stackPanelMainItem = VisualApplicationFramework.CiD.AddStackPanel(panelGeneral);

            _txtMainItem = CiD.AddTextBox(stackPanelMainItem, Labels.MainItem, TextBoxDictionary.BasicStyle, LabelDictionary.BasicStyleWide);
            _txtMainItem.LostFocus += txtMainItem_LostFocus;

            _btnGetMainItem = CiD.AddButton(stackPanelMainItem, string.Empty, Labels.Add_Img, ButtonDictionary.SmallIntegratedButtonAdd, ImageDictionary.ButtonIntegratedImage, LabelDictionary.IntegratedButton);
            _btnGetMainItem.Click += _btnGetMainItem_Click;

            _btnRemoveMainItem = CiD.AddButton(stackPanelMainItem, string.Empty, Labels.Delete_Img, ButtonDictionary.SmallIntegratedButtonAdd, ImageDictionary.ButtonIntegratedImage, LabelDictionary.IntegratedButton);
            _btnRemoveMainItem.Click += _btnRemoveMainItem_Click;

            _txtMainItemDesc = CiD.AddTextBox(panelGeneral, Labels.MainItemDesc, TextBoxDictionary.BasicStyle, LabelDictionary.BasicStyleWide);
            // Read-only because the description is only ever written by setMainItem or the remove
            // button.
            _txtMainItemDesc.IsReadOnly = true;

            _cmbCashCategories = CiD.AddComboBox(panelGeneral, Labels.CashCategory, LabelDictionary.BasicStyleWide);

            // Cash categories are bound with ID as the value; Validate reads this one as a long,
            // unlike the other ids, which are read as int.
            CiD.AddSource(_cmbCashCategories, _service.GetCashCategories(new CashCategoryFilter(false) { All = true }), "ID", "Name");

            _intCashCatOrder = CiD.AddIntegerUpDownBase(panelGeneral, Labels.CashCategoryOrder, IntegerUpDownDictionary.BasicStyle, LabelDictionary.BasicStyleWide);

            // Picking a department pre-fills item type and sell type from the department's
            // defaults, casting to int to match the enum combos' values; a department without a
            // default, or a cleared selection, leaves the current choices untouched, and the user
            // can still change them afterwards.
            _cmbDepartment.SelectionChanged += (sender, e) =>
            {
                var department = _cmbDepartment.SelectedItem as DepartmentModel;

                if (department != null)
                {
                    if (department.ItemsType.HasValue)
                    {
                        _cmbItemType.SelectedValue = (int)department.ItemsType.Value;
                    }

                    if (department.ItemSellType.HasValue)
                    {
                        _cmbSellType.SelectedValue = (int)department.ItemSellType.Value;
                    }
                }
            };

            // The MRP tab holds the MRP flag and the SMax and SMin values, which Validate copies
            // as entered.
            _tabMRP = CiD.AddTabItem(_tab, Labels.MRP, TabItemDictionary.BasicStyle);
            // MRP
            panelGeneral = CiD.AddWrapPanel(_tabMRP);
            _chkMRP = CiD.AddCheckBox(panelGeneral, Labels.MRP, LabelDictionary.BasicStyleWide);

            _dblSMax = CiD.AddDoubleUpDown(panelGeneral, Labels.SMax, DoubleUpDownDictionary.BasicStyle, LabelDictionary.BasicStyleWide);
            _dblSMin = CiD.AddDoubleUpDown(panelGeneral, Labels.SMin, DoubleUpDownDictionary.BasicStyle, LabelDictionary.BasicStyleWide);

            _tabAddInfo = CiD.AddTabItem(_tab, Labels.AddInfo, TabItemDictionary.BasicStyle);

            //AddInfo
            panelGeneral = CiD.AddWrapPanel(_tabAddInfo);
            // The additional info tab holds the flags, the dimensions, gender, the ingredient and
            // origin text fields and the expiration days.
            _chkBlocked = CiD.AddCheckBox(panelGeneral, Labels.Blocked, LabelDictionary.BasicStyleWide);
            _chkTrasmitted = CiD.AddCheckBox(panelGeneral, Labels.Trasmitted, LabelDictionary.BasicStyleWide);

            _dblVolume = CiD.AddDoubleUpDown(panelGeneral, Labels.Volume, DoubleUpDownDictionary.BasicStyle, LabelDictionary.BasicStyleWide);
            _dblWeight = CiD.AddDoubleUpDown(panelGeneral, Labels.Weight, DoubleUpDownDictionary.BasicStyle, LabelDictionary.BasicStyleWide);
            _dblHeight = CiD.AddDoubleUpDown(panelGeneral, Labels.Height, DoubleUpDownDictionary.BasicStyle, LabelDictionary.BasicStyleWide);
            _dblLength = CiD.AddDoubleUpDown(panelGeneral, Labels.Length, DoubleUpDownDictionary.BasicStyle, LabelDictionary.BasicStyleWide);
            _dblThickness = CiD.AddDoubleUpDown(panelGeneral, Labels.Thickness, DoubleUpDownDictionary.BasicStyle, LabelDictionary.BasicStyleWide);

            _cmbGender = CiD.AddComboBox(panelGeneral, Labels.Gender, LabelDictionary.BasicStyleWide);
            CiD.AddSourceEnum(_cmbGender, typeof(Genders));

            _txtIngredients1 = CiD.AddTextBox(panelGeneral, Labels.Ingredients1, TextBoxDictionary.BasicStyle, LabelDictionary.BasicStyleWide);
            _txtIngredients2 = CiD.AddTextBox(panelGeneral, Labels.Ingredients2, TextBoxDictionary.BasicStyle, LabelDictionary.BasicStyleWide);
            _txtIngredients3 = CiD.AddTextBox(panelGeneral, Labels.Ingredients3, TextBoxDictionary.BasicStyle, LabelDictionary.BasicStyleWide);
            _txtCategoryItem = CiD.AddTextBox(panelGeneral, Labels.CategoryItem, TextBoxDictionary.BasicStyle, LabelDictionary.BasicStyleWide);
            _txtCaliberItem = CiD.AddTextBox(panelGeneral, Labels.CaliberItem, TextBoxDictionary.BasicStyle, LabelDictionary.BasicStyleWide);
            _txtOriginItem = CiD.AddTextBox(panelGeneral, Labels.OriginItem, TextBoxDictionary.BasicStyle, LabelDictionary.BasicStyleWide);
            _intExpirationDays = CiD.AddIntegerUpDownBase(panelGeneral, Labels.ExpirationDays, IntegerUpDownDictionary.BasicStyle, LabelDictionary.BasicStyleWide);
            // Expiration days cannot go negative; an empty box still reads as null.
            _intExpirationDays.Minimum = 0;
        }

        #endregion

        #region Simulate item model evaluated from tabs
        /// <summary>
        /// Clears the main item from both the model and the screen.
        /// </summary>
        private void _btnRemoveMainItem_Click(object sender, RoutedEventArgs e)
        {
            // Clears the model's main item together with both text boxes, so screen and model
            // agree.
            _currModel.MainItem = null;
            _txtMainItem.Text = null;
            _txtMainItemDesc.Text = null;
        }

        private void _btnGetMainItem_Click(object sender, RoutedEventArgs e)
        {
            // Opens the discovery dialog in single-selection mode, starting from whatever code is
            // currently typed in the main item box.
            var main = new ClientModule.CS_ObjectProviders.Discovery.DiscoveryItem(SelectionMode.Single, _client, _txtMainItem.Text);
            main.ShowEx();

            // When ShowEx returns with no selection, the model and text boxes keep their previous
            // main item.
            if (main.SelectedItem != null)
            {
                var mainModel = main.SelectedItem;

                if (mainModel != null)
                {
                    setMainItem(mainModel);

                }
            }
        }

        private void txtMainItem_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // Looks up the typed code; when nothing is found, main is null, so setMainItem
                // receives null and clears the main item, which also happens for an empty code
                // that matches no item.
                var main = _service.GetItem(new ItemsFilter(false, false, false) { ItemCode = _txtMainItem.Text });

                setMainItem(main?.ItemModel);
            }
            catch (Exception ex)
            {
                // A failed lookup is logged with code 1000 and leaves both the model and the text
                // boxes as they were.
                Logger.Error(ex, 1000);
            }
        }

        /// <summary>
        /// Turns a lookup view model into an ItemModel before storing it; the explicit cast on null
        /// selects the ItemModel overload, which performs the clearing.
        /// </summary>
        private void setMainItem(ViewItemModel item)
        {
            if (item != null)
            {
                setMainItem(new ItemModel(item));
            }
            else
            {
                setMainItem((ItemModel)null);
            }
        }

        /// <summary>
        /// A non-null item sets the model's main item and shows its code and description. A null
        /// item clears _currModel.MainItem and the two text boxes.
        /// </summary>
        private void setMainItem(ItemModel item)
        {
            if (item != null)
            {
                _currModel.MainItem = item;
                _txtMainItem.Text = item.ItemCode;
                _txtMainItemDesc.Text = item.Description;
            }
            else
            {
                _currModel.MainItem = null;
                _txtMainItem.Text = null;
                _txtMainItemDesc.Text = null;
            }
        }
        #endregion


        /// <summary>
        /// Returning null from both navigation methods makes this page the wizard's only step.
        /// </summary>
        public override AncestralStepWizard GetNextStepPage()
        {
            return null;
        }
        public override AncestralStepWizard GetPreviousStepPage()
        {
            return null;
        }

        #region Validate

        /// <summary>
        /// Copies every field from the controls on each call, so empty combos, empty up-down boxes
        /// and unchecked or indeterminate check boxes all reach the model as null or false values
        /// rather than being skipped.
        /// </summary>
        public override bool Validate()
        {
            try
            {
                _currModel.VatId = _cmbVat.SelectedValue.ToIntOrNull();
                _currModel.UM = _cmbUm.SelectedValue.ToIntOrNull().ToEnumOrNull<UMs>();
                _currModel.PxC = _intPxC.Value;
                _currModel.Brand = _cmbBrands.Text;
                _currModel.ItemsType = _cmbItemType.SelectedValue.ToIntOrNull().ToEnumOrNull<ItemsType>();
                _currModel.ItemsState = _cmbItemState.SelectedValue.ToIntOrNull().ToEnumOrNull<ItemsState>();
                _currModel.CategoryId = _cmbItemCategory.SelectedValue.ToIntOrNull();
                _currModel.BlockedUpdate = _chkBlocked.IsChecked;
                _currModel.Trasmitted = _chkTrasmitted.IsChecked;
                _currModel.Volume = _dblVolume.Value;
                _currModel.Weight = _dblWeight.Value;
                _currModel.Height = _dblHeight.Value;
                _currModel.Length = _dblLength.Value;
                _currModel.Thickness = _dblThickness.Value;
                _currModel.SellType = _cmbSellType.SelectedValue.ToIntOrNull().ToEnumOrNull<SellType>();
                _currModel.MRP = _chkMRP.IsChecked;
                _currModel.SMax = _dblSMax.Value;
                _currModel.SMin = _dblSMin.Value;
                // The department id comes from the bound ID; the item type and sell type it may
                // have pre-filled were already copied above from their own combos.
                _currModel.DepartmentId = _cmbDepartment.SelectedValue.ToIntOrNull();
                _currModel.Ingredients1 = _txtIngredients1.Text;
                _currModel.Ingredients2 = _txtIngredients2.Text;
                _currModel.Ingredients3 = _txtIngredients3.Text;
                _currModel.CategoryItem = _txtCategoryItem.Text;
                _currModel.CaliberItem = _txtCaliberItem.Text;
                _currModel.OriginItem = _txtOriginItem.Text;
                _currModel.ExpirationDays = _intExpirationDays.Value;
                _currModel.CashCategoryOrder = _intCashCatOrder.Value;
                // Read as a long because CashCategoryId is filled with ToLongOrNull, unlike the
                // int-based ids above.
                _currModel.CashCategoryId = _cmbCashCategories.SelectedValue.ToLongOrNull();
                _currModel.Gender = _cmbGender.SelectedValue.ToIntOrNull().ToEnumOrNull<Genders>();

                // ModelResult is assigned only after every field copy succeeds; if the PageWizard
                // cast that follows yields null, the resulting exception is caught below and false
                // is returned even though ModelResult is already set.
                ModelResult = _currModel;

                (PageWizard as PageWizard).RefreshView = true;

            }
            catch (Exception ex)
            {
                // Any failure while copying is logged with code 1000, and the fields copied before
                // the failure stay written to _currModel.
                Logger.Error(ex, 1000);
                return false;
            }

            return true;
        }

        #endregion
    }
}
