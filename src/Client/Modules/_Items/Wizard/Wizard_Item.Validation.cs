/*
 * Checks the item wizard's input, copies it into the shared _currModel and hands the model on only
 * if every check passes. Field checks run in a fixed order, and the first failure shows an error
 * popup and returns false. After that, grid rows are gathered into arrays and checked, variant
 * rules are applied, and the item is sent to _service.CheckItem. Each PLU must then be confirmed,
 * and the restaurant ingredient list is built. ModelResult is set only at the end, and any
 * exception is logged and counted as a failure.
 */
using Client.Modules._Items;
using Client.Modules._ItemsCategories;
using Common;
using Common.Enum;
using Common.GlobalProperties;
using Common.Helper.Extention;
using Common.Model;
using NerpLabels._Labels;
using ReportManager;
using StandardHelper.Enum;
using System;
using System.Linq;
using System.Windows;
using VisualApplicationFramework;

namespace Client.Modules._Items.Wizard
{
    /// <summary>
    /// Logica di interazione per Wizard_Item.xaml
    /// </summary>
    public partial class Wizard_Item : AncestralStepWizard
    {
        /// <summary>
        /// Returns true only when the whole sequence completes. The order of the checks matters
        /// because later lines read values that earlier checks have already proved non-null.
        /// </summary>
        public override bool Validate()
        {
            try
            {
                // Each check stops at its own error label, so one attempt reports at most one
                // problem.
                if (_txtItemCode.Text.IsNullOrEmpties())
                {
                    new PopUp(TypePopUp.Error, Labels.ItemCodeNotValid).ShowEx();
                    return false;
                }

                if (_txtDescription.Text.IsNullOrEmpties())
                {
                    new PopUp(TypePopUp.Error, Labels.DescriptionNotValid).ShowEx();
                    return false;
                }

                if (_txtShortDescription.Text.IsNullOrEmpties())
                {
                    new PopUp(TypePopUp.Error, Labels.ShortDescriptionNotValid).ShowEx();
                    return false;
                }

                if (_cmbVat.SelectedValue == null)
                {
                    new PopUp(TypePopUp.Error, Labels.VatNotValid).ShowEx();
                    return false;
                }

                if (_cmbUm.SelectedValue == null)
                {
                    new PopUp(TypePopUp.Error, Labels.UmNotValid).ShowEx();
                    return false;
                }

                // This check must stay ahead of the copy below, which reads _intPxC.Value.Value
                // without a fallback.
                if (_intPxC.Value == null)
                {
                    new PopUp(TypePopUp.Error, Labels.PxCNotValid).ShowEx();
                    return false;
                }

                if (_cmbItemType.SelectedValue == null)
                {
                    new PopUp(TypePopUp.Error, Labels.ItemTypeNotValid).ShowEx();
                    return false;
                }

                if (_cmbItemState.SelectedValue == null)
                {
                    new PopUp(TypePopUp.Error, Labels.ItemStateNotValid).ShowEx();
                    return false;
                }

                if (_cmbDepartment.SelectedValue == null)
                {
                    new PopUp(TypePopUp.Error, Labels.DepartmentNotValid).ShowEx();
                    return false;
                }

                if (_cmbDepartment.SelectedValue == null)
                {
                    new PopUp(TypePopUp.Error, Labels.DepartmentNotValid).ShowEx();
                    return false;
                }

                // The type is read as a nullable enum, so an unmapped value never matches Menu. A
                // menu category is required only for Menu items.
                var itemType = _cmbItemType.SelectedValue.ToIntOrNull().ToEnumOrNull<ItemsType>();
                if (itemType == ItemsType.Menu && _cmbMenuCategory.SelectedValue == null)
                {
                    new PopUp(TypePopUp.Error, Labels.MenuCategoryNotValid).ShowEx();
                    return false;
                }

                // Copying starts here, so a later failure leaves _currModel partly updated with
                // the values written so far.
                _currModel.ItemCode = _txtItemCode.Text;
                _currModel.Description = _txtDescription.Text;
                _currModel.ShortDescription = _txtShortDescription.Text;
                _currModel.VatId = _cmbVat.SelectedValue.ToInt();
                _currModel.UM = _cmbUm.SelectedValue.ToInt().ToEnum<UMs>();
                _currModel.PxC = _intPxC.Value.Value;
                // CxS and SxP fall back to 1 when empty, while the measurement fields below fall
                // back to 0.
                _currModel.CxS = _intCxS.Value ?? 1;
                _currModel.SxP = _intSxP.Value ?? 1;
                // Brand is stored in upper case, and a null combo text becomes an empty string.
                _currModel.Brand = _cmbBrands.Text?.ToUpper() ?? "";
                _currModel.ItemsType = _cmbItemType.SelectedValue.ToInt().ToEnum<ItemsType>();
                _currModel.ItemsState = _cmbItemState.SelectedValue.ToInt().ToEnum<ItemsState>();
                _currModel.CategoryId = _cmbItemCategory.SelectedValue.ToInt();
                // Restaurant fields are written only under a restaurant license. Each optional
                // control is null-checked, and the model value is left as it was when that control
                // is absent.
                if (GlobalProperty.Instance().Token.License.HasRestaurant())
                {
                    _currModel.MenuCategoryId = _cmbMenuCategory.SelectedValue.ToLongOrNull();
                    if (_intSelfOrderMaxPerCover is not null) _currModel.SelfOrderMaxPerCover = _intSelfOrderMaxPerCover.Value ?? 0;
                    if (_cmbAllowHalf is not null) _currModel.AllowHalf = HalfOption.ValueOf(_cmbAllowHalf.SelectedValue);
                    if (_cmbUseFormats is not null) _currModel.FormatGroupId = FormatGroupOption.ValueOf(_cmbUseFormats.SelectedValue);
                    saveFormatPrices();
                }
                _currModel.BlockedUpdate = _chkBlocked.IsChecked ?? false;
                // Trasmitted is reset to false whenever validation reaches this point, whatever
                // its earlier value was.
                _currModel.Trasmitted = false;
                _currModel.Volume = _dblVolume.Value ?? 0;
                _currModel.Weight = _dblWeight.Value ?? 0;
                _currModel.Height = _dblHeight.Value ?? 0;
                _currModel.Length = _dblLength.Value ?? 0;
                _currModel.Thickness = _dblThickness.Value ?? 0;
                // When no sell type is selected, default(SellType), the enum's zero value, is
                // stored. The variant and PLU rules below compare against this value.
                _currModel.SellType = _cmbSellType.SelectedValue.ToIntOrNull().ToEnumOrNull<SellType>() ?? default(SellType);
                _currModel.MRP = _chkMRP.IsChecked ?? false;
                _currModel.SMax = _dblSMax.Value ?? 0;
                _currModel.SMin = _dblSMin.Value ?? 0;
                _currModel.DepartmentId = _cmbDepartment.SelectedValue.ToIntOrNull();
                _currModel.Promo = _chkPromo.IsChecked ?? false;

                // Only Variant items keep their variant selections. Every other type clears both,
                // so selections left over from an earlier type do not persist.
                if (_currModel.ItemsType == ItemsType.Variant)
                {
                    _currModel.Variant1 = _cmbVariant1.SelectedValue.ToLongOrNull();
                    _currModel.Variant2 = _cmbVariant2.SelectedValue.ToLongOrNull();
                }
                else
                {
                    _currModel.Variant1 = null;
                    _currModel.Variant2 = null;
                }
                _currModel.Ingredients1 = _txtIngredients1.Text;
                _currModel.Ingredients2 = _txtIngredients2.Text;
                _currModel.Ingredients3 = _txtIngredients3.Text;
                _currModel.Ingredients4 = _txtIngredients4.Text;
                _currModel.Ingredients5 = _txtIngredients5.Text;
                _currModel.Ingredients6 = _txtIngredients6.Text;
                _currModel.Ingredients7 = _txtIngredients7.Text;
                _currModel.Ingredients8 = _txtIngredients8.Text;
                _currModel.Ingredients9 = _txtIngredients9.Text;
                _currModel.Ingredients10 = _txtIngredients10.Text;
        _currModel.CategoryItem = _txtCategoryItem.Text;
        _currModel.CaliberItem = _txtCaliberItem.Text;
        _currModel.OriginItem = _txtOriginItem.Text;

        _currModel.ExpirationDays = _intExpirationDays.Value;
                _currModel.CostEnhancement = _cmbCostEnhancement.SelectedValue.ToIntOrNull().ToEnumOrNull<CostEnhancement>() ?? default(CostEnhancement);
                _currModel.CostEnhancementParam = _dblEnhancementCostParam.Value;
                _currModel.CashCategoryOrder = _intCashCatOrder.Value;
                _currModel.CashCategoryId = _cmbCashCategories.SelectedValue.ToLongOrNull();
                _currModel.BalanceList = _intBalanceList.Value ?? 0;
                // An empty gender combo stores null rather than a default enum value.
                if (_cmbGender.SelectedValue != null)
                {
                    _currModel.Gender = _cmbGender.SelectedValue.ToInt().ToEnum<Genders>();
                }
                else
                {
                    _currModel.Gender = null;
                }

                // Each grid is turned into an array on _currModel before its check runs, because
                // the validate methods read from the model rather than from the grids.
                _currModel.Barcodes = _dtgBarcode.ItemsSource.Cast<BarcodeModel>().ToArray();
                if (!validatBarcodes())
                {
                    new PopUp(TypePopUp.Error, Labels.BarcodesNotValid).ShowEx();
                    return false;
                }

                _currModel.SellPromoDiscountModel = _dtgPromoDiscount.ItemsSource.Cast<SellPromoDiscountModel>().ToArray();
                if (!validatePromoDiscount())
                {
                    new PopUp(TypePopUp.Error, Labels.PromoDiscountNotValid).ShowEx();
                    return false;
                }

                _currModel.SellPromoTakeBuyModel = _dtgPromoTakeBuy.ItemsSource.Cast<SellPromoTakeBuyModel>().ToArray();

                if (!validateTakeBuy())
                {
                    new PopUp(TypePopUp.Error, Labels.TakeBuyNotValid).ShowEx();
                    return false;
                }

                _currModel.SellPromoExtraPointModel = _dtgExtraPoint.ItemsSource.Cast<SellPromoExtraPointModel>().ToArray();

                if (!validateExtraPoint())
                {
                    new PopUp(TypePopUp.Error, Labels.ExtraPointNotValid).ShowEx();
                    return false;
                }

                _currModel.SupplierReferences = _dtgSuppRef.ItemsSource.Cast<SupplierReferenceModel>().ToArray();
                if (!validateSupplierReference())
                {
                    PopUp popup = new PopUp(TypePopUp.Error, Labels.SupplierReferenceNotValid);
                    popup.ShowEx();
                    return false;
                }
                // PLU rows are kept only for Weighted items. For any other sell type the array is
                // empty, so validatePlu and the confirmation loop further down have nothing to
                // process.
                _currModel.PluModels = _currModel.SellType == SellType.Weighted ? _dtgPlu.ItemsSource.Cast<PluModel>().ToArray() : new PluModel[] { };

                if (!validatePlu())
                {
                    new PopUp(TypePopUp.Error, Labels.PluNotValid).ShowEx();
                    return false;
                }

                _currModel.PriceTable = _dtgPrice.ItemsSource.Cast<PriceTableModel>().ToArray();

                if (!validatePriceTable())
                {
                    new PopUp(TypePopUp.Error, Labels.PriceNotValid).ShowEx();
                    return false;
                }

                // Bill-of-materials rows are kept only for Kit items. For other types the array is
                // empty, which passes the duplicate check trivially.
                _currModel.BillOfMaterials = _currModel.ItemsType == ItemsType.Kit ? _dtgBillOfMaterials.ItemsSource.Cast<BillOfMaterialModel>().ToArray() : new BillOfMaterialModel[] { };

                if (!validateBillOfMaterials())
                {
                    new PopUp(TypePopUp.Error, Labels.BillOfMaterialsNotValid).ShowEx();
                    return false;
                }

                // For Variant items the sell type must be Normal and Variant1 is required.
                // Variant2 is optional but must differ from Variant1: for example, 5 and 5 is
                // rejected, while 5 and null passes.
                if (_currModel.ItemsType == ItemsType.Variant)
                {
                    if (_currModel.SellType != SellType.Normal)
                    {
                        new PopUp(TypePopUp.Error, Labels.ForItemVariantMandatorySellTypeNormal).ShowEx();
                        return false;
                    }

                    if (_currModel.Variant1 == null)
                    {
                        new PopUp(TypePopUp.Error, Labels.ItemVariant1IsMandatory).ShowEx();
                        return false;
                    }

                    if (_currModel.Variant1 != null && _currModel.Variant2 != null && _currModel.Variant1 == _currModel.Variant2)
                    {
                        new PopUp(TypePopUp.Error, Labels.ItemVariant1IsEqualsOfItemVariant2).ShowEx();
                        return false;
                    }
                }

                // The user and timestamp are set before the server check, so the server receives
                // them.
                _currModel.UpdateBy = GlobalProperty.Instance().User;
                _currModel.UpdateDate = DateTime.Now;

                // The server mapping is applied to the model before it is sent to CheckItem.
                SetServerMap(_currModel);
                var serverMsg = _service.CheckItem(_currModel);

                // A non-zero MsgCode means the server rejected the item. The text shown is looked
                // up from that code and its parameters.
                if (serverMsg.MsgCode != 0)
                {
                    var msgDict = Common.MessageDictionary.MessageDictonaryManager.Instance();
                    new PopUp(TypePopUp.Error, msgDict.GetServerMsg(serverMsg.MsgCode, serverMsg.Parameters)).ShowEx();
                    return false;
                }

                // This runs only after the server accepts the item. One unconfirmed PLU aborts the
                // whole save, and each confirmed one is stored in _pluAccettati, keyed by the
                // PluModel, as its (BalanceID, PLU) pair.
                foreach (var plu in _currModel.PluModels)
                {
                    if (!pluLiberoOConfermato(plu))
                        return false;
                    _pluAccettati[plu] = (plu.BalanceID, plu.PLU);
                }

                // Serializza la distinta con override per-item
                if (_dblIngredients != null)
                {
                    // Builds one row per right-side ingredient, with SortOrder set to its
                    // position. A per-ingredient override is used when one exists; otherwise the
                    // row gets the ingredient's own quantity and material type, is removable, and
                    // has a default ID. Quantity and MaterialType are kept only when the
                    // ingredient has an ItemId. For example, ingredient 7 at index 2 with an
                    // override quantity of 3 gets SortOrder 2 and Quantity 3 when assigned, and
                    // Quantity null when not.
                    _currModel.RestaurantIngredients = _dblIngredients.GetRightData()
                        .Select((ing, idx) =>
                        {
                            var ovr = _ingredientRecipeOverrides.TryGetValue(ing.ID, out var o)
                                ? o
                                : new RestaurantItemIngredientModel { Quantity = ing.Quantity, MaterialType = ing.MaterialType, IsRemovable = true };
                            var assigned = ing.ItemId.HasValue;
                            return new RestaurantItemIngredientModel
                            {
                                ID = ovr.ID,
                                ItemId = _currModel.ID,
                                IngredientId = ing.ID,
                                IngredientCode = ing.Code,
                                IngredientDescription = ing.Ingredient,
                                Quantity = assigned ? ovr.Quantity : null,
                                MaterialType = assigned ? ovr.MaterialType : null,
                                IsRemovable = ovr.IsRemovable,
                                SortOrder = idx
                            };
                        })
                        .ToArray();
                }

                // The result is published, and the wizard view is flagged for refresh, only after
                // every check and confirmation has succeeded.
                ModelResult = _currModel;

                (PageWizard as VisualApplicationFramework.PageWizard).RefreshView = true;
                return true;
            }
            catch (Exception ex1)
            {
                // Exceptions show no popup: they are only logged, and the step reports failure.
                Common.Helper.Logger.Error(ex1);
                return false;
            }
        }

        /// <summary>
        /// Rejects any repeated ItemMaterialCode. For example, codes A, B, A give 2 distinct values
        /// against 3 rows, so the check fails. An empty array gives 0 against 0 and passes.
        /// </summary>
        private bool validateBillOfMaterials()
        {
            if (_currModel.BillOfMaterials.Select(s => s.ItemMaterialCode).Distinct().Count() != _currModel.BillOfMaterials.Count())
            {
                return false;
            }
            return true;
        }

        private bool validatePriceTable()
        {
            // Any row priced at zero or below fails the table, while an empty table passes.
            if (_currModel.PriceTable.Where(w => w.Price <= 0).Any())
            {
                return false;
            }
            return true;
        }

        private bool validatBarcodes()
        {
            return true;
        }

        private bool validatePromoDiscount()
        {
            return true;
        }

        private bool validateTakeBuy()
        {
            return true;
        }

        private bool validatePlu()
        {
            // Each PLU must be positive. A Family value, when present, must lie between 0 and 9
            // inclusive. For example, PLU 12 with Family 10 fails, and PLU 12 with no Family
            // passes.
            if (_currModel.PluModels.Where(w => w.PLU <= 0 || (w.Family.HasValue && (w.Family.Value > 9 || w.Family.Value < 0))).Any())
            {
                return false;
            }
            return true;
        }

        private bool validateSupplierReference()
        {
            return true;
        }

        private bool validateExtraPoint()
        {
            return true;
        }
    }
}
