/*
 * Carries the supplier invoice summary: the TotalRow count of matches and the TotalNoVat and Total
 * sums.
 */
namespace Common.Service.ServiceModel.Documents
{
    public class GetSummarySuppInvoiceResponse : DocumentResponseBase
    {
        /// <summary>
        /// How many documents match.
        /// </summary>
        public int TotalRow { get; set; }

        public double TotalNoVat { get; set; }

        public double Total { get; set; }
    }
}
