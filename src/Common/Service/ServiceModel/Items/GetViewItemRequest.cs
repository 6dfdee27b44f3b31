using ServiceStack;

namespace Common.Service.ServiceModel.Items
{
    /// <summary>
    /// Asks for the view of one item, found by its ID, its code or one of its barcodes, with the
    /// price of the price group when one is given.
    /// </summary>
    public class GetViewItemRequest : IReturn<GetViewItemResponse>
    {
        public GetViewItemRequest(long? id, string itemCode, string barcode, long? priceGroupId)
        {
            Id = id;
            ItemCode = itemCode;
            Barcode = barcode;
            PriceGroupId = priceGroupId;
        }

        public long? Id { get; set; }

        public string ItemCode { get; set; }

        public string Barcode { get; set; }

        public long? PriceGroupId { get; set; }
    }
}
