using Common.Model.Filter;
using ServiceStack;

namespace Common.Service.ServiceModel.Shared
{
    /// <summary>
    /// Asks for the totals of the fidelity point movements that match the filter, by kind of movement.
    /// </summary>
    public class GetSummaryPointFidelityLegerEntryRequest : IReturn<GetSummaryPointFidelityLegerEntryResponse>
    {
        public GetSummaryPointFidelityLegerEntryRequest(PointFidelityLeadgerEntryFilter filter)
        {
            Filter = filter;
        }

        public PointFidelityLeadgerEntryFilter Filter { get; set; }
    }
}
