/*
 * Carries the one requested item list, with its lines.
 */
using Common.Model;

namespace Common.Service.ServiceModel.ItemLists
{
    public class GetItemListResponse : ResponseBase
    {
        public ItemListModel ItemListModel { get; set; }
    }
}
