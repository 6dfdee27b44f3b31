/*
 * Answer to a GetRatesRequest; Rates defaults to null until the server fills it.
 */
using Common.Model;

namespace Common.Service.ServiceModel.Rates
{
    public class GetRatesResponse : ResponseBase
    {
        public RatesModel[] Rates { get; set; }
    }
}
