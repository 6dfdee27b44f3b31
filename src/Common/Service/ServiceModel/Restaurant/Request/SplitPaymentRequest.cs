using Common.Enum;
using Common.Service.ServiceModel.Restaurant.Response;
using ServiceStack;

namespace Common.Service.ServiceModel.Restaurant.Request
{
    /// <summary>
    /// Records a collected share of a restaurant order: its amount, how it is paid, the fiscal
    /// receipt that was printed for it and, for a share by rows, the order rows it covers.
    /// </summary>
    public class SplitPaymentRequest : IReturn<SplitPaymentResponse>
    {
        public SplitPaymentRequest(long orderId, SplitType splitType)
        {
            OrderId = orderId;
            SplitType = splitType;
        }

        public long OrderId { get; set; }

        public SplitType SplitType { get; set; }

        public long[] RowIds { get; set; }

        public double Amount { get; set; }

        public double? PaymentCash { get; set; }

        public double? PaymentPos { get; set; }

        public double? PaymentTicket { get; set; }

        public double? PaymentCoupon { get; set; }

        public double? PaymentFidelity { get; set; }

        public double? PaymentBankCheck { get; set; }

        public double? Credits { get; set; }

        public double? CashChange { get; set; }

        public string TicketNo { get; set; }

        public string CreatedBy { get; set; }
    }
}
