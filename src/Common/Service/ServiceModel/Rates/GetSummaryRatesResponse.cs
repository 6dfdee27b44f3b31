namespace Common.Service.ServiceModel.Rates
{
    public class GetSummaryRatesResponse : ResponseBase
    {
        /// <summary>
        /// What is still to be paid.
        /// </summary>
        public double TotalToPay { get; set; }

        /// <summary>
        /// What has been paid.
        /// </summary>
        public double TotalPaied { get; set; }

        /// <summary>
        /// The value of all the rates.
        /// </summary>
        public double Total { get; set; }

        /// <summary>
        /// How many rates match.
        /// </summary>
        public int TotalRates { get; set; }
    }
}
