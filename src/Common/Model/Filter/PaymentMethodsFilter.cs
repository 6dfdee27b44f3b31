using Common.Enum;

namespace Common.Model.Filter
{
    public class PaymentMethodsFilter : GenericFilter
    {
        public PaymentMethodsFilter(bool isExport = false, bool fillServers = false) : base(isExport, fillServers)
        {
        }

        /// <summary>
        /// Null or empty does not filter.
        /// </summary>
        public string PaymentMethods { get; set; }

        /// <summary>
        /// Null does not filter.
        /// </summary>
        public FattElettPaymentType? FattElettPaymentType { get; set; }
    }
}
