using ServiceStack;

namespace Common.Service.ServiceModel.Documents
{
    /// <summary>
    /// Reverts (cancels with a counter-document) the confirmed documents with the given IDs.
    /// </summary>
    public class RevertDocumentsRequest : IReturn<RevertDocumentsResponse>
    {
        public RevertDocumentsRequest(long[] ids)
        {
            Ids = ids;
        }

        public long[] Ids { get; set; }
    }
}
