using Common.Model.Filter;
using ServiceStack;

namespace Common.Service.ServiceModel.Items
{
    /// <summary>
    /// Asks how many items match the filter.
    /// </summary>
    public class GetItemsCountRequest : IReturn<GetItemsCountResponse>
    {
        public GetItemsCountRequest(ItemsFilter filter)
        {
            Filter = filter;
        }

        public ItemsFilter Filter { get; set; }
    }
}
