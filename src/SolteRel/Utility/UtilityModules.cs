/*
 * Holds page permission checks and the selection of an item's variant. CanSave, CanAdd and
 * CanDelete compare a page type's name against fixed lists and deny the action only for listed
 * pages when the token's server type is OperatorCash; any other name is allowed. The
 * GetItemVariants overloads pass an item's type and ID to one method. For variant items, that
 * method fetches per-variant stock and shows one or two single-selection discovery dialogs, first
 * for level 1 variants and then, if second variants exist, for level 2 variants within the chosen
 * line. It returns false when a dialog is not confirmed; otherwise it returns true with the chosen
 * variant, or with null for items that are not variants.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Client.Services;
using ClientModule.CS_ObjectProviders.Discovery;
using Common.Enum;
using Common.GlobalProperties;
using Common.Helper.Extention;
using Common.Model;
using Common.Model.View;
using CR_ClientManagerService;

namespace SolteRel.Utility
{
    public static class UtilityModules
    {
        /// <summary>
        /// Only Type.Name is compared, without namespace, so any type with a listed name matches;
        /// the token is read only for listed names.
        /// </summary>
        public static bool CanSave(System.Type page)
        {
            GlobalProperty Properties = GlobalProperty.Instance();
            switch (page.Name)
            {
                case "Wizard_Balance":
                case "Wizard_CashBarrier":
                case "Wizard_PaymentType":
                case "Wizard_PriceGroups":
                case "Wizard_ItemVariant":
                case "Wizard_TicketsType":
                case "Wizard_CashCategory":
                case "Wizard_Department":
                case "Wizard_Item":
                case "Wizard_User":
                case "Wizard_ItemBulkUpdate":
                case "Wizard_ItemsCategory":
                case "Wizard_PaymentMethod":
                case "Wizard_Vat":
                case "Wizard_Warehouse":
                case "Wizard_Supplier":
                    // Listed pages can be saved under every server type except OperatorCash.
                    return Properties.Token.ServerType != ServerType.OperatorCash;
                default:
                    return true;
            }
        }

        /// <summary>
        /// This list differs from CanSave's and mixes list page names with some Wizard_ names.
        /// </summary>
        public static bool CanAdd(System.Type page)
        {
            GlobalProperty Properties = GlobalProperty.Instance();
            switch (page.Name)
            {
                case "Balances":
                case "CashBarrier":
                case "PriceGroups":
                case "CashCategories":
                case "PaymentMethods":
                case "Department":
                case "UserConfig":
                case "Items":
                case "ItemsCategories":
                case "Wizard_Supplier":
                case "PaymentTypes":
                case "VatConfig":
                case "WarehousesConfig":
                case "Wizard_ItemVariant":
                case "Wizard_TicketsType":
                    return Properties.Token.ServerType != ServerType.OperatorCash;
                default:
                    return true;
            }
        }

        /// <summary>
        /// Uses exactly the same name list as CanAdd, so adding and deleting are allowed or denied
        /// for the same pages.
        /// </summary>
        public static bool CanDelete(System.Type page)
        {
            GlobalProperty Properties = GlobalProperty.Instance();
            switch (page.Name)
            {
                case "Balances":
                case "CashBarrier":
                case "PriceGroups":
                case "CashCategories":
                case "PaymentMethods":
                case "Department":
                case "UserConfig":
                case "Items":
                case "ItemsCategories":
                case "Wizard_Supplier":
                case "PaymentTypes":
                case "VatConfig":
                case "WarehousesConfig":
                case "Wizard_ItemVariant":
                case "Wizard_TicketsType":
                    return Properties.Token.ServerType != ServerType.OperatorCash;
                default:
                    return true;
            }
        }

        public static (bool, ItemVariantStockModel) GetItemVariants(this ItemModel item, Service service, ClientManagerService client, bool withStock = false, long? warehouseId = null)
        {
            return GetItemVariants(item.ItemsType, item.ID, service, client, withStock, warehouseId);
        }

        /// <summary>
        /// Unlike the other overloads, this one is not an extension method and takes withStock
        /// without a default value.
        /// </summary>
        public static (bool, ItemVariantStockModel) GetItemVariants(ViewItemModel item, Service service, ClientManagerService client, bool withStock, long? warehouseId = null)
        {
            return GetItemVariants(item.ItemType, item.ID, service, client, withStock, warehouseId);
        }

        public static (bool, ItemVariantStockModel) GetItemVariants(ViewItemReferenceModel item, Service service, ClientManagerService client, bool withStock = false, long? warehouseId = null)
        {
            // A null ItemId becomes 0 before it is passed on.
            return GetItemVariants(item.ItemType, item.ItemId ?? 0, service, client, withStock, warehouseId);
        }

        public static (bool, ItemVariantStockModel) GetItemVariants(ItemsType itemType, long itemId, Service service, ClientManagerService client, bool withStock, long? warehouseId)
        {
            ItemVariantStockModel variant = null;
            if (itemType == ItemsType.VARIANT)
            {
                var getItemVariantStock = service.GetItemVariantStocks(itemId, withStock, warehouseId);
                // Rows are grouped by their first-level variant identity and quantities are
                // summed; for example, two rows for the same first variant that differ in their
                // second variant, with quantities 3 and 2, become one row with 5.
                DiscoveryItemStockVariant provider = new DiscoveryItemStockVariant(getItemVariantStock.ItemVariants.GroupBy(g => new { g.ItemID, g.ItemDescription, g.ItemVariantLine1ID, g.ItemVariant1ID, g.VariantCode1, g.VariantDescription1 }).Select(s => new ItemVariantStockModel()
                {
                    ItemDescription = s.Key.ItemDescription,
                    VariantCode1 = s.Key.VariantCode1,
                    VariantDescription1 = s.Key.VariantDescription1,
                    ItemVariant1ID = s.Key.ItemVariant1ID,
                    ItemVariantLine1ID = s.Key.ItemVariantLine1ID,
                    ItemID = s.Key.ItemID,
                    Quantity = s.Sum(ss => ss.Quantity)
                }).ToList(), SelectionMode.Single, client);
                // If ShowEx returns false, the selection is abandoned and (false, null) is
                // returned.
                if (!provider.ShowEx())
                {
                    return (false, variant);
                }
                var selectedVariant = provider.SelectedItem;
                // The second step is chosen if any fetched row has a second variant, checked over
                // all rows and not only those of the chosen line.
                if (getItemVariantStock.ItemVariants.Where(w => w.ItemVariant2ID != null).Any())
                {
                    // Only rows of the chosen level 1 line are kept, then grouped by both variant
                    // levels with quantities summed in the same way.
                    provider = new DiscoveryItemStockVariant(getItemVariantStock.ItemVariants.Where(w => w.ItemVariantLine1ID == selectedVariant.ItemVariantLine1ID).GroupBy(g => new { g.ItemID, g.ItemDescription, g.ItemVariantLine1ID, g.ItemVariant1ID, g.VariantCode1, g.VariantDescription1, g.ItemVariantLine2ID, g.ItemVariant2ID, g.VariantCode2, g.VariantDescription2 }).Select(s => new ItemVariantStockModel()
                    {
                        ItemDescription = s.Key.ItemDescription,
                        VariantCode1 = s.Key.VariantCode1,
                        VariantDescription1 = s.Key.VariantDescription1,
                        ItemVariant1ID = s.Key.ItemVariant1ID,
                        ItemVariantLine1ID = s.Key.ItemVariantLine1ID,
                        VariantCode2 = s.Key.VariantCode2,
                        VariantDescription2 = s.Key.VariantDescription2,
                        ItemVariant2ID = s.Key.ItemVariant2ID,
                        ItemVariantLine2ID = s.Key.ItemVariantLine2ID,
                        ItemID = s.Key.ItemID,
                        Quantity = s.Sum(ss => ss.Quantity)
                    }).ToList(), SelectionMode.Single, client);

                    if (!provider.ShowEx())
                    {
                        return (false, variant);
                    }
                    variant = provider.SelectedItem;
                }
                else
                {
                    // For single-level variants, the first selection is the result, and its level
                    // 2 fields are left unset.
                    variant = selectedVariant;
                }
                return (true, variant);
            }
            // For items that are not variants, no service call or dialog happens, and the result
            // is (true, null).
            return (true, variant);
        }
    }
}
