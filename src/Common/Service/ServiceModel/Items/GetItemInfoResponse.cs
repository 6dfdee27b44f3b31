/*
 * Reply to GetItemInfoRequest, carrying the item's history as one model.
 */
using Common.Model;

namespace Common.Service.ServiceModel.Items
{
    public class GetItemInfoResponse : ResponseBase
    {
        public ItemInfoModel ItemInfoModel { get; set; }
    }
}
