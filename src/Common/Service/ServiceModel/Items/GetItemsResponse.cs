/*
 * Reply to GetItemsRequest, holding the item models that match the filter.
 */
using Common.Model;

namespace Common.Service.ServiceModel.Items
{
    public class GetItemsResponse : ResponseBase
    {
        public ItemModel[] ItemModels { get; set; }
    }
}
