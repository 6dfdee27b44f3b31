/*
 * Copies the head of a payment into the properties that the payment report prints above its lines.
 */
using System;
using Common.Model;

namespace ReportManager.ReportModel.ReportModel
{
    /// <summary>
    /// The head of the payment report: the payment and its counterparty.
    /// </summary>
    public class PaymentReportModel
    {
        /// <summary>
        /// The payment must not be null, since its members are read without ?. checks. Customer and
        /// Supplier are both copied as given, whichever of them is set.
        /// </summary>
        public PaymentReportModel(PaymentsModel payment)
        {
            PaymentCode = payment.PaymentCode;
            PaymentDate = payment.PaymentDate;
            PaymentMethod = payment.PaymentMethod;
            Customer = payment.Customer;
            Supplier = payment.Supplier;
            Total = payment.Total;
            Info = payment.Info;
            Confirmed = payment.Confirmed;
            Closed = payment.Closed;
        }

        public string PaymentCode { get; set; }

        public DateTime? PaymentDate { get; set; }

        public string PaymentMethod { get; set; }

        public string Customer { get; set; }

        public string Supplier { get; set; }

        /// <summary>
        /// This is the total as stored on the payment; nothing here adds up the payment's lines.
        /// </summary>
        public double Total { get; set; }

        public string Info { get; set; }

        public bool Confirmed { get; set; }

        public bool Closed { get; set; }
    }
}
