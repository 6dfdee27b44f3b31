/*
 * Answer to GetCashBarriersCountRequest; Count is the number of tills matching the filter, with no
 * page applied.
 */
namespace Common.Service.ServiceModel.CashBarrier
{
    public class GetCashBarriersCountResponse : ResponseBase
    {
        public int Count { get; set; }
    }
}
