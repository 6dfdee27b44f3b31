using Common.Model;

namespace ReportManager.ReportModel
{
    /// <summary>
    /// One row of the cash flow report of a till sale document: a till (its name in
    /// DocumentCode of the takings row) with its average ticket, its takings by way of payment,
    /// what was invoiced and the total.
    /// </summary>
    public class CashBarrierCashFlowReportModel
    {
        public CashBarrierCashFlowReportModel()
        {
        }

        public CashBarrierCashFlowReportModel(DocumentsModel takings)
        {
            CashName = takings._cashName ?? takings.DocumentCode;
            AvgTicket = takings.AvgTicket;
            PaymentCash = takings.PaymentCash;
            PaymentPos = takings.PaymentPos;
            PaymentTicket = takings.PaymentTicket;
            PaymentFidelity = takings.PaymentFidelity;
            PaymentCoupon = takings.PaymentCoupon;
            Credits = takings.Credits;
            TotalTicketInvoice = takings.TotalTicketInvoice;
            Total = takings.Total;
        }

        public string CashName { get; set; }

        public double AvgTicket { get; set; }

        public double PaymentCash { get; set; }

        public double PaymentPos { get; set; }

        public double PaymentTicket { get; set; }

        public double PaymentFidelity { get; set; }

        public double PaymentCoupon { get; set; }

        public double Credits { get; set; }

        public double TotalTicketInvoice { get; set; }

        public double Total { get; set; }
    }
}
