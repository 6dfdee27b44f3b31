using Common.Model.Filter;
using ServiceStack;

namespace Common.Service.ServiceModel.ItemLists
{
    /// <summary>
    /// Asks how many item lists match the filter (its page is not applied).
    /// </summary>
    public class GetItemListsCountRequest : IReturn<GetItemListsCountResponse>
    {
        public GetItemListsCountRequest(ItemListFilter filter)
        {
            Filter = filter;
        }

        public ItemListFilter Filter { get; set; }
    }
}
