using Common.Model.Filter;
using ServiceStack;

namespace Common.Service.ServiceModel.ItemReferences
{
    /// <summary>
    /// Asks how many item references of one supplier match the filter (its page is not applied).
    /// </summary>
    public class GetViewItemReferencesCountRequest : IReturn<GetViewItemReferencesCountResponse>
    {
        public GetViewItemReferencesCountRequest(ViewItemReferenceFilter filter)
        {
            Filter = filter;
        }

        public ViewItemReferenceFilter Filter { get; set; }
    }
}
