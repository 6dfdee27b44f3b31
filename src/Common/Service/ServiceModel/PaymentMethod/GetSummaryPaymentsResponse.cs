namespace Common.Service.ServiceModel.PaymentMethod
{
    public class GetSummaryPaymentsResponse : ResponseBase
    {
        /// <summary>
        /// How many payments match.
        /// </summary>
        public int TotalPayments { get; set; }

        /// <summary>
        /// The value of the open ones.
        /// </summary>
        public double TotalOpenPayment { get; set; }

        /// <summary>
        /// The value of the closed ones.
        /// </summary>
        public double TotalClosedPayment { get; set; }

        /// <summary>
        /// The value of all of them.
        /// </summary>
        public double Total { get; set; }
    }
}
