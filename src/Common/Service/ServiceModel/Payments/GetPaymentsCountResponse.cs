/*
 * Answer to a GetPaymentsCountRequest; Count defaults to 0, so check Result before trusting it.
 */
namespace Common.Service.ServiceModel.Payments
{
    public class GetPaymentsCountResponse : ResponseBase
    {
        public int Count { get; set; }
    }
}
