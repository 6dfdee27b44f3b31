using ServiceStack;

namespace Common.Service.ServiceModel.ImportBuffer
{
    /// <summary>
    /// Deletes the rows of the import buffer with the given IDs.
    /// </summary>
    public class DeleteImportedBuffersRequest : IReturn<DeleteImportedBuffersResponse>
    {
        public DeleteImportedBuffersRequest(long[] ids)
        {
            Ids = ids;
        }

        public long[] Ids { get; set; }
    }
}
