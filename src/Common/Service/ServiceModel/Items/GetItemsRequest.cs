using Common.Model.Filter;
using ServiceStack;

namespace Common.Service.ServiceModel.Items
{
    /// <summary>
    /// Asks for the items that match the filter, with the lists the filter asks for.
    /// </summary>
    public class GetItemsRequest : IReturn<GetItemsResponse>
    {
        public GetItemsRequest(ItemsFilter filter)
        {
            Filter = filter;
        }

        public ItemsFilter Filter { get; set; }
    }
}
