using Common.Model;
using ServiceStack;
using System;

namespace Common.Service.ServiceModel.Rates
{
    /// <summary>
    /// Pays the rate on the given date with the given note, and closes it.
    /// </summary>
    public class PaymentRateRequest : IReturn<PaymentRateResponse>
    {
        public PaymentRateRequest(RatesModel rate, string info, DateTime paymentDate)
        {
            Rate = rate;
            Info = info;
            PaymentDate = paymentDate;
        }

        public RatesModel Rate { get; set; }

        public string Info { get; set; }

        public DateTime PaymentDate { get; set; }
    }
}
