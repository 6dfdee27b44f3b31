/*
 * Carries the matching supplier item references as ViewItemReferenceModel rows.
 */
using Common.Model.View;

namespace Common.Service.ServiceModel.ItemReferences
{
    public class GetViewItemReferencesResponse : ResponseBase
    {
        public ViewItemReferenceModel[] ViewItemReferences { get; set; }
    }
}
