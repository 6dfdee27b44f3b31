using Common.Model;
using Common.Model.Filter;
using Common.Model.View;
using Common.Service.ServiceModel.ItemReferences;

namespace Client.Services
{
    public partial class Service
    {
        #region ItemReferences

        /// <summary>
        /// The item references of the filter's supplier that match it (one page of them when the
        /// filter carries one), or null when the call fails.
        /// </summary>
        public ViewItemReferenceModel[] GetViewItemReferences(ViewItemReferenceFilter filter)
        {
            return post(new GetViewItemReferencesRequest(filter))?.ViewItemReferences;
        }

        /// <summary>
        /// How many item references match the filter; 0 when the call fails.
        /// </summary>
        public int GetViewItemReferencesCount(ViewItemReferenceFilter filter)
        {
            return post(new GetViewItemReferencesCountRequest(filter))?.Count ?? 0;
        }

        /// <summary>
        /// The item of the supplier reference with the given ID, with that reference; null when the
        /// call fails.
        /// </summary>
        public ItemReferenceModel GetItemRef(long referenceId)
        {
            return post(new GetItemRefRequest(referenceId))?.ItemRefModel;
        }

        /// <summary>
        /// The item the supplier sells under the reference; null when the call fails.
        /// </summary>
        public GetItemReferenceResponse GetItemReference(long? supplierId, string reference)
        {
            return post(new GetItemReferenceRequest(supplierId, reference));
        }

        #endregion ItemReferences
    }
}
