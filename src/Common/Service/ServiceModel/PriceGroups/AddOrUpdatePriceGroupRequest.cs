using Common.Model;
using ServiceStack;

namespace Common.Service.ServiceModel.PriceGroups
{
    /// <summary>
    /// Stores the record: a new one when its ID is 0, otherwise the one with its ID.
    /// </summary>
    public class AddOrUpdatePriceGroupRequest : IReturn<AddOrUpdatePriceGroupResponse>
    {
        public AddOrUpdatePriceGroupRequest(PriceGroupsModel priceGroupModel)
        {
            PriceGroupModel = priceGroupModel;
        }

        public PriceGroupsModel PriceGroupModel { get; set; }
    }
}
