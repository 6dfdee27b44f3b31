/*
 * Answer to GetInventaryItemsRequest: the items that the inventory template lists.
 */
using Common.Model;

namespace Common.Service.ServiceModel.Documents
{
    public class GetInventaryItemsResponse : DocumentResponseBase
    {
        public InventaryItems[] InventaryItems { get; set; }
    }
}
