using Common.Model;
using Common.Model.Filter;
using Common.Service.ServiceModel.ItemValueLeadgerEntry;

namespace Client.Services
{
    public partial class Service
    {
        #region ItemValueLeadgerEntry

        /// <summary>
        /// The server's answer with the valued stock movements that match the filter (one page of them when the
        /// filter carries one); when the call fails, an answer with none.
        /// </summary>
        public GetItemValueLeadgerEntryResponse GetItemValueLeadgerEntry(ItemValueLeadgerEntryFilter filter)
        {
            return post(new GetItemValueLeadgerEntryRequest(filter)) ?? new GetItemValueLeadgerEntryResponse { ItemValueLeadgerEntryModels = new ItemValueLeadgerEntryModel[0] };
        }

        /// <summary>
        /// How many valued stock movements match the filter; 0 when the call fails.
        /// </summary>
        public int GetItemValueLeadgerEntryCount(ItemValueLeadgerEntryFilter filter)
        {
            return post(new GetItemValueLeadgerEntryCountRequest(filter))?.Count ?? 0;
        }

        /// <summary>
        /// The totals of the valued stock movements that match the filter; when the call fails, an answer with
        /// Result false.
        /// </summary>
        public GetSummaryItemValueLegerEntryResponse GetSummaryItemValueLegerEntry(ItemValueLeadgerEntryFilter filter)
        {
            return post(new GetSummaryItemValueLegerEntryRequest(filter)) ?? new GetSummaryItemValueLegerEntryResponse();
        }

        #endregion ItemValueLeadgerEntry
    }
}
