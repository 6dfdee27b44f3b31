using Common.Model.Filter;
using Common.Model.View;
using ServiceStack;

namespace Common.Service.ServiceModel.ItemReferences
{
    /// <summary>
    /// Asks for the item references of one supplier that match the filter, one page of them when the filter carries one.
    /// </summary>
    public class GetViewItemReferencesRequest : IReturn<GetViewItemReferencesResponse>
    {
        public GetViewItemReferencesRequest(ViewItemReferenceFilter filter)
        {
            Filter = filter;
        }

        public ViewItemReferenceFilter Filter { get; set; }
    }
}
