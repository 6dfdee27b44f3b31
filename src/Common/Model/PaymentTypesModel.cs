namespace Common.Model
{
    /// <summary>
    /// A payment type: its payment method and how its instalments fall due.
    /// </summary>
    public class PaymentTypesModel : Models
    {
        public string PaymentType { get; set; }

        public long PaymentMethodsId { get; set; }

        /// <summary>
        /// The name of the payment method, as the server sends it.
        /// </summary>
        public string PaymentMethods { get; set; }

        /// <summary>
        /// Days before the first instalment falls due.
        /// </summary>
        public int BeforeFirstRateDay { get; set; }

        /// <summary>
        /// Days between two instalments.
        /// </summary>
        public int BetweenRateDay { get; set; }

        /// <summary>
        /// How many instalments.
        /// </summary>
        public int RateTotal { get; set; }

        /// <summary>
        /// Whether each instalment falls due at the end of its month.
        /// </summary>
        public bool EndMonth { get; set; }

        /// <summary>
        /// Whether the payments of this type are closed as soon as they are made.
        /// </summary>
        public bool AutoClosed { get; set; }
    }
}
