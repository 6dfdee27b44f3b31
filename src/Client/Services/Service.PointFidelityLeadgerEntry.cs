using Common.Model;
using Common.Model.Filter;
using Common.Service.ServiceModel.Shared;

namespace Client.Services
{
    public partial class Service
    {
        #region PointFidelityLeadgerEntry

        /// <summary>
        /// The server's answer with the fidelity point movements that match the filter (one page of them when the
        /// filter carries one); when the call fails, an answer with none.
        /// </summary>
        public GetPointFidelityLeadgerEntryResponse GetPointFidelityLeadgerEntry(PointFidelityLeadgerEntryFilter filter)
        {
            return post(new GetPointFidelityLeadgerEntryRequest(filter)) ?? new GetPointFidelityLeadgerEntryResponse { PointFidelityLeadgerEntryModels = new PointFidelityLeadgerEntryModel[0] };
        }

        /// <summary>
        /// How many fidelity point movements match the filter; 0 when the call fails.
        /// </summary>
        public int GetPointFidelityLeadgerEntryCount(PointFidelityLeadgerEntryFilter filter)
        {
            return post(new GetPointFidelityLeadgerEntryCountRequest(filter))?.Count ?? 0;
        }

        /// <summary>
        /// The totals of the fidelity point movements that match the filter; when the call fails, an answer with
        /// Result false.
        /// </summary>
        public GetSummaryPointFidelityLegerEntryResponse GetSummaryPointFidelityLegerEntry(PointFidelityLeadgerEntryFilter filter)
        {
            return post(new GetSummaryPointFidelityLegerEntryRequest(filter)) ?? new GetSummaryPointFidelityLegerEntryResponse();
        }

        #endregion PointFidelityLeadgerEntry
    }
}
