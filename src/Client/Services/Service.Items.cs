using System;
using Common.Enum;
using Common.Helper;
using Common.Model;
using Common.Model.Filter;
using Common.Model.View;
using Common.Service.ServiceModel;
using Common.Service.ServiceModel.ItemLists;
using Common.Service.ServiceModel.Items;
using StandardHelper.Helper;

namespace Client.Services
{
    public partial class Service
    {
        #region Items

        /// <summary>
        /// The variants of the item with their stock. When the call fails the answer holds no
        /// variant, so the pickers show an empty list.
        /// </summary>
        public GetItemVariantStocksResponse GetItemVariantStocks(long itemId, bool withStock, long? warehouseId)
        {
            return post(new GetItemVariantStocksRequest(itemId, withStock, warehouseId))
                ?? new GetItemVariantStocksResponse { ItemVariants = Array.Empty<ItemVariantStockModel>() };
        }

        /// <summary>
        /// The item file for the device type. When the call fails the answer has Result false and
        /// the reason in Ex; a refusal of the server comes back as the server sent it.
        /// </summary>
        public GetItemForExportDeviceResponse GetItemForExportDevice(DeviceImportType deviceType)
        {
            try
            {
                GetItemForExportDeviceResponse response = _client.EncryptedClient.Post(new GetItemForExportDeviceRequest(deviceType));
                if (response == null || !response.Result)
                {
                    Logger.Error($"{nameof(GetItemForExportDeviceRequest)}: the server did not carry out the request.");
                }
                return response ?? new GetItemForExportDeviceResponse { Result = false, Ex = new InvalidOperationException("The server sent no answer.") };
            }
            catch (Exception ex)
            {
                Logger.Error(ex, 0, nameof(GetItemForExportDeviceRequest));
                return new GetItemForExportDeviceResponse { Result = false, Ex = ex };
            }
        }

        /// <summary>
        /// Every variant of the item, with its stock.
        /// </summary>
        public GetItemVariantStocksResponse GetItemVariantStocks(long itemId)
        {
            return GetItemVariantStocks(itemId, false, null);
        }

        /// <summary>
        /// The items, as the lists show them, that match the filter (one page of them when the
        /// filter carries one), or null when the call fails.
        /// </summary>
        public ViewItemModel[] GetViewItems(ViewItemFilter filter)
        {
            return post(new GetViewItemsRequest(filter))?.ViewItems;
        }

        /// <summary>
        /// How many items match the filter; 0 when the call fails.
        /// </summary>
        public int GetViewItemsCount(ViewItemFilter filter)
        {
            return post(new GetViewItemsCountRequest(filter))?.Count ?? 0;
        }

        /// <summary>
        /// The first item that matches the filter. When the call fails (or none matches) the
        /// answer's ItemModel is null.
        /// </summary>
        public GetItemResponse GetItem(ItemsFilter filter)
        {
            return post(new GetItemRequest(null, filter)) ?? new GetItemResponse();
        }

        /// <summary>
        /// The item with the ID, with the lists the filter asks for. When the call fails the
        /// answer's ItemModel is null.
        /// </summary>
        public GetItemResponse GetItem(long id, ItemsFilter filter)
        {
            return post(new GetItemRequest(id, filter)) ?? new GetItemResponse();
        }

        /// <summary>
        /// The items that match the filter. When the call fails the answer holds no item.
        /// </summary>
        public GetItemsResponse GetItems(ItemsFilter filter)
        {
            return post(new GetItemsRequest(filter)) ?? new GetItemsResponse { ItemModels = Array.Empty<ItemModel>() };
        }

        /// <summary>
        /// How many items match the filter; Result false when the call fails.
        /// </summary>
        public GetItemsCountResponse GetItemsCount(ItemsFilter filter)
        {
            return post(new GetItemsCountRequest(filter)) ?? new GetItemsCountResponse();
        }

        /// <summary>
        /// Stores the item. When the save fails the answer has Result false, and Ex holds the
        /// exception when the call itself failed.
        /// </summary>
        public AddOrUpdateItemResponse AddOrUpdateItem(ItemModel itemModel)
        {
            try
            {
                AddOrUpdateItemResponse response = _client.EncryptedClient.Post(new AddOrUpdateItemRequest(itemModel));
                if (response == null || !response.Result)
                {
                    Logger.Error($"{nameof(AddOrUpdateItemRequest)}: the server did not carry out the request.");
                }
                return response ?? new AddOrUpdateItemResponse();
            }
            catch (Exception ex)
            {
                Logger.Error(ex, 0, nameof(AddOrUpdateItemRequest));
                return new AddOrUpdateItemResponse { Ex = ex };
            }
        }

        /// <summary>
        /// Deletes the items; Result false when the call fails.
        /// </summary>
        public DeleteItemsResponse DeleteItems(long[] ids)
        {
            return post(new DeleteItemsRequest(ids)) ?? new DeleteItemsResponse();
        }

        /// <summary>
        /// Whether the server accepts the item as it is: MsgCode 0, or the code of its message.
        /// When the call fails MsgCode is 0, and the save that follows reports the failure.
        /// </summary>
        public CheckItemResponse CheckItem(ItemModel itemModel)
        {
            return post(new CheckItemRequest(itemModel)) ?? new CheckItemResponse();
        }

        /// <summary>
        /// The item's history. When the call fails the answer's ItemInfoModel is null.
        /// </summary>
        public GetItemInfoResponse GetItemInfo(long itemId)
        {
            return post(new GetItemInfoRequest(itemId)) ?? new GetItemInfoResponse();
        }

        /// <summary>
        /// Writes the set values of the model into the items; null when the call fails.
        /// </summary>
        public BulkUpdateItemsResponse BulkUpdateItems(long[] ids, ItemBulkUpdateModel itemBulkUpdate, string user)
        {
            return post(new BulkUpdateItemsRequest(ids, itemBulkUpdate, user));
        }

        /// <summary>
        /// The brands whose names contain the text (all of them for an empty text); empty when
        /// the call fails.
        /// </summary>
        public BrandModel[] GetBrands(string brand = "")
        {
            return post(new GetBrandsRequest(brand))?.Brands ?? Array.Empty<BrandModel>();
        }

        /// <summary>
        /// Makes an item list of the items that match the filter; Result false when it fails.
        /// </summary>
        public GenerateListFromFilterResponse GenerateListFromFilter(ViewItemFilter filter, string shelfCategory, long? shelfCode, string user)
        {
            return post(new GenerateListFromFilterRequest(filter, shelfCategory, shelfCode, user)) ?? new GenerateListFromFilterResponse();
        }

        /// <summary>
        /// True when the server stored the imported item.
        /// </summary>
        public bool ImportItem(ItemModel itemModel)
        {
            return post(new ImportItemRequest(itemModel)) != null;
        }

        /// <summary>
        /// True when the server stored the imported barcode.
        /// </summary>
        public bool ImportBarcodes(BarcodeImportModel barcode)
        {
            return post(new ImportBarcodesRequest(barcode)) != null;
        }

        /// <summary>
        /// True when the server stored the imported supplier reference.
        /// </summary>
        public bool ImportSuppRef(SupplierReferenceModel supplierReference)
        {
            return post(new ImportSuppRefRequest(supplierReference)) != null;
        }

        /// <summary>
        /// True when the server stored the imported price.
        /// </summary>
        public bool ImportItemPrice(PriceImportModel price)
        {
            return post(new ImportItemPriceRequest(price)) != null;
        }

        /// <summary>
        /// True when the server stored the imported PLU.
        /// </summary>
        public bool ImportItemPlu(PluImportModel plu)
        {
            return post(new ImportItemPluRequest(plu)) != null;
        }

        /// <summary>
        /// The items that carry the scale PLU; null when the call fails.
        /// </summary>
        public GetItemPluResponse GetItemPlu(ParseCodePluModel parseCodePlu)
        {
            return post(new GetItemPluRequest(parseCodePlu));
        }

        /// <summary>
        /// The items that carry the scale PLU, priced in the price group (a bag code's items carry
        /// the bag's price in tempPriceForBag); none when the call fails.
        /// </summary>
        public GetItemPluResponse GetItemPlu(ParseCodePluModel parseCodePlu, long priceGroupId)
        {
            return post(new GetItemPluRequest(parseCodePlu, priceGroupId)) ?? new GetItemPluResponse { ItemModels = Array.Empty<ItemModel>() };
        }

        /// <summary>
        /// The first free PLU of the scale; null when the call fails.
        /// </summary>
        public GetNextBalancePluResponse GetNextBalancePlu(long balanceId)
        {
            return post(new GetNextBalancePluRequest(balanceId));
        }

        /// <summary>
        /// The item with this code or barcode, with its price in the price group and its costs.
        /// When the call fails (or none matches) the answer's ItemModel is null.
        /// </summary>
        public GetItemResponse GetItemPrice(string code, long priceGroupId)
        {
            return GetItem(new ItemsFilter { Barcode = code, PriceGroupID = priceGroupId, WithPricingInfo = true, WithItemCost = true });
        }

        /// <summary>
        /// The item with the ID, with its price in the price group. When the call fails the
        /// answer's ItemModel is null.
        /// </summary>
        public GetItemResponse GetItemPrice(long itemId, long priceGroupId)
        {
            return GetItem(itemId, new ItemsFilter { PriceGroupID = priceGroupId, WithPricingInfo = true });
        }

        /// <summary>
        /// The average cost of the item in the warehouse (in its first warehouse when it has none
        /// there); 0 when the item has no cost or the call fails.
        /// </summary>
        public double GetItemCost(long itemId, long? warehouseId)
        {
            ItemCostModel[] costs = GetItem(itemId, new ItemsFilter { WithItemCost = true }).ItemModel?.ItemCost ?? Array.Empty<ItemCostModel>();
            return (System.Linq.Enumerable.FirstOrDefault(costs, c => c.Warehouse?.ID == warehouseId) ?? System.Linq.Enumerable.FirstOrDefault(costs))?.AvgCost ?? 0;
        }

        #endregion Items
    }
}
