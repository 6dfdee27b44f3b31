using Common.Model;
using ServiceStack;

namespace Common.Service.ServiceModel.ItemLists
{
    /// <summary>
    /// Stores the item list with its lines: a new one when its ID is 0, otherwise the one with its ID.
    /// </summary>
    public class AddOrUpdateItemListRequest : IReturn<AddOrUpdateItemListResponse>
    {
        public AddOrUpdateItemListRequest(ItemListModel itemList)
        {
            ItemList = itemList;
        }

        public ItemListModel ItemList { get; set; }
    }
}
