/*
 * Answer to an AddOrUpdatePriceGroupRequest; PriceGroupModel defaults to null, so check Result
 * first.
 */
using Common.Model;

namespace Common.Service.ServiceModel.PriceGroups
{
    public class AddOrUpdatePriceGroupResponse : ResponseBase
    {
        public PriceGroupsModel PriceGroupModel { get; set; }
    }
}
