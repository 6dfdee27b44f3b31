using Common.Model;
using ServiceStack;

namespace Common.Service.ServiceModel.Items
{
    /// <summary>
    /// Asks the server whether the item may be stored as it is (for example, whether its code or barcodes are taken by another item).
    /// </summary>
    public class CheckItemRequest : IReturn<CheckItemResponse>
    {
        public CheckItemRequest(ItemModel itemModel)
        {
            ItemModel = itemModel;
        }

        public ItemModel ItemModel { get; set; }
    }
}
