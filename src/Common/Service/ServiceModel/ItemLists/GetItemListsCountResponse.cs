/*
 * Carries how many item lists match the filter, with paging left out.
 */
namespace Common.Service.ServiceModel.ItemLists
{
    public class GetItemListsCountResponse : ResponseBase
    {
        public int Count { get; set; }
    }
}
