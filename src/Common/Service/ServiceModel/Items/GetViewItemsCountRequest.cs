using Common.Model.Filter;
using ServiceStack;

namespace Common.Service.ServiceModel.Items
{
    /// <summary>
    /// Asks how many items match the filter (its page is not applied).
    /// </summary>
    public class GetViewItemsCountRequest : IReturn<GetViewItemsCountResponse>
    {
        public GetViewItemsCountRequest(ViewItemFilter filter)
        {
            Filter = filter;
        }

        public ViewItemFilter Filter { get; set; }
    }
}
