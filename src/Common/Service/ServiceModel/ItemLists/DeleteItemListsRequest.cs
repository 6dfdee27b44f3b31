/*
 * Sends whole ItemListModel objects, not just IDs, to be deleted.
 */
using Common.Model;
using ServiceStack;

namespace Common.Service.ServiceModel.ItemLists
{
    /// <summary>
    /// Deletes the item lists given.
    /// </summary>
    public class DeleteItemListsRequest : IReturn<DeleteItemListsResponse>
    {
        public DeleteItemListsRequest(ItemListModel[] itemLists)
        {
            // Keeps the array as passed, with no null or empty check.
            ItemLists = itemLists;
        }

        public ItemListModel[] ItemLists { get; set; }
    }
}
