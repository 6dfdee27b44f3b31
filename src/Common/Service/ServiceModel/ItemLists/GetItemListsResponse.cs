/*
 * Carries the matching item lists, one page of them when the filter sets one.
 */
using Common.Model;

namespace Common.Service.ServiceModel.ItemLists
{
    public class GetItemListsResponse : ResponseBase
    {
        public ItemListModel[] ItemListModels { get; set; }
    }
}
