using ServiceStack;

namespace Common.Service.ServiceModel.Items
{
    /// <summary>
    /// Asks for the variants of an item, with their stock when WithStock is set, in one warehouse
    /// or, when WarehouseId is null, in every warehouse.
    /// </summary>
    public class GetItemVariantStocksRequest : IReturn<GetItemVariantStocksResponse>
    {
        public GetItemVariantStocksRequest(long itemId, bool withStock, long? warehouseId)
        {
            ItemId = itemId;
            WithStock = withStock;
            WarehouseId = warehouseId;
        }

        public long ItemId { get; set; }

        public bool WithStock { get; set; }

        public long? WarehouseId { get; set; }
    }
}
