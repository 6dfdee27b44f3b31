using ServiceStack;

namespace Common.Service.ServiceModel.Documents
{
    /// <summary>
    /// Asks whether the document may be deleted; when not, MessageCode says why.
    /// </summary>
    public class CanDeleteDocumentRequest : IReturn<CanDeleteDocumentResponse>
    {
        public CanDeleteDocumentRequest(long id)
        {
            Id = id;
        }

        public long Id { get; set; }
    }
}
