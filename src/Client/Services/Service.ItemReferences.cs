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

        #endregion ItemReferences
    }
}
