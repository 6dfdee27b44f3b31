/*
 * Reply to GetPointFidelityLeadgerEntryRequest, carrying the fidelity point movements that match
 * its filter.
 */
using Common.Model;

namespace Common.Service.ServiceModel.Shared
{
    public class GetPointFidelityLeadgerEntryResponse : ResponseBase
    {
        public PointFidelityLeadgerEntryModel[] PointFidelityLeadgerEntryModels { get; set; }
    }
}
