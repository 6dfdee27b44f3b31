using Common.Enum;

namespace Common.Model
{
    /// <summary>
    /// A share of a restaurant bill that was collected: its amount, how it was split and how it
    /// was paid (null for a payment type not used).
    /// </summary>
    public class RestaurantOrderPaymentModel : Models
    {
        public double Amount { get; set; }

        public SplitType SplitType { get; set; }

        public double? PaymentCash { get; set; }

        public double? PaymentPos { get; set; }

        public double? PaymentTicket { get; set; }

        public double? PaymentCoupon { get; set; }

        public double? PaymentFidelity { get; set; }

        public double? PaymentBankCheck { get; set; }

        public double? Credits { get; set; }

        public double? CashChange { get; set; }
    }
}
