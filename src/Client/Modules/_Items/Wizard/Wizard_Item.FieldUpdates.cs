/*
 * Handles the item wizard's field-level reactions: picking a main item, mirroring the description
 * into the short description, drawing a new item code from a chosen numeration series, editing
 * per-format prices, and showing or hiding tabs and fields by item type and sell type. Format
 * prices pass through shared state. drawFormatFields must run first to create the group combo and
 * the price panel. loadFormatPrices seeds _formatPriceDraft from the model. renderFormatPrices
 * rebuilds the rows in _formatPriceFields. saveFormatPrices writes the filled rows back.
 * updateItemType refreshes the conditional tabs first and the menu-only fields last.
 */
using Client.Modules._ItemsCategories;
using Common.Enum;
using Common.Helper;
using Common.Helper.Extention;
using Common.Model;
using Common.StringFormat;
using CynerenLabels._Labels;
using VisualApplicationFramework;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Client.Modules._Items.Wizard
{
    public partial class Wizard_Item : AncestralStepWizard
    {
        /*FUNCTIONS / METHODS*/
        #region FUNCTIONS / METHODS
        private void setMainItem(ItemModel item)
        {

            // The item is accepted only when it is non-null and differs from the current one in
            // both code and ID. Otherwise both text boxes are cleared, but _currModel.MainItem
            // keeps its previous value.
            if (item != null && item.ItemCode != _currModel.ItemCode && ((Models)item).ID != ((Models)_currModel).ID)
            {
                _currModel.MainItem = item;
                _txtMainItem.Text = item.ItemCode;
                _txtMainItemDesc.Text = item.Description;
            }
            else
            {
                _txtMainItem.Text = null;
                _txtMainItemDesc.Text = null;
            }
        }
        private void onDescription_TextChanged(object sender, TextChangedEventArgs e)
        {
            // An empty description clears the short text. An empty short text is contained in any
            // string, so the next check then copies the description.
            if(_txtDescription.Text.IsNullOrEmpties())
            {
                _txtShortDescription.Text = "";
            }
            // Mirroring continues only while the description contains the short text and has at
            // most 20 characters. For example, short "Pas" and description "Pasta" give short
            // "Pasta". Once a 21st character is typed, or the short text is edited to something
            // not in the description, copying stops.
            if (_txtDescription.Text.Contains(_txtShortDescription.Text) && _txtDescription.Text.Length <= 20)
            {
                _txtShortDescription.Text = _txtDescription.Text;
            }
        }
        private void onGetNewItemCodeClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // A failed prefix lookup shows the error popup, and no selection dialog is opened.
                var _numerationsResult = _service.GetItemPrefix(new Common.Model.Filter.NumerationsFilter(Common.Enum.NumerationType.No, "", ""));
                if (_numerationsResult.Result)
                {
                    var _popup = new PopUp(TypePopUp.General, Labels.ChooseNumeration, null, TextBlockDictionary.First, LabelDictionary.None, WindowsDictionary.Normal);
                    var _cmbNumerations = _popup.ControlWrapPanel.AddStackPanel(StackPanelDictionary.DashBordLeftItem).AddComboBox(Labels.Numerations);
                    // The combo stores the series ID as its value and shows its PrefixSuffix text.
                    _cmbNumerations.AddSource(_numerationsResult.NumerationsModels, "ID", "PrefixSuffix");

                    _popup.ShowEx();
                    // A code is taken only when the popup was confirmed with a series selected;
                    // otherwise no number is used from the series.
                    if (_popup.DialogResult == true && _cmbNumerations.SelectedValue != null && _cmbNumerations.SelectedItem != null)
                    {
                        // The selected NumerationsModel is passed as a whole. On success, the code
                        // text comes from the numeration model that the service returns, not from
                        // the selected one.
                        var _newItemCodeResult = _service.TakeNewItemCode(_cmbNumerations.SelectedItem as NumerationsModel);
                        if (_newItemCodeResult.Result)
                        {
                            _txtItemCode.Text = _newItemCodeResult.NumerationsModel.GetNumerationCode();
                        }
                        else
                        {
                            new PopUp(TypePopUp.Error, Labels.GetInfoError, null, TextBlockDictionary.First, LabelDictionary.None, WindowsDictionary.Normal).ShowEx();
                        }
                    }
                }
                else
                {
                    new PopUp(TypePopUp.Error, Labels.GetInfoError, null, TextBlockDictionary.First, LabelDictionary.None, WindowsDictionary.Normal).ShowEx();
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged, so the user sees no popup and the code field is left
                // unchanged.
                Logger.Error(ex);
            }

        }
        /// <summary>
        /// Adds the format-group combo (inheriting from the menu category is the default)
        /// and the panel that holds the price rows.
        /// </summary>
        private void drawFormatFields(WrapPanel wrapPanel)
        {
            // A null service result becomes an empty array, so the later Where filters in
            // renderFormatPrices never see null.
            _allFormats = _service.GetRestaurantFormats(new Common.Model.Filter.RestaurantFormatsFilter(null, false, true)) ?? Array.Empty<RestaurantFormatModel>();
            _cmbUseFormats = wrapPanel.AddComboBox(Labels.RestaurantFormatUse, LabelDictionary.Wide, ComboboxDictionary.Wide);
            _cmbUseFormats.AddSource(FormatGroupOption.Options(Labels.FormatsInheritFromMenuCategory, _allFormats), "Code", "Text");
            // Starts on the inherit-from-menu-category option, whose code is produced for a null
            // group. Every later selection change rebuilds the price rows.
            _cmbUseFormats.SelectedValue = FormatGroupOption.CodeOf(null);
            _cmbUseFormats.SelectionChanged += (s, e) => renderFormatPrices();
            _panelFormatPrices = wrapPanel.AddWrapPanel(WrapPanelDictionary.FormatPrices);
        }
        private void loadFormatPrices()
        {
            // Both collections are cleared first, so drafts and rows from a previously loaded item
            // cannot carry over. If a FormatId appears twice, the last row wins.
            _formatPriceDraft.Clear();
            _formatPriceFields.Clear();
            foreach (var _row in _currModel.FormatPrices ?? Array.Empty<RestaurantItemFormatPriceModel>())
            {
                _formatPriceDraft[_row.FormatId] = _row.Price;
            }
            renderFormatPrices();
        }
        private void renderFormatPrices()
        {
            // Called before drawFormatFields has created the panel, this does nothing.
            if (_panelFormatPrices == null)
            {
                return;
            }
            // Typed values are copied into the draft before the rows are discarded. Switching to
            // another group and back therefore restores them. A cleared field stores null and
            // overrides the loaded price.
            foreach (var (_format, _field) in _formatPriceFields)
            {
                _formatPriceDraft[_format.ID] = _field.Value;
            }
            _formatPriceFields.Clear();
            _panelFormatPrices.Children.Clear();
            // The inherit option yields no group value, so the model's own _FormatGroupId is used.
            // A missing or non-positive group shows no rows.
            var _groupId = FormatGroupOption.ValueOf(_cmbUseFormats.SelectedValue) ?? _currModel._FormatGroupId;

            if (!_groupId.HasValue || _groupId.Value <= 0)
            {
                return;
            }
            double _default = _currModel.DefaultPrice ?? 0;
            // Only non-default formats of the chosen group get a price row.
            foreach (var _format in _allFormats.Where(f => f.GroupId == _groupId.Value && !f.IsDefault))
            {
                var _field = _panelFormatPrices.AddDoubleUpDown(Labels.RestaurantFormatPrices + ": " + _format.Format, DoubleUpDownDictionary.Normal, LabelDictionary.Wide);
                _field.Minimum = 0;
                _field.Increment = 0.1;
                _field.FormatString = "C2";
                // Formats without a draft start empty, which leaves the watermark visible.
                _field.Value = _formatPriceDraft.TryGetValue(_format.ID, out var _draft) ? _draft : (double?)null;
                // The hint shows the price that RestaurantFormatPricing.RuleOf derives from the
                // item's default price (0 when unset) and the format, formatted as currency.
                _field.Watermark = string.Format(Labels.RestaurantFormatPriceHint, string.Format(LR_StringFormat.Currency, RestaurantFormatPricing.RuleOf(_default, _format)));
                _formatPriceFields.Add((_format, _field));
            }
        }
        private void saveFormatPrices()
        {
            // Without the combo the format section was never drawn, so the model's FormatPrices is
            // left untouched.
            if (_cmbUseFormats == null)
            {
                return;
            }
            // Only rows with a value are kept, rounded to two decimals (3.456 becomes 3.46).
            // Drafts for groups not currently shown are not saved.
            _currModel.FormatPrices = _formatPriceFields
                .Where(f => f.Field.Value.HasValue)
                .Select(f => new RestaurantItemFormatPriceModel { FormatId = f.Format.ID, Price = Math.Round(f.Field.Value.Value, 2) })
                .ToArray();
        }
        private void updateConditionalTabs()
        {
            // Returns early until these tabs exist.
            if (_tabBillOfMaterials == null || _tabPlu == null || _tabSuppRef == null)
            {
                return;
            }
            // A value that is not an int, or does not map to the enum, gives null, so the flag is
            // false.
            bool _isMaterial = _cmbItemType.SelectedValue.ToIntOrNull().ToEnumOrNull<ItemsType>() == ItemsType.Material;
            bool _isPlu = _cmbSellType.SelectedValue.ToIntOrNull().ToEnumOrNull<StandardHelper.Enum.SellType>() == StandardHelper.Enum.SellType.PLU;
            bool _isDinningItem = _cmbItemType.SelectedValue.ToIntOrNull().ToEnumOrNull<ItemsType>() == ItemsType.DinningItem;

            _tabBillOfMaterials.Visibility = _isMaterial ? Visibility.Visible : Visibility.Collapsed;
            _tabPlu.Visibility = _isPlu ? Visibility.Visible : Visibility.Collapsed;
            // A dining item hides these tabs and is the only type that shows the ingredients tab.
            var _menuOnly = _isDinningItem ? Visibility.Collapsed : Visibility.Visible;
            _tabPromoLastCall.Visibility = _menuOnly;
            _tabLotsAndExp.Visibility = _menuOnly;
            _tabSuppRef.Visibility = _menuOnly;
            _tabBuyPromo.Visibility = _menuOnly;
            _tabMRP.Visibility = _menuOnly;
            if (_tabIngredients != null)
            {
                _tabIngredients.Visibility = _isDinningItem
                    ? Visibility.Visible
                    : Visibility.Collapsed;
            }

            // If the selected tab has just been hidden, selection moves to the first visible tab,
            // or to null when none is visible.
            if (_tab?.SelectedItem is TabItem _selected && _selected.Visibility != Visibility.Visible)
            {
                _tab.SelectedItem = _tab.Items.OfType<TabItem>().FirstOrDefault(t => t.Visibility == Visibility.Visible);
            }

        }
        private void updateItemType()
        {
            updateConditionalTabs();
            // An unreadable type falls back to default(ItemsType) and takes the default branch
            // below.
            var _type = _cmbItemType.SelectedValue.ToIntOrNull().ToEnumOrNull<ItemsType>() ?? default(ItemsType);
            // Both variant panels are hidden first and shown again only for MultiVariantItem.
            if (_wrapVariant1 != null)
            {
                _wrapVariant1.Visibility = Visibility.Collapsed;
            }
            if (_wrapVariant2 != null)
            {
                _wrapVariant2.Visibility = Visibility.Collapsed;
            }
            // VariantItem enables cost enhancement. MultiVariantItem leaves it as it was. Every
            // other type, dining item included, resets it to 0 and disables it.
            switch (_type)
            {
                case ItemsType.VariantItem:
                    _cmbCostEnhancement.IsEnabled = true;
                    break;
                case ItemsType.Product:
                case ItemsType.Storable:
                case ItemsType.Material:
                default:
                    _cmbCostEnhancement.SelectedValue = 0;
                    _cmbCostEnhancement.IsEnabled = false;
                    break;
                case ItemsType.MultiVariantItem:
                    if (_wrapVariant1 != null)
                    {
                        _wrapVariant1.Visibility = Visibility.Visible;
                    }
                    if (_wrapVariant2 != null)
                    {
                        _wrapVariant2.Visibility = Visibility.Visible;
                    }
                    break;
            }

            bool _isMenuOnly = _type == ItemsType.DinningItem;
            if (_isMenuOnly)
            {
                // A dining item forces the three pack quantities to 1 and clears the brand and
                // main item, so no stale values stay in the hidden fields.
                _intPxC.Value = 1;
                _intCxS.Value = 1;
                _intSxP.Value = 1;
                _cmbBrands.Text = null;
                _txtMainItem.Text = null;
                _txtMainItemDesc.Text = null;
            }
            ((_intPxC.Parent) as Panel).Visibility = _isMenuOnly ? Visibility.Collapsed : Visibility.Visible;
            ((_intCxS.Parent) as Panel).Visibility = _isMenuOnly ? Visibility.Collapsed : Visibility.Visible;
            ((_intSxP.Parent) as Panel).Visibility = _isMenuOnly ? Visibility.Collapsed : Visibility.Visible;
            ((_cmbBrands.Parent) as Panel).Visibility = _isMenuOnly ? Visibility.Collapsed : Visibility.Visible;
            ((_txtMainItem.Parent as Panel).Parent as Panel).Visibility = _isMenuOnly ? Visibility.Collapsed : Visibility.Visible;
            (_txtMainItemDesc.Parent as Panel).Visibility = _isMenuOnly ? Visibility.Collapsed : Visibility.Visible;
            // Called last, after the item type has set the tab and field visibility.
            updateMenuOnlyFields();
        }
        private void updateMenuOnlyFields()
        {
            if (_intSelfOrderMaxPerCover == null || _cmbMenuCategory == null)
            {
                return;
            }
            // Max per cover is shown for a dining item, or for any item that has a menu category
            // selected.
            bool _isMenu = _cmbItemType.SelectedValue.ToIntOrNull().ToEnumOrNull<ItemsType>() == ItemsType.DinningItem
                || _cmbMenuCategory.SelectedValue != null;
            ((_intSelfOrderMaxPerCover.Parent) as Panel).Visibility = _isMenu ? Visibility.Visible : Visibility.Collapsed;

        }
        /// <summary>
        /// Both navigation overrides return null rather than another wizard page.
        /// </summary>
        public override AncestralStepWizard GetNextStepPage()
        {
            return null;
        }
        public override AncestralStepWizard GetPreviousStepPage()
        {
            return null;
        }
        #endregion
    }
}
