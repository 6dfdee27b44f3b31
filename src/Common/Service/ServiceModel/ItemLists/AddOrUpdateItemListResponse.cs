/*
 * Returns the item list as the server stored it, as an ItemListModel.
 */
using Common.Model;

namespace Common.Service.ServiceModel.ItemLists
{
    public class AddOrUpdateItemListResponse : ResponseBase
    {
        public ItemListModel ItemListModel { get; set; }
    }
}
