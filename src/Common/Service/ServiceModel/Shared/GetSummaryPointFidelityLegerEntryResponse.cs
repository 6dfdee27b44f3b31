/*
 * Reply to GetSummaryPointFidelityLegerEntryRequest: an int count of the matching fidelity point
 * movements, then double totals of their points, split by kind of movement.
 */
namespace Common.Service.ServiceModel.Shared
{
    public class GetSummaryPointFidelityLegerEntryResponse : ResponseBase
    {
        public int TotalPointFidelityLeadgerEntry { get; set; }

        public double TotalPoint { get; set; }

        public double TotalPositiveAdjust { get; set; }

        public double TotalNegativeAdjust { get; set; }

        public double TotalCollected { get; set; }

        public double TotalConsuming { get; set; }

        public double TotalExpired { get; set; }

        public double TotalRemains { get; set; }
    }
}
