using Common.Model;
using Common.Model.Filter;
using Common.Service.ServiceModel.ItemLeadgerEntry;

namespace Client.Services
{
    public partial class Service
    {
        #region ItemLeadgerEntry

        /// <summary>
        /// The server's answer with the stock movements that match the filter (one page of them when the
        /// filter carries one); when the call fails, an answer with none.
        /// </summary>
        public GetItemLeadgerEntryResponse GetItemLeadgerEntry(ItemLeadgerEntryFilter filter)
        {
            return post(new GetItemLeadgerEntryRequest(filter)) ?? new GetItemLeadgerEntryResponse { ItemLeadgerEntryModels = new ItemLeadgerEntryModel[0] };
        }

        /// <summary>
        /// How many stock movements match the filter; 0 when the call fails.
        /// </summary>
        public int GetItemLeadgerEntryCount(ItemLeadgerEntryFilter filter)
        {
            return post(new GetItemLeadgerEntryCountRequest(filter))?.Count ?? 0;
        }

        /// <summary>
        /// The totals of the stock movements that match the filter; when the call fails, an answer with
        /// Result false.
        /// </summary>
        public GetSummaryItemLegerEntryResponse GetSummaryItemLegerEntry(ItemLeadgerEntryFilter filter)
        {
            return post(new GetSummaryItemLegerEntryRequest(filter)) ?? new GetSummaryItemLegerEntryResponse();
        }

        #endregion ItemLeadgerEntry
    }
}
