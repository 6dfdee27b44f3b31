using Common.Model;
using Common.Model.Filter;
using Common.Service.ServiceModel.Rates;
using System;

namespace Client.Services
{
    public partial class Service
    {
        #region Rates

        /// <summary>
        /// The rates that match the filter (one page of them when the filter carries one); an
        /// empty array when the call fails.
        /// </summary>
        public RatesModel[] GetRates(RatesFilter filter)
        {
            return post(new GetRatesRequest(filter))?.Rates ?? Array.Empty<RatesModel>();
        }

        /// <summary>
        /// How many rates match the filter; 0 when the call fails.
        /// </summary>
        public int GetRatesCount(RatesFilter filter)
        {
            return post(new GetRatesCountRequest(filter))?.Count ?? 0;
        }

        /// <summary>
        /// The totals of the rates that match the filter; an answer whose Result is false when the
        /// call fails.
        /// </summary>
        public GetSummaryRatesResponse GetSummaryRates(RatesFilter filter)
        {
            return post(new GetSummaryRatesRequest(filter)) ?? new GetSummaryRatesResponse();
        }

        /// <summary>
        /// Pays and closes the rate; an answer whose Result is false when the call fails.
        /// </summary>
        public PaymentRateResponse PaymentRate(RatesModel rate, string info, DateTime paymentDate)
        {
            return post(new PaymentRateRequest(rate, info, paymentDate)) ?? new PaymentRateResponse();
        }

        #endregion Rates
    }
}
