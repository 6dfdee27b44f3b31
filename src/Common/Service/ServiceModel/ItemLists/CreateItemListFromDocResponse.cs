/*
 * Returns the new item list that was built from the document's items.
 */
using Common.Model;

namespace Common.Service.ServiceModel.ItemLists
{
    public class CreateItemListFromDocResponse : ResponseBase
    {
        public ItemListModel ItemListModel { get; set; }
    }
}
