using Common.Model;
using ServiceStack;

namespace Common.Service.ServiceModel.Items
{
    /// <summary>
    /// Stores an item read from the item import file.
    /// </summary>
    public class ImportItemRequest : IReturn<ImportItemResponse>
    {
        public ImportItemRequest(ItemModel itemModel)
        {
            ItemModel = itemModel;
        }

        public ItemModel ItemModel { get; set; }
    }
}
