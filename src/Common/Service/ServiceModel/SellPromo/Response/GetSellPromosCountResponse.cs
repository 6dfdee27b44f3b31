/*
 * Answer to GetSellPromosCountRequest, with the unpaged match total in Count.
 */
namespace Common.Service.ServiceModel.SellPromo.Response
{
    public class GetSellPromosCountResponse : ResponseBase
    {
        public int Count { get; set; }
    }
}
