using ServiceStack;

namespace Common.Service.ServiceModel.Documents
{
    /// <summary>
    /// Deletes the documents with the given IDs.
    /// </summary>
    public class DeleteDocumentsRequest : IReturn<DeleteDocumentsResponse>
    {
        public DeleteDocumentsRequest(long[] ids)
        {
            Ids = ids;
        }

        public long[] Ids { get; set; }
    }
}
