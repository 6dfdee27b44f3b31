/*
 * Answer to CheckCostsDocumentRequest: the estimated and the actual additional costs, each given
 * both as an amount and as a percentage.
 */
namespace Common.Service.ServiceModel.Documents
{
    public class CheckCostsDocumentResponse : DocumentResponseBase
    {
        public double EstimateCost { get; set; }

        public double EstimateCostPerc { get; set; }

        public double ActualAddCost { get; set; }

        public double ActualAddCostPerc { get; set; }
    }
}
