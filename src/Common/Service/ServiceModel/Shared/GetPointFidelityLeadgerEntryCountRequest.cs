using Common.Model.Filter;
using ServiceStack;

namespace Common.Service.ServiceModel.Shared
{
    /// <summary>
    /// Asks how many fidelity point movements match the filter (its page is not applied).
    /// </summary>
    public class GetPointFidelityLeadgerEntryCountRequest : IReturn<GetPointFidelityLeadgerEntryCountResponse>
    {
        public GetPointFidelityLeadgerEntryCountRequest(PointFidelityLeadgerEntryFilter filter)
        {
            Filter = filter;
        }

        public PointFidelityLeadgerEntryFilter Filter { get; set; }
    }
}
