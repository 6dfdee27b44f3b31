/*
 * Answer to a GetRatesCountRequest; Count defaults to 0, so check Result before trusting it.
 */
namespace Common.Service.ServiceModel.Rates
{
    public class GetRatesCountResponse : ResponseBase
    {
        public int Count { get; set; }
    }
}
