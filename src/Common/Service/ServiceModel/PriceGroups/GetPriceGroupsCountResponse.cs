/*
 * Answer to a GetPriceGroupsCountRequest; Count defaults to 0, so check Result before trusting it.
 */
namespace Common.Service.ServiceModel.PriceGroups
{
    public class GetPriceGroupsCountResponse : ResponseBase
    {
        public int Count { get; set; }
    }
}
