using Common.Model;
using ServiceStack;

namespace Common.Service.ServiceModel.Items
{
    /// <summary>
    /// Writes the values of the model that are set into every item with these IDs.
    /// </summary>
    public class BulkUpdateItemsRequest : IReturn<BulkUpdateItemsResponse>
    {
        public BulkUpdateItemsRequest(long[] ids, ItemBulkUpdateModel itemBulkUpdate, string user)
        {
            IDs = ids;
            ItemBulkUpdate = itemBulkUpdate;
            User = user;
        }

        public long[] IDs { get; set; }

        public ItemBulkUpdateModel ItemBulkUpdate { get; set; }

        /// <summary>
        /// The user the items are updated by.
        /// </summary>
        public string User { get; set; }
    }
}
