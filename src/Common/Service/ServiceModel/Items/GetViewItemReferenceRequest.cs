using ServiceStack;

namespace Common.Service.ServiceModel.Items
{
    /// <summary>
    /// Asks for the supplier's reference of an item, found by the supplier's code, the item code
    /// or a barcode, with the stock of the warehouse and the price of the price group when one is
    /// given.
    /// </summary>
    public class GetViewItemReferenceRequest : IReturn<GetViewItemReferenceResponse>
    {
        public GetViewItemReferenceRequest(long supplierId, long warehouseId, string reference, string itemCode, string barcode, long? priceGroupId)
        {
            SupplierId = supplierId;
            WarehouseId = warehouseId;
            Reference = reference;
            ItemCode = itemCode;
            Barcode = barcode;
            PriceGroupId = priceGroupId;
        }

        public long SupplierId { get; set; }

        public long WarehouseId { get; set; }

        public string Reference { get; set; }

        public string ItemCode { get; set; }

        public string Barcode { get; set; }

        public long? PriceGroupId { get; set; }
    }
}
