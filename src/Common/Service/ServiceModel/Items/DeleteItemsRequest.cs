using ServiceStack;

namespace Common.Service.ServiceModel.Items
{
    /// <summary>
    /// Deletes the items with these IDs.
    /// </summary>
    public class DeleteItemsRequest : IReturn<DeleteItemsResponse>
    {
        public DeleteItemsRequest(long[] ids)
        {
            IDs = ids;
        }

        public long[] IDs { get; set; }
    }
}
