using Common.Model;
using Common.Model.Filter;
using ServiceStack;

namespace Common.Service.ServiceModel.ItemLists
{
    /// <summary>
    /// Asks for the item lists that match the filter, one page of them when the filter carries one.
    /// </summary>
    public class GetItemListsRequest : IReturn<GetItemListsResponse>
    {
        public GetItemListsRequest(ItemListFilter filter)
        {
            Filter = filter;
        }

        public ItemListFilter Filter { get; set; }
    }
}
