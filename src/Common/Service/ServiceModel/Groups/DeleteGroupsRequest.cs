using ServiceStack;

namespace Common.Service.ServiceModel.Groups
{
    /// <summary>
    /// Deletes the groups with the given keys.
    /// </summary>
    public class DeleteGroupsRequest : IReturn<DeleteGroupsResponse>
    {
        public DeleteGroupsRequest(long[] ids)
        {
            Ids = ids;
        }

        public long[] Ids { get; set; }
    }
}
