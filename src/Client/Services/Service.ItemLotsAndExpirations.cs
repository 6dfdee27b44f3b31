using Common.Model;
using Common.Model.Filter;
using Common.Service.ServiceModel.Items;

namespace Client.Services
{
    public partial class Service
    {
        #region ItemLotsAndExpirations

        /// <summary>
        /// The lots that match the filter (one page of them when the filter carries one), or null
        /// when the call fails.
        /// </summary>
        public GetItemLotsAndExpirationsResponse GetItemLotsAndExpirations(ItemLotsAndExpirationsFilter filter)
        {
            return post(new GetItemLotsAndExpirationsRequest(filter));
        }

        /// <summary>
        /// How many lots match the filter; 0 when the call fails.
        /// </summary>
        public int GetItemLotsAndExpirationsCount(ItemLotsAndExpirationsFilter filter)
        {
            return post(new GetItemLotsAndExpirationsCountRequest(filter))?.Count ?? 0;
        }

        /// <summary>
        /// True when the server stored the lots.
        /// </summary>
        public bool UpdateLotAndExp(ItemLotsAndExpirationModel[] lotsAndExpirations)
        {
            return post(new UpdateLotAndExpRequest(lotsAndExpirations)) != null;
        }

        #endregion ItemLotsAndExpirations
    }
}
