using System;
using Common.Model;

namespace ReportManager.ReportModel.ReportModel
{
    /// <summary>
    /// One line of the customer rates report: the rate, its number among the customer's rates and the
    /// running total of their values.
    /// </summary>
    public class RatesCustomerReportModel
    {
        public RatesCustomerReportModel(RatesModel rate)
        {
            Customer = rate.Customer;
            OtherLocation = rate.OtherLocation;
            DocumentCode = rate.DocumentCode;
            DocumentDate = rate.DocumentDate;
            PaymentMethods = rate.PaymentMethods;
            RateExp = rate.RateExp;
            NRate = rate.NRate;
            TotalRates = rate.TotalRates;
            RateValue = rate.RateValue;
            RateRemains = rate.RateRemains;
            Closed = rate.Closed;
        }

        public string Customer { get; set; }

        public string OtherLocation { get; set; }

        public string DocumentCode { get; set; }

        public DateTime? DocumentDate { get; set; }

        public string PaymentMethods { get; set; }

        public DateTime RateExp { get; set; }

        public int NRate { get; set; }

        public int TotalRates { get; set; }

        public double RateValue { get; set; }

        public double RateRemains { get; set; }

        public bool Closed { get; set; }

        /// <summary>
        /// The line's number among the customer's lines (1 for the first).
        /// </summary>
        public int Counter { get; set; }

        /// <summary>
        /// The sum of the values of the customer's lines up to this one.
        /// </summary>
        public double CumulativeRateValue { get; set; }
    }
}
