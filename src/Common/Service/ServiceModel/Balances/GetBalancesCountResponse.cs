/*
 * Answer to GetBalancesCountRequest; Count is the number of records that match the filter.
 */
namespace Common.Service.ServiceModel.Balances
{
    public class GetBalancesCountResponse : ResponseBase
    {
        public int Count { get; set; }
    }
}
