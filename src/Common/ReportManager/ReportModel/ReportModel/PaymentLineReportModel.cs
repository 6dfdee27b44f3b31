using System;
using Common.Model;

namespace ReportManager.ReportModel.ReportModel
{
    /// <summary>
    /// A line of the payment report: a document paid and the value paid on it.
    /// </summary>
    public class PaymentLineReportModel
    {
        public PaymentLineReportModel(PaymentLineModel line)
        {
            DocumentCode = line.DocumentCode;
            DocumentDate = line.DocumentDate;
            DocumentTotal = line.DocumentTotal;
            DocumentTotalToPaid = line.DocumentTotalToPaid;
            ValueLine = line.ValueLine;
        }

        public string DocumentCode { get; set; }

        public DateTime? DocumentDate { get; set; }

        public double DocumentTotal { get; set; }

        public double DocumentTotalToPaid { get; set; }

        public double ValueLine { get; set; }
    }
}
