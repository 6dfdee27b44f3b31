using Common.Model;
using Common.Model.Filter;
using ServiceStack;

namespace Common.Service.ServiceModel.Shared
{
    /// <summary>
    /// Asks for the fidelity point movements that match the filter, one page of them when the filter carries one.
    /// </summary>
    public class GetPointFidelityLeadgerEntryRequest : IReturn<GetPointFidelityLeadgerEntryResponse>
    {
        public GetPointFidelityLeadgerEntryRequest(PointFidelityLeadgerEntryFilter filter)
        {
            Filter = filter;
        }

        public PointFidelityLeadgerEntryFilter Filter { get; set; }
    }
}
