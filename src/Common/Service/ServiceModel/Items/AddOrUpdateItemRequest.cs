using Common.Model;
using ServiceStack;

namespace Common.Service.ServiceModel.Items
{
    /// <summary>
    /// Stores the item: a new one when its ID is 0, otherwise the one with its ID.
    /// </summary>
    public class AddOrUpdateItemRequest : IReturn<AddOrUpdateItemResponse>
    {
        public AddOrUpdateItemRequest(ItemModel itemModel)
        {
            ItemModel = itemModel;
        }

        public ItemModel ItemModel { get; set; }
    }
}
