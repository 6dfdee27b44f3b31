namespace Common.Model.Filter
{
    public class PaymentTypeFilter : GenericFilter
    {
        public PaymentTypeFilter(bool isExport = false, bool fillServers = false) : base(isExport, fillServers)
        {
        }

        /// <summary>
        /// Null or empty does not filter.
        /// </summary>
        public string PaymentType { get; set; }

        /// <summary>
        /// Only the payment types of this payment method; null does not filter.
        /// </summary>
        public long? PaymentMethodsId { get; set; }

        /// <summary>
        /// Every payment type, not one page of them.
        /// </summary>
        public bool All { get; set; }
    }
}
