/*
 * Builds the whole item wizard in one pass. It sets up a lateral tab control whose General tab
 * holds the item's header fields. The other tabs hold grids for barcodes, prices, supplier
 * references, costs, lots, stock, promotions, PLUs, purchase promotions and bill of materials,
 * plus tabs that depend on the licence or server type. Controls are created through CiD helpers
 * and filled with lookup lists from _service, then loaded from _currModel, so _currModel and the
 * service must be ready before Drawing runs. Grids are given ToList copies of the model's
 * collections, and delete buttons swap that list rather than touching _currModel. Most selection
 * handlers are attached before the model values are loaded, so loading fires them; the department
 * handler is attached afterwards and reacts only to the user.
 */
using Common.BindingConverter;
using Common.Enum;
using Common.GlobalProperties;
using Common.Helper.Extention;
using Common.Model;
using Common.Model.Filter;
using Common.Service.ServiceHelper;
using Common.Service.ServiceModel.Customers;
using Common.Service.ServiceModel.Items;
using Common.StringFormat;
using NerpLabels;
using ReportManager;
using StandardHelper.Enum;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using VisualApplicationFramework;
using VisualApplicationFramework.Controls.CustomControl.CustomDateColums;
using Xceed;
using Client.Modules._ItemsCategories;
using _Labels = CynerenLabels._Labels;

namespace Client.Modules._Items.Wizard
{
    public partial class Wizard_Item : AncestralStepWizard
    {
        protected override void Drawing()
        {
            // The tab control becomes the whole window content, and each later AddTabItem call
            // appends a lateral tab. The order of the regions below is therefore the order in
            // which the tabs appear.
            _tab = CiD.AddTabControl(null, TabControlDictionary.LATERAL_LEFT);
            Content = _tab;

            // The General tab holds a vertical wrap panel. Most header fields go straight into
            // wrap, while the item code shares a stack panel with its code-generation button.
            _tabGeneral = CiD.AddTabItem(_tab, NerpLabels._Labels.Labels.General, TabItemDictionary.LATERAL_LEFT);
            WrapPanel wrap;
            StackPanel stackPanel;
            wrap = CiD.AddWrapPanel(CiD.AddStackPanel(_tabGeneral), WrapPanelDictionary.LAYOUT_VERTICAL);
            stackPanel = CiD.AddStackPanel(wrap);
            _txtItemCode = CiD.AddTextBox(stackPanel, NerpLabels._Labels.Labels.ItemCode);
            // Protects a code that comes from a numeration. While _currModel.NumerationID is set,
            // every key pressed in the box first asks whether to drop the numeration, and
            // PreviewKeyDown sees navigation keys too. Answering yes clears NumerationID and lets
            // the key through, and later keys no longer prompt. Any other answer marks the key
            // handled, so the text is left as it was. With NumerationID null the handler does
            // nothing.
            _txtItemCode.PreviewKeyDown += (object sender, KeyEventArgs e) =>
            {
                if (_currModel.NumerationID != null)
                {
                    var pp = new PopUp(TypePopUp.QUESTION, _Labels.Labels.DoYouWantRemoveNumeration);
                    pp.ShowEx();
                    // DialogResult is a nullable bool, and only true counts as consent. Closing
                    // the dialog without answering therefore behaves like answering no.
                    if (pp.DialogResult == true)
                        _currModel.NumerationID = null;
                    else
                    {
                        // Setting Handled in the preview phase stops the TextBox from receiving
                        // the key, which keeps the numbered code intact.
                        e.Handled = true;
                    }
                }
            };
            // The button has an empty caption and shows only an image, and onGetNewItemCodeClick
            // does the work. IsTabStop false leaves it out of the Tab order, so Tab goes from the
            // code box straight on.
            _btnGetNewItemCode = CiD.AddButton(stackPanel, "", _Labels.Labels.Prefix_Img, ButtonDictionary.LAYOUT_IMAGE_TEXT_LITTLE, ImageDictionary.LEFT);
            _btnGetNewItemCode.Click += onGetNewItemCodeClick;
            _btnGetNewItemCode.IsTabStop = false;

            _txtDescription = CiD.AddTextBox(wrap, NerpLabels._Labels.Labels.Description);
            // Description edits are forwarded to onDescription_TextChanged. Both the width and the
            // max width are fixed at 400, so long text does not widen the wrap panel.
            _txtDescription.TextChanged += onDescription_TextChanged;
            _txtDescription.MaxWidth = 400;
            _txtDescription.Width = 400;

            _txtShortDescription = CiD.AddTextBox(wrap, NerpLabels._Labels.Labels.ShortDescription);
            _txtShortDescription.MaxWidth = 400;
            _txtShortDescription.Width = 400;

            _cmbVat = CiD.AddComboBox(wrap, NerpLabels._Labels.Labels.Vat);
            // The VAT combo stores the VAT row ID as its value and shows VatCode. Loading later
            // matches that value against _currModel.VatId.
            CiD.AddSource(_cmbVat, _service.GetVats(), "ID", "VatCode");

            _cmbItemType = CiD.AddComboBox(wrap, NerpLabels._Labels.Labels.ItemType);

            // The restaurant licence decides which extra General-tab fields exist. Only this
            // branch creates _cmbMenuCategory, _intSelfOrderMaxPerCover, _cmbAllowHalf and the
            // format fields. Every later use of them in this method sits under the same licence
            // check.
            if (GlobalProperty.Instance().Token.License.HasRestaurant())
            {
                CiD.AddSourceEnum(_cmbItemType, typeof(ItemsType));

                // Tipo menu
                _cmbMenuCategory = CiD.AddComboBox(wrap, NerpLabels._Labels.Labels.MenuCategory);
                // Menu categories come from the same item-category call as _cmbItemCategory, with
                // CategoryType.RESTAURANT instead of CategoryType.ITEM. The other filter arguments
                // are identical in both calls.
                CiD.AddSource(_cmbMenuCategory, _service.GetItemCategory(new ItemsCategoriesFilter(CategoryType.RESTAURANT, true, false, "", null, "", false, false, null)), "ID", "Category");

                // Minimum 0 keeps the per-cover limit non-negative in the spinner. The value
                // itself is loaded from _currModel.SelfOrderMaxPerCover further down.
                _intSelfOrderMaxPerCover = CiD.AddIntegerUpDownBase(wrap, NerpLabels._Labels.Labels.SelfOrderMaxPerCover);
                _intSelfOrderMaxPerCover.Minimum = 0;
                // The handler is attached before the model is loaded. Assigning
                // _currModel.MenuCategoryId below therefore runs updateMenuOnlyFields whenever it
                // changes the selection, as well as on every user change.
                _cmbMenuCategory.SelectionChanged += new SelectionChangedEventHandler((s, e) =>
                {
                    updateMenuOnlyFields();
                });

                // Half & Half: Sì / No / Eredita dalla categoria
                _cmbAllowHalf = CiD.AddComboBox(wrap, NerpLabels._Labels.Labels.HalfAndHalf, LabelDictionary.LABEL_STANDARD, ComboboxDictionary.COMBOBOX_LARGE);
                // HalfOption.Options builds the half-and-half choices, receiving the
                // inherit-from-category caption. The combo stores Code as its value and shows
                // Text.
                CiD.AddSource(_cmbAllowHalf, Modules._ItemsCategories.HalfOption.Options(NerpLabels._Labels.Labels.HalfInheritFromMenuCategory),
                    "Code", "Text");
                // This default holds only until HalfOption.CodeOf(_currModel.AllowHalf) replaces
                // it during loading below.
                _cmbAllowHalf.SelectedValue = Modules._ItemsCategories.HalfOption.CodeOf(null); // default = eredita

                // Gruppo formati
                drawFormatFields(wrap);
            }
            else
            {
                // Without the restaurant licence, the item-type list is filled with two extra
                // arguments: null and an array holding 6. How AddSourceEnum uses them decides
                // which ItemsType entries appear here.
                CiD.AddSourceEnum(_cmbItemType, typeof(ItemsType), null, new int[] { 6 });
            }

            _cmbUm = CiD.AddComboBox(wrap, NerpLabels._Labels.Labels.UM);
            // UM starts at PZ, and sell type starts at PIECES further down. Both defaults are
            // replaced when _currModel.UM and _currModel.SellType are loaded.
            CiD.AddSourceEnum(_cmbUm, typeof(UMs));
            _cmbUm.SelectedValue = ((int)UMs.PZ).ToInt();

            _cmbBrands = CiD.AddComboBox(wrap, NerpLabels._Labels.Labels.Brand);
            // Brands are bound without value or display member names. The brand is later restored
            // by setting Text to _currModel.Brand rather than through SelectedValue.
            CiD.AddSource(_cmbBrands, _service.GetBrands(""));

            _cmbDepartment = CiD.AddComboBox(wrap, NerpLabels._Labels.Labels.Department);
            // DepartmentFilter with All set requests every department. The combo stores the
            // department ID, and its SelectedItem is cast to DepartmentModel by the department
            // handler further down.
            CiD.AddSource(_cmbDepartment, _service.GetDepartments(new DepartmentFilter() { All = true }), "ID", "Department");

            _cmbSellType = CiD.AddComboBox(wrap, NerpLabels._Labels.Labels.SellType);
            CiD.AddSourceEnum(_cmbSellType, typeof(SellType));
            _cmbSellType.SelectedValue = ((int)SellType.PIECES).ToInt();
            // The handler is attached after the PIECES default, so that default does not fire it.
            // Loading _currModel.SellType fires it only if the selection changes. That is why
            // updateConditionalTabs is also called explicitly after loading.
            _cmbSellType.SelectionChanged += (object sender, SelectionChangedEventArgs e) =>
           {
               updateConditionalTabs();
           };

            // The PxC, CxS and SxP spinners each start at 1 with a minimum of 1, so they never
            // offer zero or negative values. The model values replace them during loading through
            // an int cast.
            _intPxC = CiD.AddIntegerUpDownBase(wrap, NerpLabels._Labels.Labels.PxCExt);
            _intPxC.Minimum = 1;
            _intPxC.Value = 1;
            _intCxS = CiD.AddIntegerUpDownBase(wrap, NerpLabels._Labels.Labels.CxSExt);
            _intCxS.Minimum = 1;
            _intCxS.Value = 1;
            _intSxP = CiD.AddIntegerUpDownBase(wrap, NerpLabels._Labels.Labels.SxPExt);
            _intSxP.Minimum = 1;
            _intSxP.Value = 1;

            _cmbItemState = CiD.AddComboBox(wrap, NerpLabels._Labels.Labels.ItemState);
            CiD.AddSourceEnum(_cmbItemState, typeof(ItemsState));
            // Item state starts at ONUSE, and _currModel.ItemsState replaces it during loading.
            _cmbItemState.SelectedValue = ((int)ItemsState.ONUSE).ToInt();

            _cmbCostEnhancement = CiD.AddComboBox(wrap, NerpLabels._Labels.Labels.CostEnhancement);
            CiD.AddSourceEnum(_cmbCostEnhancement, typeof(CostEnhancement));

            // The cost parameter sits in its own wrap panel, so the selection handler can hide the
            // label and spinner together. AddDoubleUpDownOutLabel returns both controls, so the
            // label text can follow the chosen method.
            _wrapCostEnhancement = CiD.AddWrapPanel(wrap);
            (_dblEnhancementCostParam, _lblCostEnhancementParam) = CiD.AddDoubleUpDownOutLabel(_wrapCostEnhancement, NerpLabels._Labels.Labels.CostParam);
            _dblEnhancementCostParam.Minimum = 0;

            // Reacts to the chosen cost enhancement. It reads the selected value as an int, then
            // as a CostEnhancement, and treats a null result as NULL. NULL collapses the parameter
            // panel. Each named method sets its own caption and jumps with goto default to make
            // the panel visible; any other value just shows the panel with the current caption.
            // For example, picking MARGIN shows the panel under the margin-percentage caption with
            // an empty spinner.
            _cmbCostEnhancement.SelectionChanged += (object sender, SelectionChangedEventArgs e) =>
            {
                // The parameter is cleared first, so a value typed for one method never carries
                // over to another. Any code that sets both method and parameter must therefore set
                // the method first, as the model loading and the department handler both do.
                _dblEnhancementCostParam.Value = null;
                switch (_cmbCostEnhancement.SelectedValue.ToIntOrNull().ToEnumOrNull<CostEnhancement>() ?? CostEnhancement.NULL)
                {
                    case CostEnhancement.NULL:
                        _wrapCostEnhancement.Visibility = Visibility.Collapsed;
                        break;

                    case CostEnhancement.FIX_COST:
                        _lblCostEnhancementParam.Content = _Labels.Labels.FixCost;
                        goto default;

                    case CostEnhancement.RELOAD_COST:
                        _lblCostEnhancementParam.Content = _Labels.Labels.ReloadPerc;
                        goto default;

                    case CostEnhancement.COST:
                        _lblCostEnhancementParam.Content = _Labels.Labels.PercCost;
                        goto default;

                    case CostEnhancement.MARGIN:
                        _lblCostEnhancementParam.Content = _Labels.Labels.PercMargin;
                        goto default;

                    default:
                        _wrapCostEnhancement.Visibility = Visibility.Visible;
                        break;
                }
            };

            // The handler is attached before _currModel.ItemsType is loaded. Loading therefore
            // runs updateItemType whenever the saved type differs from the combo's current
            // selection.
            _cmbItemType.SelectionChanged += (object sender, SelectionChangedEventArgs e) =>
            {
                updateItemType();
            };

            _cmbItemCategory = CiD.AddComboBox(wrap, NerpLabels._Labels.Labels.ItemCategory);
            // Item categories are the CategoryType.ITEM counterpart of the menu category list. The
            // value is the category ID, matched against _currModel.CategoryId.
            CiD.AddSource(_cmbItemCategory, _service.GetItemCategory(new ItemsCategoriesFilter(CategoryType.ITEM, true, false, "", null, "", false, false, null)), "ID", "Category");

            _chkPromo = CiD.AddCheckBox(wrap, NerpLabels._Labels.Labels.Promo);

            StackPanel panelMainItem;
            // The main-item code box, a pick button and a clear button share one stack panel.
            // Leaving the code box runs txtMainItem_LostFocus. The description box next to it is
            // read-only, and this method fills it only from the model.
            panelMainItem = CiD.AddStackPanel(wrap);
            _txtMainItem = CiD.AddTextBox(panelMainItem, NerpLabels._Labels.Labels.MainItem);
            _txtMainItem.LostFocus += txtMainItem_LostFocus;
            _btnGetMainItem = CiD.AddButton(panelMainItem, "", _Labels.Labels.Add_Img, ButtonDictionary.LAYOUT_IMAGE_TEXT_LITTLE, ImageDictionary.LEFT);
            _btnGetMainItem.Click += _btnGetMainItem_Click;
            _btnRemoveMainItem = CiD.AddButton(panelMainItem, "", _Labels.Labels.Delete_Img, ButtonDictionary.LAYOUT_IMAGE_TEXT_LITTLE, ImageDictionary.LEFT);
            _btnRemoveMainItem.Click += _btnRemoveMainItem_Click;

            _txtMainItemDesc = CiD.AddTextBox(wrap, NerpLabels._Labels.Labels.MainItemDesc);
            _txtMainItemDesc.IsReadOnly = true;

            // Categoria Produzione
            _cmbCashCategories = CiD.AddComboBox(wrap, NerpLabels._Labels.Labels.CashCategory);
            // Cash categories are requested with All set, stored by ID and shown by Name.
            CiD.AddSource(_cmbCashCategories, _service.GetCashCategories(new CashCategoryFilter() { All = true }), "ID", "Name");

            _intCashCatOrder = CiD.AddIntegerUpDownBase(wrap, NerpLabels._Labels.Labels.CashCategoryOrder);
            // The cash-category order starts at 100 and is replaced by
            // _currModel.CashCategoryOrder during loading.
            _intCashCatOrder.Value = 100;

            // Variante 1
            _wrapVariant1 = CiD.AddWrapPanel(wrap);
            // Both variant panels start collapsed, and nothing in this method makes them visible.
            _wrapVariant1.Visibility = Visibility.Collapsed;
            _cmbVariant1 = CiD.AddComboBox(_wrapVariant1, NerpLabels._Labels.Labels.ItemVariant1);

            // Variante 2
            _wrapVariant2 = CiD.AddWrapPanel(wrap);
            _wrapVariant2.Visibility = Visibility.Collapsed;
            _cmbVariant2 = CiD.AddComboBox(_wrapVariant2, NerpLabels._Labels.Labels.ItemVariant2);

            WrapPanel panel = CiD.AddWrapPanel(wrap);
            // The image button shows the item picture. A double-click goes to btnImgItem_Click,
            // and releasing the right button goes to btnImgItem_PreviewMouseRightButtonDown.
            _btnImgItem = CiD.AddButton(panel, NerpLabels._Labels.Labels.AddImg_Img, ButtonDictionary.IMAGE, ImageDictionary.SQUARE_LARGE_HEIGTH);
            _btnImgItem.MouseDoubleClick += btnImgItem_Click;
            _btnImgItem.PreviewMouseRightButtonUp += btnImgItem_PreviewMouseRightButtonDown;





            // From here the General-tab controls take their values from _currModel. The
            // cost-enhancement, item-type, sell-type and menu-category handlers attached above
            // fire as these assignments change their selections.
            _txtItemCode.Text = _currModel.ItemCode;
            _txtDescription.Text = _currModel.Description;
            _txtShortDescription.Text = _currModel.ShortDescription;
            _cmbVat.SelectedValue = _currModel.VatId;
            _cmbUm.SelectedValue = _currModel.UM.ToInt();
            _cmbBrands.Text = _currModel.Brand;
            _cmbSellType.SelectedValue = _currModel.SellType.ToInt();
            _cmbDepartment.SelectedValue = _currModel.DepartmentId;
            _intPxC.Value = (int)_currModel.PxC;
            _intCxS.Value = (int)_currModel.CxS;
            _intSxP.Value = (int)_currModel.SxP;
            _cmbItemType.SelectedValue = _currModel.ItemsType.ToInt();
            _cmbItemState.SelectedValue = _currModel.ItemsState.ToInt();
            _cmbItemCategory.SelectedValue = _currModel.CategoryId;

            //Restaurant
            if (GlobalProperty.Instance().Token.License.HasRestaurant())
            {
                // The restaurant-only controls are loaded under the same licence check that
                // created them. _intSelfOrderMaxPerCover, _cmbAllowHalf and _cmbUseFormats are
                // also null-checked, so a control that does not exist is skipped instead of
                // throwing.
                _cmbMenuCategory.SelectedValue = _currModel.MenuCategoryId;
                if (_intSelfOrderMaxPerCover != null) _intSelfOrderMaxPerCover.Value = _currModel.SelfOrderMaxPerCover;
                if (_cmbAllowHalf != null)
                    _cmbAllowHalf.SelectedValue = Modules._ItemsCategories.HalfOption.CodeOf(_currModel.AllowHalf);
                if (_cmbUseFormats != null)
                    _cmbUseFormats.SelectedValue = FormatGroupOption.CodeOf(_currModel.FormatGroupId);

                // loadFormatPrices runs only after the format group has been selected, and only
                // within the licence branch.
                loadFormatPrices();
            }

            _chkPromo.IsChecked = _currModel.Promo;
            // The cost method must be set before its parameter. Setting SelectedValue runs the
            // selection handler, which clears _dblEnhancementCostParam, so the parameter written
            // on the next line survives only because it comes second.
            _cmbCostEnhancement.SelectedValue = _currModel.CostEnhancement.ToIntOrNull();
            _dblEnhancementCostParam.Value = _currModel.CostEnhancementParam;
            // The main item's code and description are filled only when the model has a main item;
            // otherwise both boxes stay empty.
            if (_currModel.MainItem != null)
            {
                _txtMainItem.Text = _currModel.MainItem.ItemCode;
                _txtMainItemDesc.Text = _currModel.MainItem.Description;
            }
            _cmbCashCategories.SelectedValue = _currModel.CashCategoryId;
            _intCashCatOrder.Value = _currModel.CashCategoryOrder;
            // The picture is decoded only when the model holds image data. A null or empty image
            // leaves the button's default image in place.
            if (!_currModel.Image.IsNullOrEmpty())
                _btnImgItem.Image.Source = Common.Helper.ImageHelper.ToBitmapImage(_currModel.Image);


            // This call is needed because the sell-type handler fires only on a change. If the
            // loaded SellType equals the PIECES default, no event is raised, yet the tabs still
            // need one update.
            updateConditionalTabs();

            //default in caso di reparto presente preslezionato
            _cmbDepartment.SelectionChanged += (object sender, SelectionChangedEventArgs e) =>
            {
                // SelectedItem is null when the selection is cleared, and the as-cast gives null
                // for anything that is not a DepartmentModel. Both cases skip all defaults.
                var departmentModel = _cmbDepartment.SelectedItem as DepartmentModel;
                if (departmentModel != null)
                {
                    if (departmentModel.ItemsType != null)
                        _cmbItemType.SelectedValue = (int)departmentModel.ItemsType;
                    if (departmentModel.ItemSellType != null)
                        _cmbSellType.SelectedValue = (int)departmentModel.ItemSellType;
                    if (departmentModel.CostEnhancement != null)
                        _cmbCostEnhancement.SelectedValue = (int)departmentModel.CostEnhancement;
                    if (departmentModel.CostEnhancementParam != null)
                        _dblEnhancementCostParam.Value = departmentModel.CostEnhancementParam;
                }


            };

            #region    BARCODE
            // Barcode tab: each row holds the barcode text, its type, unit, multiplier and primary
            // flag, plus a delete column.
            _tabBarcode = CiD.AddTabItem(_tab, NerpLabels._Labels.Labels.Barcode, TabItemDictionary.LATERAL_LEFT);
            _dtgBarcode = CiD.AddDataGrid(_tabBarcode, DataGridDictionary.NORMAL);
            _dtgBarcode.Columns.Add(new DataGridTextColumnCustom("Barcode", NerpLabels._Labels.Labels.Barcode, new DataGridLength(4, DataGridLengthUnitType.Star), "", false, BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged));
            // TypeToInt and UmToInt are bound two-way to enum combos whose items carry Display
            // text and an int Value.
            _dtgBarcode.Columns.Add(new DataGridComboBoxColumnCustom("TypeToInt", NerpLabels._Labels.Labels.Type, CiD.GetSourceEnum(typeof(BarcodeType)), "Display", "Value", new DataGridLength(2, DataGridLengthUnitType.Star), false, mode: System.Windows.Data.BindingMode.TwoWay));
            _dtgBarcode.Columns.Add(new DataGridComboBoxColumnCustom("UmToInt", NerpLabels._Labels.Labels.UMs, CiD.GetSourceEnum(typeof(UMs)), "Display", "Value", new DataGridLength(2, DataGridLengthUnitType.Star), false, mode: System.Windows.Data.BindingMode.TwoWay));
            _dtgBarcode.Columns.Add(new DataGridTextColumnCustom("Multiplier", NerpLabels._Labels.Labels.Multiplier, new DataGridLength(2, DataGridLengthUnitType.Star), "", false, BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged));
            _dtgBarcode.Columns.Add(new DataGridCheckBoxColumnCustom("PrimaryBarcode", NerpLabels._Labels.Labels.PrimaryBarcode, new DataGridLength(2, DataGridLengthUnitType.Star), false, false, _dtgBarcode));
            DataGridColumnButtonCustom btnDeleteBarcode = new DataGridColumnButtonCustom(_Labels.Labels.Delete_Img, new DataGridLength(50, DataGridLengthUnitType.Pixel), ButtonDictionary.LAYOUT_IMAGE_LITTLE_NOTEXT_NOBORDER, false, null);
            _dtgBarcode.Columns.Add(btnDeleteBarcode);
            // Deletes by building a new list without the selected row and setting it as
            // ItemsSource. The guard skips the blank new-item row, which is
            // CollectionView.NewItemPlaceholder and not a BarcodeModel. Rows are compared by
            // reference, so only that exact object is removed. The price, reference, PLU and
            // bill-of-materials delete buttons use the same pattern.
            btnDeleteBarcode.OnClick += (object sender, RoutedEventArgs e) =>
            {
                if (_dtgBarcode.SelectedItem != null && _dtgBarcode.SelectedItem != CollectionView.NewItemPlaceholder)
                    _dtgBarcode.ItemsSource = ((IEnumerable)_dtgBarcode.ItemsSource).Cast<BarcodeModel>().Where(t => t != _dtgBarcode.SelectedItem).ToList();
            };

            // The grid works on a ToList copy of _currModel.Barcodes, so adding or deleting rows
            // changes that list and not the model's collection.
            _dtgBarcode.ItemsSource = _currModel.Barcodes.ToList();
            // When the user starts a new row, it is prefilled with unit PZ, multiplier 1 and type
            // EAN13, so a barcode typed straight in has usable defaults.
            _dtgBarcode.InitializingNewItem += (object sender, InitializingNewItemEventArgs e) =>
            {
                var newBarCodeItem = e.NewItem as BarcodeModel;
                if (newBarCodeItem != null)
                {
                    newBarCodeItem.UM = UMs.PZ;
                    newBarCodeItem.Multiplier = 1;
                    newBarCodeItem.Type = BarcodeType.EAN13;
                }
            };
            #endregion


            #region    PRICE
            // Price tab. The three cost averages computed next are kept in fields because the
            // row-edit handler further down reuses them.
            _tabPrice = CiD.AddTabItem(_tab, NerpLabels._Labels.Labels.Price, TabItemDictionary.LATERAL_LEFT);
            _dtgPrice = CiD.AddDataGrid(_tabPrice, DataGridDictionary.NORMAL);
            // Each average counts only warehouses whose cost is above zero. DefaultIfEmpty(0)
            // returns 0 when there are none, where Average would otherwise throw on an empty
            // sequence. For example, AvgCost values 4, 0 and 6 give (4 + 6) / 2 = 5. These
            // averages are taken before the Costs region fills ItemCost for a new item, so a new
            // item with no cost rows gets 0 for all three.
            _avgCost = _currModel.ItemCost.Where(w => w.AvgCost > 0).Select(s => s.AvgCost).DefaultIfEmpty(0).Average();
            _lastCost = _currModel.ItemCost.Where(w => w.LastCost > 0).Select(s => s.LastCost).DefaultIfEmpty(0).Average();
            _listCost = _currModel.ItemCost.Where(w => w.ListCost > 0).Select(s => s.ListCost).DefaultIfEmpty(0).Average();
            // Price groups with a card discount above zero are dropped unless the item already has
            // a price row for that group, so existing prices keep a matching combo entry. A null
            // CardDiscountPercent counts as 0 and keeps the group. A null PriceTable keeps none of
            // the discounted groups. For example, a group with a 10% card discount stays only if
            // some PriceTable row carries its ID.
            var priceGroups = _service.GetPriceGroups();
            if (priceGroups != null)
                priceGroups = [.. priceGroups.Where(w => w.CardDiscountPercent.GetValueOrDefault(0.0) <= 0 || (_currModel.PriceTable?.Any(a => a.PriceGroupID == w.ID) ?? false))];
            // Margins use the price net of VAT, computed as Price / (1 + VatValue), then (net −
            // cost) / net for each of the three costs. For example, a price of 12.20 with VatValue
            // 0.22 gives a net of 10, and an average cost of 6 then gives a margin of 0.4. A net
            // price of zero or less, or a negative cost, yields 0 instead of a division. A cost of
            // 0 yields a margin of 1.
            foreach (PriceTableModel item in _currModel.PriceTable)
            {
                var price = item.Price / (1 + _currModel.VatValue);
                item._marginAvg = price <= 0 || _avgCost < 0 ? 0 : (price - _avgCost) / price;
                item._marginLast = price <= 0 || _lastCost < 0 ? 0 : (price - _lastCost) / price;
                item._marginList = price <= 0 || _listCost < 0 ? 0 : (price - _listCost) / price;
            }
            // The price-group combo uses the filtered list, showing PriceGroup and storing ID into
            // PriceGroupID. Price commits on LostFocus. RecommendedPrice and the three margin
            // columns are bound one-way, and the margins are formatted as percentages.
            _dtgPrice.Columns.Add(new DataGridComboBoxColumnCustom("PriceGroupID", NerpLabels._Labels.Labels.PriceGroup, priceGroups, "PriceGroup", "ID", new DataGridLength(1, DataGridLengthUnitType.Star), mode: System.Windows.Data.BindingMode.TwoWay));
            _dtgPrice.Columns.Add(new DataGridTextColumnCustom("Price", NerpLabels._Labels.Labels.Price, new DataGridLength(1, DataGridLengthUnitType.Star), LR_StringFormat.CurrencyDateGridColumn, false, BindingMode.TwoWay, UpdateSourceTrigger.LostFocus));
            _dtgPrice.Columns.Add(new DataGridTextColumnCustom("RecommendedPrice", NerpLabels._Labels.Labels.RecommendedPrice, new DataGridLength(1, DataGridLengthUnitType.Star), LR_StringFormat.CurrencyDateGridColumn, true, BindingMode.OneWay, UpdateSourceTrigger.LostFocus));
            _dtgPrice.Columns.Add(new DataGridComboBoxColumnCustom("CurrencyToInt", NerpLabels._Labels.Labels.Currency, CiD.GetSourceEnum(typeof(Currencies)), "Display", "Value", new DataGridLength(1, DataGridLengthUnitType.Star), false, mode: System.Windows.Data.BindingMode.TwoWay));
            _dtgPrice.Columns.Add(new DataGridCheckBoxColumnCustom("Blocked", NerpLabels._Labels.Labels.Blocked, new DataGridLength(1, DataGridLengthUnitType.Star), false, false, _dtgPrice));
            _dtgPrice.Columns.Add(new DataGridTextColumnCustom("_marginAvg", NerpLabels._Labels.Labels.MarginAvg, new DataGridLength(1, DataGridLengthUnitType.Star), LR_StringFormat.Percentage, true, BindingMode.OneWay, UpdateSourceTrigger.LostFocus));
            _dtgPrice.Columns.Add(new DataGridTextColumnCustom("_marginLast", NerpLabels._Labels.Labels.MarginLast, new DataGridLength(1, DataGridLengthUnitType.Star), LR_StringFormat.Percentage, true, BindingMode.OneWay, UpdateSourceTrigger.LostFocus));
            _dtgPrice.Columns.Add(new DataGridTextColumnCustom("_marginList", NerpLabels._Labels.Labels.MarginList, new DataGridLength(1, DataGridLengthUnitType.Star), LR_StringFormat.Percentage, true, BindingMode.OneWay, UpdateSourceTrigger.LostFocus));
            DataGridColumnButtonCustom btnDeletePrice = new DataGridColumnButtonCustom(_Labels.Labels.Delete_Img, new DataGridLength(50, DataGridLengthUnitType.Pixel), ButtonDictionary.LAYOUT_IMAGE_LITTLE_NOTEXT_NOBORDER, false, null);
            _dtgPrice.Columns.Add(btnDeletePrice);
            btnDeletePrice.OnClick += (object sender, RoutedEventArgs e) =>
            {
                if (_dtgPrice.SelectedItem != null && _dtgPrice.SelectedItem != CollectionView.NewItemPlaceholder)
                    _dtgPrice.ItemsSource = ((IEnumerable)_dtgPrice.ItemsSource).Cast<PriceTableModel>().Where(t => t != _dtgPrice.SelectedItem).ToList();
            };
            // As in the barcode grid, prices are edited in a ToList copy of _currModel.PriceTable.
            _dtgPrice.ItemsSource = _currModel.PriceTable.ToList();
            // New price rows start with currency EUR.
            _dtgPrice.InitializingNewItem += (object sender, InitializingNewItemEventArgs e) =>
            {
                var newPriceItem = e.NewItem as PriceTableModel;
                if (newPriceItem != null)
                {
                    newPriceItem.Currency = Currencies.EUR;
                }
            };
            // Recomputes every margin when a price row finishes editing. The loop runs over
            // _currModel.PriceTable and uses the net price, dividing item.Price by the VAT.
            _dtgPrice.RowEditEnding += (sender, e) =>
            {
                foreach (PriceTableModel item in _currModel.PriceTable)
                {
                    var price = item.Price / (1 + _currModel.VatValue);
                    item._marginAvg = price <= 0 || _avgCost < 0 ? 0 : (price - _avgCost) / price;
                    item._marginLast = price <= 0 || _lastCost < 0 ? 0 : (price - _lastCost) / price;
                    item._marginList = price <= 0 || _listCost < 0 ? 0 : (price - _listCost) / price;
                    item.DataChanged();
                }
            };
            #endregion



            #region    REFERENCES
            // Supplier references: each row ties a reference code to a supplier from
            // _service.GetSuppliers, shown by Society and stored as SupplierId. List price is
            // editable alongside the last, average and promo figures.
            _tabSuppRef = CiD.AddTabItem(_tab, NerpLabels._Labels.Labels.References, TabItemDictionary.LATERAL_LEFT);
            _dtgSuppRef = CiD.AddDataGrid(_tabSuppRef, DataGridDictionary.NORMAL);
            _dtgSuppRef.Columns.Add(new DataGridTextColumnCustom("Reference", NerpLabels._Labels.Labels.Reference, new DataGridLength(1, DataGridLengthUnitType.Star), "", false, BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged));
            _dtgSuppRef.Columns.Add(new DataGridComboBoxColumnCustom("SupplierId", NerpLabels._Labels.Labels.Supplier, _service.GetSuppliers(), "Society", "ID", new DataGridLength(1, DataGridLengthUnitType.Star), false, mode: System.Windows.Data.BindingMode.TwoWay));
            _dtgSuppRef.Columns.Add(new DataGridTextColumnCustom("ListPrice", NerpLabels._Labels.Labels.ListPrice, new DataGridLength(1, DataGridLengthUnitType.Star), LR_StringFormat.CurrencyDateGridColumn, false, BindingMode.TwoWay, UpdateSourceTrigger.LostFocus));
            _dtgSuppRef.Columns.Add(new DataGridTextColumnCustom("LastPrice", NerpLabels._Labels.Labels.LastPrice, new DataGridLength(1, DataGridLengthUnitType.Star), LR_StringFormat.CurrencyDateGridColumn, true, BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged));
            _dtgSuppRef.Columns.Add(new DataGridTextColumnCustom("AvgPrice", NerpLabels._Labels.Labels.AvgPrice, new DataGridLength(1, DataGridLengthUnitType.Star), LR_StringFormat.CurrencyDateGridColumn, true, BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged));
            _dtgSuppRef.Columns.Add(new DataGridCheckBoxColumnCustom("InPromo", NerpLabels._Labels.Labels.Promo, new DataGridLength(1, DataGridLengthUnitType.Star), true, false, _dtgSuppRef));
            _dtgSuppRef.Columns.Add(new DataGridTextColumnCustom("PricePromo", NerpLabels._Labels.Labels.PromoPrice, new DataGridLength(1, DataGridLengthUnitType.Star), LR_StringFormat.CurrencyDateGridColumn, true, BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged));
            // The delete column exists only when the server type is not CLOUD. On a cloud server
            // this grid has no delete button.
            if (GlobalProperty.Instance().Token.ServerType != ServerType.CLOUD)
            {
                DataGridColumnButtonCustom btnDeleteRef = new DataGridColumnButtonCustom(_Labels.Labels.Delete_Img, new DataGridLength(50, DataGridLengthUnitType.Pixel), ButtonDictionary.LAYOUT_IMAGE_LITTLE_NOTEXT_NOBORDER, false, null);
                _dtgSuppRef.Columns.Add(btnDeleteRef);
                btnDeleteRef.OnClick += (object sender, RoutedEventArgs e) =>
                {
                    if (_dtgSuppRef.SelectedItem != null && _dtgSuppRef.SelectedItem != CollectionView.NewItemPlaceholder)
                        _dtgSuppRef.ItemsSource = ((IEnumerable)_dtgSuppRef.ItemsSource).Cast<SupplierReferenceModel>().Where(t => t != _dtgSuppRef.SelectedItem).ToList();
                };
            }
            _dtgSuppRef.ItemsSource = _currModel.SupplierReferences.ToList();
            #endregion


            #region    COST
            // A new item (ID 0) with no cost rows gets one empty ItemCostModel per warehouse, so
            // the Costs grid lists every warehouse for it. If GetWarehouses returns null, the
            // array stays empty. An item with an ID keeps the rows it came with.
            if (_currModel.ID == 0 && _currModel.ItemCost.Length == 0)
            {
                var warehouses = _service.GetWarehouses(new WarehouseFilter() { All = true });
                if (warehouses != null)
                    _currModel.ItemCost = warehouses.Select(w => new ItemCostModel { Warehouse = w }).ToArray();
            }

            // The cost grid has one row per warehouse and forbids adding rows, so the user can
            // only edit the rows present. ListCost commits on LostFocus.
            _tabCost = CiD.AddTabItem(_tab, NerpLabels._Labels.Labels.Costs, TabItemDictionary.LATERAL_LEFT);
            _dtgCost = CiD.AddDataGrid(_tabCost, DataGridDictionary.NORMAL);
            _dtgCost.Columns.Add(new DataGridTextColumnCustom("_warehouseName", NerpLabels._Labels.Labels.Warehouse, new DataGridLength(1, DataGridLengthUnitType.Star), "", true, BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged));
            _dtgCost.Columns.Add(new DataGridTextColumnCustom("ListCost", NerpLabels._Labels.Labels.ListCost, new DataGridLength(1, DataGridLengthUnitType.Star), LR_StringFormat.CurrencyDateGridColumn, false, BindingMode.TwoWay, UpdateSourceTrigger.LostFocus));
            _dtgCost.Columns.Add(new DataGridTextColumnCustom("LastCost", NerpLabels._Labels.Labels.LastCost, new DataGridLength(1, DataGridLengthUnitType.Star), LR_StringFormat.CurrencyDateGridColumn, true, BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged));
            _dtgCost.Columns.Add(new DataGridTextColumnCustom("AvgCost", NerpLabels._Labels.Labels.AvgCost, new DataGridLength(1, DataGridLengthUnitType.Star), LR_StringFormat.CurrencyDateGridColumn, true, BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged));
            _dtgCost.ItemsSource = _currModel.ItemCost.ToList();
            _dtgCost.CanUserAddRows = false;
            #endregion


            #region    LOTS AND EXPIRATIONS
            // Lots and expirations are shown read-only. The expiration column converts text to
            // dates through BindConvTextToDatetimeText, which is given two date formats.
            _tabLotsAndExp = CiD.AddTabItem(_tab, NerpLabels._Labels.Labels.LotsAndExp, TabItemDictionary.LATERAL_LEFT);
            _dtgLotsAndExp = CiD.AddDataGrid(_tabLotsAndExp, DataGridDictionary.NORMAL);
            _dtgLotsAndExp.Columns.Add(new DataGridTextColumnCustom("_warehouseNameLocal", NerpLabels._Labels.Labels.Warehouse, new DataGridLength(1, DataGridLengthUnitType.Star), "", false, BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged));
            _dtgLotsAndExp.Columns.Add(new DataGridColumnTxt("Expiration", NerpLabels._Labels.Labels.Expiration, new DataGridLength(2, DataGridLengthUnitType.Star), false, "", BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged, 0, new BindConvTextToDatetimeText(LR_StringFormat.YearMonthDay, LR_StringFormat.Year2MonthDay)));
            _dtgLotsAndExp.Columns.Add(new DataGridTextColumnCustom("Lots", NerpLabels._Labels.Labels.Lots, new DataGridLength(1, DataGridLengthUnitType.Star), "", false, BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged));
            _dtgLotsAndExp.Columns.Add(new DataGridTextColumnCustom("Quantity", NerpLabels._Labels.Labels.Quantity, new DataGridLength(1, DataGridLengthUnitType.Star), "", false, BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged));
            _dtgLotsAndExp.Columns.Add(new DataGridTextColumnCustom("QuantityRemains", NerpLabels._Labels.Labels.QuantityRemains, new DataGridLength(1, DataGridLengthUnitType.Star), "", false, BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged));
            _dtgLotsAndExp.Columns.Add(new DataGridCheckBoxColumnCustom("Closed", NerpLabels._Labels.Labels.Closed, new DataGridLength(1, DataGridLengthUnitType.Star), true, false, _dtgLotsAndExp));
            // OrderBy on the bool Closed puts open lots (false) before closed ones (true). Within
            // each group the original order is kept, because OrderBy is a stable sort.
            _dtgLotsAndExp.ItemsSource = _currModel.ItemLotsAndExpiration.OrderBy(o => o.Closed).ToList();
            _dtgLotsAndExp.IsReadOnly = true;
            #endregion


            #region    STOCK
            // Stock per warehouse is shown read-only and lists only warehouses whose quantity is
            // not zero, so negative stock still appears.
            _tabStock = CiD.AddTabItem(_tab, NerpLabels._Labels.Labels.Stock, TabItemDictionary.LATERAL_LEFT);
            _dtgStock = CiD.AddDataGrid(_tabStock, DataGridDictionary.NORMAL);
            _dtgStock.Columns.Add(new DataGridTextColumnCustom("WarehouseName", NerpLabels._Labels.Labels.Warehouse, new DataGridLength(1, DataGridLengthUnitType.Star), "", false, BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged));
            _dtgStock.Columns.Add(new DataGridTextColumnCustom("Quantity", NerpLabels._Labels.Labels.Quantity, new DataGridLength(1, DataGridLengthUnitType.Star), LR_StringFormat.Numeric2Digit, false, BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged));
            _dtgStock.ItemsSource = _currModel.ItemStocks.Where(w => w.Quantity != 0).ToList();
            _dtgStock.IsReadOnly = true;

            // The variant stock tab is added only for VARIANT items, and only when the call's
            // Result is true. Otherwise the tab is not created and its fields are not assigned
            // here.
            if (_currModel.ItemsType == ItemsType.VARIANT)
            {
                var r = _service.GetItemVariantStocks(_currModel.ID);
                if (r.Result)
                {
                    _tabStockVariant = CiD.AddTabItem(_tab, NerpLabels._Labels.Labels.StockVariant, TabItemDictionary.LATERAL_LEFT);
                    _dtgStockVariant = CiD.AddDataGrid(_tabStockVariant, DataGridDictionary.NORMAL);
                    _dtgStockVariant.Columns.Add(new DataGridTextColumnCustom("VariantDescription1", NerpLabels._Labels.Labels.VariantCode, new DataGridLength(3, DataGridLengthUnitType.Star), "", false, BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged));
                    _dtgStockVariant.Columns.Add(new DataGridTextColumnCustom("VariantDescription2", NerpLabels._Labels.Labels.VariantCode, new DataGridLength(3, DataGridLengthUnitType.Star), "", false, BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged));
                    _dtgStockVariant.Columns.Add(new DataGridTextColumnCustom("Warehouse", NerpLabels._Labels.Labels.Warehouse, new DataGridLength(5, DataGridLengthUnitType.Star), "", false, BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged));
                    _dtgStockVariant.Columns.Add(new DataGridTextColumnCustom("Quantity", NerpLabels._Labels.Labels.Quantity, new DataGridLength(1, DataGridLengthUnitType.Star), LR_StringFormat.Numeric2Digit, false, BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged));
                    _dtgStockVariant.ItemsSource = r.ItemVariants;
                    _dtgStockVariant.IsReadOnly = true;
                }
            }
            // Accounting stock lists quantity and value per warehouse, again skipping rows whose
            // quantity is zero.
            _tabAccountingStock = CiD.AddTabItem(_tab, NerpLabels._Labels.Labels.AccountingStock, TabItemDictionary.LATERAL_LEFT);
            _dtgAccountingStock = CiD.AddDataGrid(_tabAccountingStock, DataGridDictionary.NORMAL);
            _dtgAccountingStock.Columns.Add(new DataGridTextColumnCustom("WarehouseName", NerpLabels._Labels.Labels.Warehouse, new DataGridLength(1, DataGridLengthUnitType.Star), "", false, BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged));
            _dtgAccountingStock.Columns.Add(new DataGridTextColumnCustom("Quantity", NerpLabels._Labels.Labels.Quantity, new DataGridLength(1, DataGridLengthUnitType.Star), LR_StringFormat.Numeric2Digit, false, BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged));
            _dtgAccountingStock.Columns.Add(new DataGridTextColumnCustom("Value", NerpLabels._Labels.Labels.Value, new DataGridLength(1, DataGridLengthUnitType.Star), LR_StringFormat.CurrencyDateGridColumn, false, BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged));
            _dtgAccountingStock.ItemsSource = _currModel.ItemValueStocks.Where(w => w.Quantity != 0).ToList();
            _dtgAccountingStock.IsReadOnly = true;
            #endregion


            #region    SELLPROMODISCOUNT
            // The sales promotion tabs that follow share one layout: a read-only grid of the
            // item's promotions plus a zoom column. The zoom button calls goToSellPromo with the
            // selected row cast to SellPromoChild, which is null when nothing is selected.
            _tabPromoDiscount = CiD.AddTabItem(_tab, NerpLabels._Labels.Labels.Promo, TabItemDictionary.LATERAL_LEFT);
            _dtgPromoDiscount = CiD.AddDataGrid(_tabPromoDiscount, DataGridDictionary.NORMAL);
            _dtgPromoDiscount.Columns.Add(new DataGridTextColumnCustom("PromoCode", NerpLabels._Labels.Labels.PromoCode, new DataGridLength(3, DataGridLengthUnitType.Star), "", false, BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged));
            _dtgPromoDiscount.Columns.Add(new DataGridTextColumnCustom("FromDatetime", NerpLabels._Labels.Labels.FromDate, new DataGridLength(2, DataGridLengthUnitType.Star), LR_StringFormat.YearMonthDay, false, BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged));
            _dtgPromoDiscount.Columns.Add(new DataGridTextColumnCustom("ToDatetime", NerpLabels._Labels.Labels.FromDate, new DataGridLength(2, DataGridLengthUnitType.Star), LR_StringFormat.YearMonthDay, false, BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged));
            _dtgPromoDiscount.Columns.Add(new DataGridTextColumnCustom("PriceDiscount", NerpLabels._Labels.Labels.PriceDiscount, new DataGridLength(3, DataGridLengthUnitType.Star), LR_StringFormat.CurrencyDateGridColumn, true, BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged));
            _dtgPromoDiscount.Columns.Add(new DataGridCheckBoxColumnCustom("OnlyFidelity", NerpLabels._Labels.Labels.OnlyFidelity, new DataGridLength(1, DataGridLengthUnitType.Star), true, false, _dtgPromoDiscount));
            _dtgPromoDiscount.Columns.Add(new DataGridCheckBoxColumnCustom("Confirmed", NerpLabels._Labels.Labels.Confirmed, new DataGridLength(1, DataGridLengthUnitType.Star), true, false, _dtgPromoDiscount));
            _dtgPromoDiscount.Columns.Add(new DataGridCheckBoxColumnCustom("Active", NerpLabels._Labels.Labels.Active, new DataGridLength(1, DataGridLengthUnitType.Star), true, false, _dtgPromoDiscount));
            _dtgPromoDiscount.Columns.Add(new DataGridCheckBoxColumnCustom("Expired", NerpLabels._Labels.Labels.Expired, new DataGridLength(1, DataGridLengthUnitType.Star), true, false, _dtgPromoDiscount));
            var btnZoomSellPromoDiscount = new DataGridColumnButtonCustom(_Labels.Labels.Zoom_Img, new DataGridLength(50, DataGridLengthUnitType.Pixel), ButtonDictionary.LAYOUT_IMAGE_LITTLE_NOTEXT_NOBORDER, false, null);
            _dtgPromoDiscount.Columns.Add(btnZoomSellPromoDiscount);
            btnZoomSellPromoDiscount.OnClick += (object sender, RoutedEventArgs e) =>
            {
                goToSellPromo(PromoType.DISCOUNT, _dtgPromoDiscount.SelectedItem as SellPromoChild);
            };
            _dtgPromoDiscount.ItemsSource = _currModel.SellPromoDiscountModel.ToList();
            _dtgPromoDiscount.IsReadOnly = true;
            #endregion


            #region    SELLPROMOTAKEBUY
            // Take-buy promotions add the Take and Buy quantities and the OnlyOne flag to the
            // shared promotion columns.
            _tabTakeBuy = CiD.AddTabItem(_tab, NerpLabels._Labels.Labels.TakeBuy, TabItemDictionary.LATERAL_LEFT);
            _dtgPromoTakeBuy = CiD.AddDataGrid(_tabTakeBuy, DataGridDictionary.NORMAL);
            _dtgPromoTakeBuy.Columns.Add(new DataGridTextColumnCustom("PromoCode", NerpLabels._Labels.Labels.PromoCode, new DataGridLength(3, DataGridLengthUnitType.Star), "", false, BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged));
            _dtgPromoTakeBuy.Columns.Add(new DataGridTextColumnCustom("FromDatetime", NerpLabels._Labels.Labels.FromDate, new DataGridLength(2, DataGridLengthUnitType.Star), LR_StringFormat.YearMonthDay, false, BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged));
            _dtgPromoTakeBuy.Columns.Add(new DataGridTextColumnCustom("ToDatetime", NerpLabels._Labels.Labels.FromDate, new DataGridLength(2, DataGridLengthUnitType.Star), LR_StringFormat.YearMonthDay, false, BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged));
            _dtgPromoTakeBuy.Columns.Add(new DataGridTextColumnCustom("Take", NerpLabels._Labels.Labels.Take, new DataGridLength(1, DataGridLengthUnitType.Star), "", false, BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged));
            _dtgPromoTakeBuy.Columns.Add(new DataGridTextColumnCustom("Buy", NerpLabels._Labels.Labels.Buy, new DataGridLength(1, DataGridLengthUnitType.Star), "", false, BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged));
            _dtgPromoTakeBuy.Columns.Add(new DataGridCheckBoxColumnCustom("OnlyOne", NerpLabels._Labels.Labels.OnlyOne, new DataGridLength(1, DataGridLengthUnitType.Star), true, false, _dtgPromoTakeBuy));
            _dtgPromoTakeBuy.Columns.Add(new DataGridCheckBoxColumnCustom("OnlyFidelity", NerpLabels._Labels.Labels.OnlyFidelity, new DataGridLength(1, DataGridLengthUnitType.Star), true, false, _dtgPromoTakeBuy));
            _dtgPromoTakeBuy.Columns.Add(new DataGridCheckBoxColumnCustom("Confirmed", NerpLabels._Labels.Labels.Confirmed, new DataGridLength(1, DataGridLengthUnitType.Star), true, false, _dtgPromoTakeBuy));
            _dtgPromoTakeBuy.Columns.Add(new DataGridCheckBoxColumnCustom("Active", NerpLabels._Labels.Labels.Active, new DataGridLength(1, DataGridLengthUnitType.Star), true, false, _dtgPromoTakeBuy));
            _dtgPromoTakeBuy.Columns.Add(new DataGridCheckBoxColumnCustom("Expired", NerpLabels._Labels.Labels.Expired, new DataGridLength(1, DataGridLengthUnitType.Star), true, false, _dtgPromoTakeBuy));
            var btnZoomSellPromoTakeBuy = new DataGridColumnButtonCustom(_Labels.Labels.Zoom_Img, new DataGridLength(50, DataGridLengthUnitType.Pixel), ButtonDictionary.LAYOUT_IMAGE_LITTLE_NOTEXT_NOBORDER, false, null);
            _dtgPromoTakeBuy.Columns.Add(btnZoomSellPromoTakeBuy);
            btnZoomSellPromoTakeBuy.OnClick += (object sender, RoutedEventArgs e) =>
            {
                goToSellPromo(PromoType.DISCOUNT, _dtgPromoTakeBuy.SelectedItem as SellPromoChild);
            };
            _dtgPromoTakeBuy.ItemsSource = _currModel.SellPromoTakeBuyModel.ToList();
            _dtgPromoTakeBuy.IsReadOnly = true;
            #endregion


            #region    SELLPROMOEXTRAPOINT
            // Extra-point promotions show the ExtraPoint amount in place of a price.
            _tabExtraPoint = CiD.AddTabItem(_tab, NerpLabels._Labels.Labels.ExtraPoint, TabItemDictionary.LATERAL_LEFT);
            _dtgExtraPoint = CiD.AddDataGrid(_tabExtraPoint, DataGridDictionary.NORMAL);
            _dtgExtraPoint.Columns.Add(new DataGridTextColumnCustom("PromoCode", NerpLabels._Labels.Labels.PromoCode, new DataGridLength(3, DataGridLengthUnitType.Star), "", false, BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged));
            _dtgExtraPoint.Columns.Add(new DataGridTextColumnCustom("FromDatetime", NerpLabels._Labels.Labels.FromDate, new DataGridLength(2, DataGridLengthUnitType.Star), LR_StringFormat.YearMonthDay, false, BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged));
            _dtgExtraPoint.Columns.Add(new DataGridTextColumnCustom("ToDatetime", NerpLabels._Labels.Labels.FromDate, new DataGridLength(2, DataGridLengthUnitType.Star), LR_StringFormat.YearMonthDay, false, BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged));
            _dtgExtraPoint.Columns.Add(new DataGridTextColumnCustom("ExtraPoint", NerpLabels._Labels.Labels.ExtraPoint, new DataGridLength(1, DataGridLengthUnitType.Star), "", false, BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged));
            _dtgExtraPoint.Columns.Add(new DataGridCheckBoxColumnCustom("OnlyFidelity", NerpLabels._Labels.Labels.OnlyFidelity, new DataGridLength(1, DataGridLengthUnitType.Star), true, false, _dtgExtraPoint));
            _dtgExtraPoint.Columns.Add(new DataGridCheckBoxColumnCustom("Confirmed", NerpLabels._Labels.Labels.Confirmed, new DataGridLength(1, DataGridLengthUnitType.Star), true, false, _dtgExtraPoint));
            _dtgExtraPoint.Columns.Add(new DataGridCheckBoxColumnCustom("Active", NerpLabels._Labels.Labels.Active, new DataGridLength(1, DataGridLengthUnitType.Star), true, false, _dtgExtraPoint));
            _dtgExtraPoint.Columns.Add(new DataGridCheckBoxColumnCustom("Expired", NerpLabels._Labels.Labels.Expired, new DataGridLength(1, DataGridLengthUnitType.Star), true, false, _dtgExtraPoint));
            var btnZoomSellPromoExtraPoint = new DataGridColumnButtonCustom(_Labels.Labels.Zoom_Img, new DataGridLength(50, DataGridLengthUnitType.Pixel), ButtonDictionary.LAYOUT_IMAGE_LITTLE_NOTEXT_NOBORDER, false, null);
            _dtgExtraPoint.Columns.Add(btnZoomSellPromoExtraPoint);
            btnZoomSellPromoExtraPoint.OnClick += (object sender, RoutedEventArgs e) =>
            {
                goToSellPromo(PromoType.DISCOUNT, _dtgExtraPoint.SelectedItem as SellPromoChild);
            };
            _dtgExtraPoint.ItemsSource = _currModel.SellPromoExtraPointModel.ToList();
            _dtgExtraPoint.IsReadOnly = true;
            #endregion


            #region    SELLPROMOTRIGGER
            // Trigger promotions also show the triggering item code and description, the group
            // code and the trigger value.
            _tabPromoTrigger = CiD.AddTabItem(_tab, NerpLabels._Labels.Labels.PromoTrigger, TabItemDictionary.LATERAL_LEFT);
            _dtgPromoTrigger = CiD.AddDataGrid(_tabPromoTrigger, DataGridDictionary.NORMAL);
            _dtgPromoTrigger.Columns.Add(new DataGridTextColumnCustom("PromoCode", NerpLabels._Labels.Labels.PromoCode, new DataGridLength(2, DataGridLengthUnitType.Star), "", false, BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged));
            _dtgPromoTrigger.Columns.Add(new DataGridTextColumnCustom("FromDatetime", NerpLabels._Labels.Labels.FromDate, new DataGridLength(2, DataGridLengthUnitType.Star), LR_StringFormat.YearMonthDay, false, BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged));
            _dtgPromoTrigger.Columns.Add(new DataGridTextColumnCustom("ToDatetime", NerpLabels._Labels.Labels.FromDate, new DataGridLength(2, DataGridLengthUnitType.Star), LR_StringFormat.YearMonthDay, false, BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged));
            _dtgPromoTrigger.Columns.Add(new DataGridTextColumnCustom("DiscountPrice", NerpLabels._Labels.Labels.PriceDiscount, new DataGridLength(2, DataGridLengthUnitType.Star), LR_StringFormat.CurrencyDateGridColumn, true, BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged));
            _dtgPromoTrigger.Columns.Add(new DataGridTextColumnCustom("TriggerItemCode", NerpLabels._Labels.Labels.TriggerItemID, new DataGridLength(2, DataGridLengthUnitType.Star), "", false, BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged));
            _dtgPromoTrigger.Columns.Add(new DataGridTextColumnCustom("TriggerDescription", NerpLabels._Labels.Labels.TriggerItemID, new DataGridLength(2, DataGridLengthUnitType.Star), "", false, BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged));
            _dtgPromoTrigger.Columns.Add(new DataGridTextColumnCustom("TriggerGroupCode", NerpLabels._Labels.Labels.Group, new DataGridLength(2, DataGridLengthUnitType.Star), "", false, BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged));
            _dtgPromoTrigger.Columns.Add(new DataGridTextColumnCustom("TriggerValue", NerpLabels._Labels.Labels.TriggerValue, new DataGridLength(2, DataGridLengthUnitType.Star), "", false, BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged));
            _dtgPromoTrigger.Columns.Add(new DataGridCheckBoxColumnCustom("OnlyFidelity", NerpLabels._Labels.Labels.OnlyFidelity, new DataGridLength(1, DataGridLengthUnitType.Star), true, false, _dtgPromoTrigger));
            _dtgPromoTrigger.Columns.Add(new DataGridCheckBoxColumnCustom("Confirmed", NerpLabels._Labels.Labels.Confirmed, new DataGridLength(1, DataGridLengthUnitType.Star), true, false, _dtgPromoTrigger));
            _dtgPromoTrigger.Columns.Add(new DataGridCheckBoxColumnCustom("Active", NerpLabels._Labels.Labels.Active, new DataGridLength(1, DataGridLengthUnitType.Star), true, false, _dtgPromoTrigger));
            _dtgPromoTrigger.Columns.Add(new DataGridCheckBoxColumnCustom("Expired", NerpLabels._Labels.Labels.Expired, new DataGridLength(1, DataGridLengthUnitType.Star), true, false, _dtgPromoTrigger));
            var btnZoomSellPromoTrigger = new DataGridColumnButtonCustom(_Labels.Labels.Zoom_Img, new DataGridLength(50, DataGridLengthUnitType.Pixel), ButtonDictionary.LAYOUT_IMAGE_LITTLE_NOTEXT_NOBORDER, false, null);
            _dtgPromoTrigger.Columns.Add(btnZoomSellPromoTrigger);
            btnZoomSellPromoTrigger.OnClick += (object sender, RoutedEventArgs e) =>
            {
                goToSellPromo(PromoType.DISCOUNT, _dtgPromoTrigger.SelectedItem as SellPromoChild);
            };
            _dtgPromoTrigger.ItemsSource = _currModel.SellPromoTriggerModel.ToList();
            _dtgPromoTrigger.IsReadOnly = true;
            #endregion


            #region    SELLPROMOLASTCALL
            // Last-call promotions add a Pieces column formatted as an integer.
            _tabPromoLastCall = CiD.AddTabItem(_tab, NerpLabels._Labels.Labels.LastCall, TabItemDictionary.LATERAL_LEFT);
            _dtgPromoLastCall = CiD.AddDataGrid(_tabPromoLastCall, DataGridDictionary.NORMAL);
            _dtgPromoLastCall.Columns.Add(new DataGridTextColumnCustom("PromoCode", NerpLabels._Labels.Labels.PromoCode, new DataGridLength(3, DataGridLengthUnitType.Star), "", false, BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged));
            _dtgPromoLastCall.Columns.Add(new DataGridTextColumnCustom("FromDatetime", NerpLabels._Labels.Labels.FromDate, new DataGridLength(2, DataGridLengthUnitType.Star), LR_StringFormat.YearMonthDay, false, BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged));
            _dtgPromoLastCall.Columns.Add(new DataGridTextColumnCustom("ToDatetime", NerpLabels._Labels.Labels.FromDate, new DataGridLength(2, DataGridLengthUnitType.Star), LR_StringFormat.YearMonthDay, false, BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged));
            _dtgPromoLastCall.Columns.Add(new DataGridTextColumnCustom("PriceDiscount", NerpLabels._Labels.Labels.PriceDiscount, new DataGridLength(3, DataGridLengthUnitType.Star), LR_StringFormat.CurrencyDateGridColumn, true, BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged));
            _dtgPromoLastCall.Columns.Add(new DataGridTextColumnCustom("Pieces", NerpLabels._Labels.Labels.Pieces, new DataGridLength(3, DataGridLengthUnitType.Star), LR_StringFormat.NumericInt, true, BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged));
            _dtgPromoLastCall.Columns.Add(new DataGridCheckBoxColumnCustom("OnlyFidelity", NerpLabels._Labels.Labels.OnlyFidelity, new DataGridLength(1, DataGridLengthUnitType.Star), true, false, _dtgPromoDiscount));
            _dtgPromoLastCall.Columns.Add(new DataGridCheckBoxColumnCustom("Confirmed", NerpLabels._Labels.Labels.Confirmed, new DataGridLength(1, DataGridLengthUnitType.Star), true, false, _dtgPromoDiscount));
            _dtgPromoLastCall.Columns.Add(new DataGridCheckBoxColumnCustom("Active", NerpLabels._Labels.Labels.Active, new DataGridLength(1, DataGridLengthUnitType.Star), true, false, _dtgPromoDiscount));
            _dtgPromoLastCall.Columns.Add(new DataGridCheckBoxColumnCustom("Expired", NerpLabels._Labels.Labels.Expired, new DataGridLength(1, DataGridLengthUnitType.Star), true, false, _dtgPromoDiscount));
            var btnZoomPromoLastCall = new DataGridColumnButtonCustom(_Labels.Labels.Zoom_Img, new DataGridLength(50, DataGridLengthUnitType.Pixel), ButtonDictionary.LAYOUT_IMAGE_LITTLE_NOTEXT_NOBORDER, false, null);
            _dtgPromoLastCall.Columns.Add(btnZoomPromoLastCall);
            btnZoomPromoLastCall.OnClick += (object sender, RoutedEventArgs e) =>
            {
                goToSellPromo(PromoType.DISCOUNT, _dtgPromoLastCall.SelectedItem as SellPromoChild);
            };
            _dtgPromoLastCall.ItemsSource = _currModel.SellPromoLastCallModel.ToList();
            _dtgPromoLastCall.IsReadOnly = true;
            #endregion


            #region    MRP
            // MRP tab: a flag and the two bounds SMax and SMin. These are copied from the model
            // only when IsEdit is true; otherwise the controls keep the state they were created
            // with.
            _tabMRP = CiD.AddTabItem(_tab, NerpLabels._Labels.Labels.MRP, TabItemDictionary.LATERAL_LEFT);
            var panel1 = CiD.AddWrapPanel(_tabMRP);
            _chkMRP = CiD.AddCheckBox(panel1, NerpLabels._Labels.Labels.MRP);
            _dblSMax = CiD.AddDoubleUpDown(panel1, NerpLabels._Labels.Labels.SMax);
            _dblSMin = CiD.AddDoubleUpDown(panel1, NerpLabels._Labels.Labels.SMin);
            if (IsEdit)
            {
                _chkMRP.IsChecked = _currModel.MRP;
                _dblSMax.Value = _currModel.SMax;
                _dblSMin.Value = _currModel.SMin;
            }
            #endregion


            #region    ADDINFO
            // Additional information: blocked and transmitted flags, dimensions, gender, ten
            // ingredient boxes, descriptive texts and two integer values. As with MRP, values are
            // copied from the model only when IsEdit is true.
            _tabAddInfo = CiD.AddTabItem(_tab, NerpLabels._Labels.Labels.AddInfo, TabItemDictionary.LATERAL_LEFT);
            var panel2 = CiD.AddWrapPanel(_tabAddInfo);
            _chkBlocked = CiD.AddCheckBox(panel2, NerpLabels._Labels.Labels.Blocked);
            _chkTrasmitted = CiD.AddCheckBox(panel2, NerpLabels._Labels.Labels.Trasmitted);
            _dblVolume = CiD.AddDoubleUpDown(panel2, NerpLabels._Labels.Labels.Volume);
            _dblWeight = CiD.AddDoubleUpDown(panel2, NerpLabels._Labels.Labels.Weight);
            _dblHeight = CiD.AddDoubleUpDown(panel2, NerpLabels._Labels.Labels.Height);
            _dblLength = CiD.AddDoubleUpDown(panel2, NerpLabels._Labels.Labels.Length);
            _dblThickness = CiD.AddDoubleUpDown(panel2, NerpLabels._Labels.Labels.Thickness);
            _cmbGender = CiD.AddComboBox(panel2, NerpLabels._Labels.Labels.Gender);
            CiD.AddSourceEnum(_cmbGender, typeof(Genders));
            _txtIngredients1 = CiD.AddTextBox(panel2, NerpLabels._Labels.Labels.Ingredients1, TextBoxDictionary.TEXT_BOX_LARGE_HEIGHT);
            _txtIngredients2 = CiD.AddTextBox(panel2, NerpLabels._Labels.Labels.Ingredients2, TextBoxDictionary.TEXT_BOX_LARGE_HEIGHT);
            _txtIngredients3 = CiD.AddTextBox(panel2, NerpLabels._Labels.Labels.Ingredients3, TextBoxDictionary.TEXT_BOX_LARGE_HEIGHT);
            _txtIngredients4 = CiD.AddTextBox(panel2, NerpLabels._Labels.Labels.Ingredients4, TextBoxDictionary.TEXT_BOX_LARGE_HEIGHT);
            _txtIngredients5 = CiD.AddTextBox(panel2, NerpLabels._Labels.Labels.Ingredients5, TextBoxDictionary.TEXT_BOX_LARGE_HEIGHT);
            _txtIngredients6 = CiD.AddTextBox(panel2, NerpLabels._Labels.Labels.Ingredients6, TextBoxDictionary.TEXT_BOX_LARGE_HEIGHT);
            _txtIngredients7 = CiD.AddTextBox(panel2, NerpLabels._Labels.Labels.Ingredients7, TextBoxDictionary.TEXT_BOX_LARGE_HEIGHT);
            _txtIngredients8 = CiD.AddTextBox(panel2, NerpLabels._Labels.Labels.Ingredients8, TextBoxDictionary.TEXT_BOX_LARGE_HEIGHT);
            _txtIngredients9 = CiD.AddTextBox(panel2, NerpLabels._Labels.Labels.Ingredients9, TextBoxDictionary.TEXT_BOX_LARGE_HEIGHT);
            _txtIngredients10 = CiD.AddTextBox(panel2, NerpLabels._Labels.Labels.Ingredients10, TextBoxDictionary.TEXT_BOX_LARGE_HEIGHT);
            _txtCategoryItem = CiD.AddTextBox(panel2, NerpLabels._Labels.Labels.CategoryItem);
            _txtCaliberItem = CiD.AddTextBox(panel2, NerpLabels._Labels.Labels.CaliberItem);
            _txtOriginItem = CiD.AddTextBox(panel2, NerpLabels._Labels.Labels.OriginItem);
            // The ExpirationDays and BalanceList spinners reject negative values through Minimum
            // 0.
            _intExpirationDays = CiD.AddIntegerUpDownBase(panel2, NerpLabels._Labels.Labels.ExpirationDays);
            _intExpirationDays.Minimum = 0;
            _intBalanceList = CiD.AddIntegerUpDownBase(panel2, NerpLabels._Labels.Labels.BalanceList);
            _intBalanceList.Minimum = 0;
            if (IsEdit)
            {
                _chkBlocked.IsChecked = _currModel.BlockedUpdate;
                _chkTrasmitted.IsChecked = _currModel.Trasmitted;
                _dblVolume.Value = _currModel.Volume;
                _dblWeight.Value = _currModel.Weight;
                _dblHeight.Value = _currModel.Height;
                _dblLength.Value = _currModel.Length;
                _dblThickness.Value = _currModel.Thickness;
                _cmbGender.SelectedValue = _currModel.Gender.ToInt();
                _txtIngredients1.Text = _currModel.Ingredients1;
                _txtIngredients2.Text = _currModel.Ingredients2;
                _txtIngredients3.Text = _currModel.Ingredients3;
                _txtIngredients4.Text = _currModel.Ingredients4;
                _txtIngredients5.Text = _currModel.Ingredients5;
                _txtIngredients6.Text = _currModel.Ingredients6;
                _txtIngredients7.Text = _currModel.Ingredients7;
                _txtIngredients8.Text = _currModel.Ingredients8;
                _txtIngredients9.Text = _currModel.Ingredients9;
                _txtIngredients10.Text = _currModel.Ingredients10;
                _txtCategoryItem.Text = _currModel.CategoryItem;
                _txtCaliberItem.Text = _currModel.CaliberItem;
                _txtOriginItem.Text = _currModel.OriginItem;
                _intExpirationDays.Value = _currModel.ExpirationDays;
                _intBalanceList.Value = _currModel.BalanceList;
            }
            #endregion
            #region    PLU
            // PLU tab: each row picks a balance from _balances, a PLU type through an enum
            // converter, the PLU number, a family and a variable-price flag. Add-PLU and delete
            // columns follow.
            _tabPlu = CiD.AddTabItem(_tab, NerpLabels._Labels.Labels.Plu, TabItemDictionary.LATERAL_LEFT);
            _dtgPlu = CiD.AddDataGrid(_tabPlu, DataGridDictionary.NORMAL);
            _dtgPlu.Columns.Add(new DataGridComboBoxColumnCustom("BalanceID", NerpLabels._Labels.Labels.Balance, _balances, "Balance", "ID", new DataGridLength(1, DataGridLengthUnitType.Star), false, mode: System.Windows.Data.BindingMode.TwoWay));
            _dtgPlu.Columns.Add(new DataGridComboBoxColumnCustom("PluType", NerpLabels._Labels.Labels.PluType, CiD.GetSourceEnum(typeof(PluType)), "Display", "Value", new DataGridLength(1, DataGridLengthUnitType.Star), false, new BindConvKeyValueCmb(typeof(PluType)), mode: System.Windows.Data.BindingMode.TwoWay));
            _dtgPlu.Columns.Add(new DataGridTextColumnCustom("PLU", NerpLabels._Labels.Labels.Plu, new DataGridLength(1, DataGridLengthUnitType.Star), "", false, BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged));
            _dtgPlu.Columns.Add(new DataGridTextColumnCustom("Family", NerpLabels._Labels.Labels.Family, new DataGridLength(1, DataGridLengthUnitType.Star), "", false, BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged));
            _dtgPlu.Columns.Add(new DataGridCheckBoxColumnCustom("VariablePrice", NerpLabels._Labels.Labels.VariablePrice, new DataGridLength(1, DataGridLengthUnitType.Star), false, false, _dtgPlu));
            DataGridColumnButtonCustom btnAddPLU = new DataGridColumnButtonCustom(_Labels.Labels.AddImg_Img, new DataGridLength(50, DataGridLengthUnitType.Pixel), ButtonDictionary.LAYOUT_IMAGE_LITTLE_NOTEXT_NOBORDER, false, null);
            _dtgPlu.Columns.Add(btnAddPLU);
            // Fills in the next free PLU for the selected row. It acts only when the row is a
            // PluModel with a balance chosen (BalanceID above 0) and no PLU yet (PLU 0). If
            // GetNextBalancePlu returns null, PLU is set to 0, leaving the row as it was. For
            // example, a row on balance 3 with PLU 0 gets the NextFreePlu reported for balance 3,
            // while a row that already has a PLU is never renumbered.
            btnAddPLU.OnClick += (object sender, RoutedEventArgs e) =>
            {
                if (_dtgPlu.SelectedItem != null)
                {
                    var x = _dtgPlu.SelectedItem as PluModel;
                    if (x != null && x.BalanceID > 0 && x.PLU == 0)
                    {
                        x.PLU = (_service.GetNextBalancePlu(x.BalanceID)?.NextFreePlu ?? 0);
                        x.DataChanged();
                    }
                }
            };

            DataGridColumnButtonCustom btnDeletePLU = new DataGridColumnButtonCustom(_Labels.Labels.Delete_Img, new DataGridLength(50, DataGridLengthUnitType.Pixel), ButtonDictionary.LAYOUT_IMAGE_LITTLE_NOTEXT_NOBORDER, false, null);
            _dtgPlu.Columns.Add(btnDeletePLU);
            btnDeletePLU.OnClick += (object sender, RoutedEventArgs e) =>
            {
                if (_dtgPlu.SelectedItem != null && _dtgPlu.SelectedItem != CollectionView.NewItemPlaceholder)
                    _dtgPlu.ItemsSource = ((IEnumerable)_dtgPlu.ItemsSource).Cast<PluModel>().Where(t => t != _dtgPlu.SelectedItem).ToList();
            };
            // PLU rows are edited in a ToList copy of _currModel.PluModels.
            _dtgPlu.ItemsSource = _currModel.PluModels.ToList();
            // New PLU rows default to the WEIGHT type with VariablePrice off.
            _dtgPlu.InitializingNewItem += (object sender, InitializingNewItemEventArgs e) =>
            {
                var newPluItem = e.NewItem as PluModel;
                if (newPluItem != null)
                {
                    newPluItem.PluType = PluType.WEIGHT;
                    newPluItem.VariablePrice = false;
                }
            };
            // Records the (BalanceID, PLU) pairs that belong to this item as saved, meaning rows
            // whose ItemID equals the model ID. For a new item with ID 0 or less the condition
            // fails for every row, so the set is empty. Repeated pairs collapse into one entry.
            _pluDellArticolo = _currModel.PluModels
                .Where(w => _currModel.ID > 0 && w.ItemID == _currModel.ID)
                .Select(s => (s.BalanceID, s.PLU))
                .ToHashSet();
            // _pluConfermati starts empty on every Drawing call. _pluAccettati maps each PluModel
            // to the (BalanceID, PLU) pair it had when loaded, and ToDictionary throws if the same
            // key appears twice. All three are set before dtgPlu_RowEditEnding is attached on the
            // next line.
            _pluConfermati = [];
            _pluAccettati = _currModel.PluModels.ToDictionary(k => k, v => (v.BalanceID, v.PLU));
            _dtgPlu.RowEditEnding += dtgPlu_RowEditEnding;
            #endregion


            #region    BUY PROMO
            // Purchase promotions are listed read-only with supplier and discount. Their zoom
            // button calls goToSellPromo with PromoType.BUY.
            _tabBuyPromo = CiD.AddTabItem(_tab, NerpLabels._Labels.Labels.BuyPromo, TabItemDictionary.LATERAL_LEFT);
            _dtgBuyPromo = CiD.AddDataGrid(_tabBuyPromo, DataGridDictionary.NORMAL);
            _dtgBuyPromo.Columns.Add(new DataGridTextColumnCustom("PromoCode", NerpLabels._Labels.Labels.PromoCode, new DataGridLength(3, DataGridLengthUnitType.Star), "", false, BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged));
            _dtgBuyPromo.Columns.Add(new DataGridTextColumnCustom("Supplier", NerpLabels._Labels.Labels.Supplier, new DataGridLength(3, DataGridLengthUnitType.Star), "", false, BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged));
            _dtgBuyPromo.Columns.Add(new DataGridTextColumnCustom("FromDatetime", NerpLabels._Labels.Labels.FromDate, new DataGridLength(3, DataGridLengthUnitType.Star), "", false, BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged));
            _dtgBuyPromo.Columns.Add(new DataGridTextColumnCustom("ToDatetime", NerpLabels._Labels.Labels.FromDate, new DataGridLength(3, DataGridLengthUnitType.Star), "", false, BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged));
            _dtgBuyPromo.Columns.Add(new DataGridTextColumnCustom("PriceDiscount", NerpLabels._Labels.Labels.PriceDiscount, new DataGridLength(3, DataGridLengthUnitType.Star), LR_StringFormat.CurrencyDateGridColumn, true, BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged));
            _dtgBuyPromo.Columns.Add(new DataGridCheckBoxColumnCustom("Confirmed", NerpLabels._Labels.Labels.Confirmed, new DataGridLength(1, DataGridLengthUnitType.Star), true, false, _dtgBuyPromo));
            _dtgBuyPromo.Columns.Add(new DataGridCheckBoxColumnCustom("Active", NerpLabels._Labels.Labels.Active, new DataGridLength(1, DataGridLengthUnitType.Star), true, false, _dtgBuyPromo));
            _dtgBuyPromo.Columns.Add(new DataGridCheckBoxColumnCustom("Expired", NerpLabels._Labels.Labels.Expired, new DataGridLength(1, DataGridLengthUnitType.Star), true, false, _dtgBuyPromo));
            var btnZoomBuyPromo = new DataGridColumnButtonCustom(_Labels.Labels.Zoom_Img, new DataGridLength(50, DataGridLengthUnitType.Pixel), ButtonDictionary.LAYOUT_IMAGE_LITTLE_NOTEXT_NOBORDER, false, null);
            _dtgBuyPromo.Columns.Add(btnZoomBuyPromo);
            btnZoomBuyPromo.OnClick += (object sender, RoutedEventArgs e) =>
            {
                goToSellPromo(PromoType.BUY, _dtgBuyPromo.SelectedItem as SellPromoChild);
            };
            _dtgBuyPromo.ItemsSource = _currModel.BuyPromoModels.ToList();
            _dtgBuyPromo.IsReadOnly = true;

            #endregion


            #region    BILL OF MATERIAL
            // Bill of materials: each row has a material type, a material item code, its
            // description and a quantity, plus a delete column.
            _tabBillOfMaterials = CiD.AddTabItem(_tab, NerpLabels._Labels.Labels.BillOfMaterials, TabItemDictionary.LATERAL_LEFT);
            _dtgBillOfMaterials = CiD.AddDataGrid(_tabBillOfMaterials, DataGridDictionary.NORMAL);

            DataGridComboBoxColumnCustom cmbBoxItemMatType = new DataGridComboBoxColumnCustom("MaterialType", _Labels.Labels.MaterialType, CiD.GetSourceEnum(typeof(MaterialType)), "Display", "Value", new DataGridLength(1, DataGridLengthUnitType.Star), false, new BindConvKeyValueCmb(typeof(MaterialType)), mode: System.Windows.Data.BindingMode.TwoWay);
            // Changing a row's material type raises onSelectValueChanged through the custom
            // column's event. Leaving an item-code cell raises colItemMatCode_OnLostFocus on the
            // next column.
            cmbBoxItemMatType.OnSelectValueChanged += new DataGridComboBoxColumnCustom.OnSelectValueChangedEvent(onSelectValueChanged);
            _dtgBillOfMaterials.Columns.Add(cmbBoxItemMatType);

            DataGridTextColumnCustom txtItemMatCode = new DataGridTextColumnCustom("ItemMaterialCode", NerpLabels._Labels.Labels.ItemCode, new DataGridLength(1, DataGridLengthUnitType.Star), "", false, BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged);
            txtItemMatCode.OnLostFocus += new DataGridTextColumnCustom.OnLostFocusEvent(colItemMatCode_OnLostFocus);
            _dtgBillOfMaterials.Columns.Add(txtItemMatCode);
            _dtgBillOfMaterials.Columns.Add(new DataGridTextColumnCustom("ItemMaterialDescription", NerpLabels._Labels.Labels.Description, new DataGridLength(1, DataGridLengthUnitType.Star), "", true, BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged));
            _dtgBillOfMaterials.Columns.Add(new DataGridTextColumnCustom("Quantity", NerpLabels._Labels.Labels.Value, new DataGridLength(1, DataGridLengthUnitType.Star), LR_StringFormat.Numeric2Digit, false, BindingMode.TwoWay, UpdateSourceTrigger.PropertyChanged));
            DataGridColumnButtonCustom btnDeleteBillOfMaterial = new DataGridColumnButtonCustom(_Labels.Labels.Delete_Img, new DataGridLength(50, DataGridLengthUnitType.Pixel), ButtonDictionary.LAYOUT_IMAGE_LITTLE_NOTEXT_NOBORDER, false, null);
            _dtgBillOfMaterials.Columns.Add(btnDeleteBillOfMaterial);

            btnDeleteBillOfMaterial.OnClick += (object sender, RoutedEventArgs e) =>
            {
                if (_dtgBillOfMaterials.SelectedItem != null && _dtgBillOfMaterials.SelectedItem != CollectionView.NewItemPlaceholder)
                    _dtgBillOfMaterials.ItemsSource = ((IEnumerable)_dtgBillOfMaterials.ItemsSource).Cast<BillOfMaterialModel>().Where(t => t != _dtgBillOfMaterials.SelectedItem).ToList();
            };

            // The grid edits a ToList copy of _currModel.BillOfMaterials. Key presses go to
            // dtgBillOfMaterials_KeyDown, and finished row edits go to
            // dtgBillOfMaterials_RowEditEnding.
            _dtgBillOfMaterials.ItemsSource = _currModel.BillOfMaterials.ToList();

            _dtgBillOfMaterials.KeyDown += dtgBillOfMaterials_KeyDown;
            _dtgBillOfMaterials.RowEditEnding += dtgBillOfMaterials_RowEditEnding;
            #endregion

            //Restaurant
            if (GlobalProperty.Instance().Token.License.HasRestaurant())
            {
                _tabIngredients = CiD.AddTabItem(_tab, NerpLabels._Labels.Labels.RestaurantIngredients, TabItemDictionary.LATERAL_LEFT);
                drawIngredientsTab(_tabIngredients);
            }

            // Only on a LABELSLAVE server is every server slave fetched with All set. The list is
            // passed with the current model to DrawingTabServerMap, the last step of the method.
            if (Common.GlobalProperties.GlobalProperty.Instance().Token.ServerType == Common.Enum.ServerType.LABELSLAVE)
            {
                var slaves = _service.GetServerSlaves(new ServerSlaveFilter() { All = true });
                DrawingTabServerMap(slaves, _currModel);
            }
        }
    }
}
