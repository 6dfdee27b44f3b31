using Common.Model.Filter;
using ServiceStack;

namespace Common.Service.ServiceModel.Items
{
    /// <summary>
    /// Asks for the items, as the lists show them, that match the filter, one page of them when the filter carries one.
    /// </summary>
    public class GetViewItemsRequest : IReturn<GetViewItemsResponse>
    {
        public GetViewItemsRequest(ViewItemFilter filter)
        {
            Filter = filter;
        }

        public ViewItemFilter Filter { get; set; }
    }
}
